/*
 * Builds one floating damage or recovery number out of per-digit sprite copies, adds critical,
 * weak, resist or miss badges, floats it upward and then destroys itself. PopupDamageLabel clones
 * imgOriginLabel once per digit under tblValue, picking the sprite prefix and scale from the
 * flags. MagnificationColor then stacks the badges and starts the Execute coroutine. Execute
 * starts each digit's TweenPosition 0.02 s apart, waits 0.7 s and hands off to FadeOut, which
 * lowers the UILabel's alpha, calls endCallback and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトルUIのダメージラベル
/// </summary>
public class BtlUiDamageLabel : MonoBehaviour
{
	public UISprite imgCritical;
	public UISprite imgCriticalBg;
	public UISprite imgWeak;
	public UISprite imgResist;
	public UISprite imgMiss;

	public UISprite imgOriginLabel;


	public UITable tblValue;

	public List<GameObject> valueList;

	public System.Action endCallback;

	private float PopupTextWidth = 20;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// ダメージラベルのポップアップ
	/// </summary>
	/// <param name="damageValue">Damage value.</param>
	/// <param name="recoverPattern">Recover pattern.</param>
	/// <param name="isCritial">If set to <c>true</c> is critial.</param>
	/// <param name="isResist">If set to <c>true</c> is resist.</param>
	/// <param name="isWeak">If set to <c>true</c> is weak.</param>
	public void PopupDamageLabel( int damageValue, int recoverPattern, bool isCritial, bool isResist = false, bool isWeak = false, bool isMiss = false, string _imgName = "", bool _isAtkMiss = false)
	{
		transform.localScale = new Vector3(1, 1, 1);

		int val = damageValue;
		// A fresh list is made on each call; Execute iterates it to start the tweens.
		valueList = new List<GameObject>();

		// An attack miss creates no digits, but the badges and the timed fade-out still run.
		if (_isAtkMiss == false)
		{
			// A negative value produces no digits.
			if (val >= 0)
			{
				char tmpChar;
				string damageStr = val.ToString();
				for (int i = 0; i < damageStr.Length; i++)
				{
					tmpChar = damageStr[i];
					GameObject tmpLabel = GameObject.Instantiate(imgOriginLabel.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
					string nameStr = _imgName;
					nameStr = "normal_";
					Vector3 scale = Vector3.one;
					// Critical takes priority over weak, and weak over resist. A heal pattern of
					// HP or SP replaces the prefix but keeps the scale, so damage 57 marked weak
					// becomes "normal_5" and "normal_7" at 1.2 scale.
					if (isCritial == true)
					{
						nameStr = "clitical_";
					}
					else if (isWeak == true)
					{
						nameStr = "normal_";
						scale = new Vector3(1.2f, 1.2f, 1.2f);
					}
					else if (isResist == true)
					{
						nameStr = "normal_";
						scale = new Vector3(0.8f, 0.8f, 0.8f);
					}

					if (recoverPattern == (int)BtlUiDamageLabelCtrl.HealColor.HP)
					{
						nameStr = "recovery_";
					}

					if (recoverPattern == (int)BtlUiDamageLabelCtrl.HealColor.SP)
					{
						nameStr = "recovery_";
					}

					UISprite image = tmpLabel.GetComponent<UISprite>();
					image.spriteName = nameStr + tmpChar;
					tmpLabel.transform.SetParent(tblValue.transform);
					tmpLabel.transform.localScale = scale;
					tmpLabel.transform.localPosition = Vector3.zero;
					image.MakePixelPerfect();
					PopupTextWidth = image.width;
					tmpLabel.SetActive(true);

					valueList.Add(tmpLabel);

				}
			}
			// Repositioning lays the digit copies out side by side inside the table.
			tblValue.repositionNow = true;
			tblValue.Reposition();
		}

		MagnificationColor(isCritial, isResist, isWeak, isMiss);

		StartCoroutine(Execute());
	}

	/// <summary>
	/// 透明度と消えるのを管理する
	/// </summary>
	/// <returns>The out.</returns>
	/// <param name="label">Label.</param>
	private IEnumerator FadeOut(UILabel label)
	{
		// Alpha drops by 0.1 per step with 0.01 s waits, so a full fade takes about ten steps
		// before endCallback runs and the object is destroyed.
		while (label.alpha > 0)
		{
			label.alpha -= 0.1f;
			yield return new WaitForSeconds(0.01f);
		}
		if(endCallback != null)
		{
			endCallback();
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// 動き
	/// </summary>
	/// <returns>The execute.</returns>
	private IEnumerator Execute()
	{
		// Each digit tweens from its laid-out position to 50 units higher, with the tweens
		// staggered 0.02 s apart.
		foreach(GameObject valueObj in valueList)
		{
			TweenPosition tweenPosition = valueObj.GetComponent<TweenPosition>();
			Vector3 pos = valueObj.transform.localPosition;
			tweenPosition.from = pos;
			tweenPosition.to = new Vector3(pos.x, pos.y + 50, pos.z);
			tweenPosition.enabled = true;
			yield return new WaitForSeconds(0.02f);
		}

		yield return new WaitForSeconds(0.7f);
		StartCoroutine(FadeOut(gameObject.GetComponent<UILabel>()));
	}

	/// <summary>
	/// 会心弱点抵抗のダメージを拡大させるのと同時に色変化
	/// </summary>
	/// <param name="isCritical">If set to <c>true</c> is critical.</param>
	/// <param name="isResist">If set to <c>true</c> is resist.</param>
	/// <param name="isWeak">If set to <c>true</c> is weak.</param>
	public void MagnificationColor(bool isCritical,
		bool isResist = false,
		bool isWeak = false,
		bool isMiss = false)
	{
		// At most one of the critical, weak or resist badges appears, at height 60. A miss badge
		// goes at 120 if one of those is shown, or at 60 if none is.
		int plusHeight = 60; 
		if (isCritical == true)
		{
			Vector3 targetPos = new Vector3(0, plusHeight, 0);
			imgCritical.transform.localPosition = targetPos;

			imgCriticalBg.transform.localPosition = Vector3.zero;

			imgCritical.gameObject.SetActive(true);
			imgCriticalBg.gameObject.SetActive(true);
			plusHeight = plusHeight + 60;
		}
		else if (isWeak == true)
		{
			Vector3 targetPos = new Vector3(0, plusHeight, 0);

			imgWeak.transform.localPosition = targetPos;
			imgWeak.gameObject.SetActive(true);
			plusHeight = plusHeight + 60;
		}
		else if (isResist == true)
		{
			Vector3 targetPos = new Vector3(0, plusHeight, 0);
			imgResist.transform.localPosition = targetPos;
			imgResist.gameObject.SetActive(true);
			plusHeight = plusHeight + 60;
		}

		if (isMiss == true)
		{
			Vector3 targetPos = new Vector3(0, plusHeight, 0);
			imgMiss.transform.localPosition = targetPos;
			imgMiss.gameObject.SetActive(true);
			plusHeight = plusHeight + 60;
		}
	}
}
