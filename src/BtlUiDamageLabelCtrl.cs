using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトルUIのダメージラベルコントロール
/// </summary>
public class BtlUiDamageLabelCtrl : MonoBehaviour
{
	/// <summary>
	/// 色種類
	/// </summary>
	public enum HealColor
	{
		None = 0,
		HP = 1,
		SP = 2,
	}

    /// <summary>
    /// 2Dカメラ
    /// </summary>
	public Camera Camera2D;

    /// <summary>
    /// ダメージラベルのオブジェクト
    /// </summary>
	public GameObject damageLabelObject;

    /// <summary>
    /// ダメージラベルの親
    /// </summary>
	public GameObject damageParent;

    /// <summary>
    /// ユニットオブジェクトのユニットコントロール
    /// </summary>
	public BtlUnitControl unitCtrl;

    /// <summary>
    /// 描画する座標
    /// </summary>
	public List<Vector3> popPosList; 

    /// <summary>
    /// ラベルのカウント
    /// </summary>
	public int lblCnt = 0;

	/// <summary>
	/// 以前の表示レベル　被らないようにいつもずらす
	/// </summary>
	private int oldPopIndex = -1;

    /// <summary>
	/// 初期化
	/// </summary>
	void Start ()
	{
	
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update ()
	{
	
	}

	/// <summary>
	/// 描画位置リスト作成
	/// </summary>
	private void CreatePopPosList()
	{
		// Nine candidate offsets around the unit; index 0 is the centre.
		popPosList = new List<Vector3>();

		Vector3 tmpPos = Vector3.zero;
		popPosList.Add(tmpPos);

		tmpPos = new Vector3 ( 0.0f, 0.2f, 1.0f );
		popPosList.Add(tmpPos);

		tmpPos = new Vector3 ( 0.0f, -0.2f, 1.0f );
		popPosList.Add(tmpPos);

		tmpPos = new Vector3 ( 0.3f, 0.0f, 1.0f );
		popPosList.Add(tmpPos);

		tmpPos = new Vector3 ( -0.3f, 0.0f, 1.0f );
		popPosList.Add(tmpPos);

		tmpPos = new Vector3 ( 0.3f, 0.3f, 1.0f );
		popPosList.Add(tmpPos);

		tmpPos = new Vector3 ( -0.3f, -0.2f, 1.0f );
		popPosList.Add(tmpPos);

		tmpPos = new Vector3 ( 0.3f, -0.2f, 1.0f );
		popPosList.Add(tmpPos);

		tmpPos = new Vector3 ( -0.3f, 0.3f, 1.0f );
		popPosList.Add(tmpPos);
	}

	/// <summary>
	/// ポップの表示（HP減少）
	/// </summary>
	/// <param name="_value">Value.</param>
	/// <param name="_isCritical">If set to <c>true</c> is critical.</param>
	/// <param name="_isResist">If set to <c>true</c> is resist.</param>
	/// <param name="_isWeak">If set to <c>true</c> is weak.</param>
	public void ShowPopDamage(int _value, bool _isCritical, bool _isResist, bool _isWeak, bool _isMiss, int _invokeSkillId = 0, bool _isAtkMiss = false)
	{
		this.PopDamage(_value, 0, _isCritical, _isResist, _isWeak, _isMiss, _invokeSkillId, _isAtkMiss);
	}

	/// <summary>
	/// ポップの表示（HP回復）
	/// </summary>
	/// <param name="_value">Value.</param>
    /// <param name="_recoveryPattern">回復タイプ</param>
	public void ShowPopRecovery(int _value, int _recoveryPattern, int _invokeSkillId = 0)
	{
		this.PopDamage(_value, _recoveryPattern, false, false, false, false, _invokeSkillId);
	}

	/// <summary>
	/// ポップの表示非表示処理
	/// </summary>
	/// <param name="_value">Damage value.</param>
	/// <param name="recoverPattern">Recover pattern.</param>
	/// <param name="_isCritical">If set to <c>true</c> is critical.</param>
	/// <param name="_isResist">If set to <c>true</c> is resist.</param>
	/// <param name="_isWeak">If set to <c>true</c> is weak.</param>
	private void PopDamage(int _value, int recoverPattern, bool _isCritical, bool _isResist, bool _isWeak, bool _isMiss, int _invokeSkillId = 0, bool _isAtkMiss = false)
	{
		lblCnt++;
		StartCoroutine (IE_PopLabel (_value, recoverPattern, _isCritical, _isResist, _isWeak, _isMiss, _invokeSkillId, _isAtkMiss));
	}

	/// <summary>
	/// ポップの表示非表示処理
	/// </summary>
	/// <param name="_value">Damage value.</param>
	/// <param name="recoverPattern">Recover pattern.</param>
	/// <param name="_isCritical">If set to <c>true</c> is critical as IEnumerator.</param>
	/// <param name="_isResist">If set to <c>true</c> is resist.</param>
	/// <param name="_isWeak">If set to <c>true</c> is weak.</param>
	private IEnumerator IE_PopLabel(int _value, int recoverPattern, bool _isCritical, bool _isResist, bool _isWeak, bool _isMiss, int _invokeSkillId = 0, bool _isAtkMiss = false)
	{
		float wait = 0;

        yield return new WaitForSeconds(wait);

        Vector3 viewPortPos = Vector3.zero;
		Camera cam3d = BattleCameraManager.Instance.camera3D;

		Vector3 popPos = unitCtrl.GetTargetPosition();
		string imgName = "normal_";
		if (_invokeSkillId != 0)
		{
			MasterSkillSettings.Param param = null;
			if(BattleSkillManager.Instance.settings.ContainsKey(_invokeSkillId))
			{
				param = BattleSkillManager.Instance.settings[_invokeSkillId];
			}
			
			if(param != null)
			{
				imgName = param.image_name;
			}
		}

		// Once all positions are used the list is refilled, minus the one used last, so two labels
		// in a row never share a spot.
		if (popPosList.Count <= 0)
		{
			CreatePopPosList();
			Debug.Log("popPosList.Count " + popPosList.Count);
			Debug.Log("oldPopIndex " + oldPopIndex);
			if(oldPopIndex != -1)
			{
				popPosList.RemoveAt(oldPopIndex);
			}
		}

		int rnd = 0;
		// A full list means a fresh start, so the first label after a reset is always at the
		// centre.
		if(popPosList.Count == 9)
		{
			rnd = 0;
		}
		else
		{
			rnd = Random.Range(0, popPosList.Count);
		}
		
		popPos = popPos + popPosList[rnd];
		oldPopIndex = rnd;	//使用インデックスを記憶しておく
		popPosList.RemoveAt(rnd);
		

		viewPortPos = cam3d.WorldToViewportPoint(popPos);
		
		// Projected from the 3D camera's viewport into the 2D UI camera so the label sits over the
		// unit.
		Vector2 worldPos2d = (Vector2)Camera2D.ViewportToWorldPoint(new Vector3(viewPortPos.x, viewPortPos.y, viewPortPos.z));
		
		GameObject obj = GameObject.Instantiate(
			damageLabelObject, transform.position, Quaternion.identity) as GameObject;
		obj.transform.SetParent(damageParent.transform);
		obj.transform.position = worldPos2d;
		// Z is reset to 0 so the label stays on the UI plane.
		obj.transform.localPosition  = new Vector3 ( obj.transform.localPosition.x, obj.transform.localPosition.y, 0.0f );
		obj.transform.localScale = new Vector3 ( 1.0f, 1.0f, 1.0f );
		
		obj.SetActive(true);
		
		BtlUiDamageLabel damageLabel = obj.GetComponent<BtlUiDamageLabel>();
		damageLabel.endCallback = LabelEndCallback;
		damageLabel.PopupDamageLabel(_value, recoverPattern, _isCritical, _isResist, _isWeak, _isMiss, imgName, _isAtkMiss);
	}

	/// <summary>
	/// 終了コールバック
	/// </summary>
	private void LabelEndCallback()
	{
		// Clamped at 0 in case more labels finish than were counted.
		lblCnt--;
		if(lblCnt < 0)
		{
			lblCnt = 0;
		}
	}

	public void ResetPopList()
	{
		CreatePopPosList();
		oldPopIndex = -1;
	}
}
