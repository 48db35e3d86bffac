/*
 * Shows an accessory's current stats and a preview of the result of strengthening it with the
 * materials in GameDataManager.upgradeMaterials. SetInfo totals the experience and zeny the
 * materials give, fills the current stats and rarity stars, and previews the trust gain. It then
 * finds the level the new experience would reach and builds a temporary AccessoryData at that
 * level to show stat differences. SetImage loads the accessory texture separately, and NeedZeny
 * exposes the cost computed by the latest SetInfo.
 */
using UnityEngine;

public class StrengtheningAccessoryInfo : MonoBehaviour 
{
	public UITexture texAccessory;
	public UISprite imgExpBar;
	public UISprite imgExpBarLvUp;

	[Header("----- 現在のステータス -----")]

	public UILabel lblLv;
	public UILabel lblExp;
	public UILabel lblHp;
	public UILabel lblAtk;
	public UILabel lblDef;
	public UILabel lblSp;
	public UILabel lblMgi;
	public UILabel lblSpd;

	[Header("----- Up後のステータス -----")]

	public GameObject upHp;
	public UILabel lblUpHp;

	public GameObject upAtk;
	public UILabel lblUpAtk;

	public GameObject upDef;
	public UILabel lblUpDef;

	public GameObject upSp;
	public UILabel lblUpSp;

	public GameObject upMgi;
	public UILabel lblUpMgi;

	public GameObject upSpd;
	public UILabel lblUpSpd;

	[Header("----- Down後のステータス -----")]

	public GameObject downHp;
	public UILabel lblDownHp;

	public GameObject downAtk;
	public UILabel lblDownAtk;

	public GameObject downDef;
	public UILabel lblDownDef;

	public GameObject downSp;
	public UILabel lblDownSp;

	public GameObject downMgi;
	public UILabel lblDownMgi;

	public GameObject downSpd;
	public UILabel lblDownSpd;

	public UILabel lblTrust;
	public GameObject upTrust;
	public UILabel lblUpTrust;

	public UILabel lblGetExp;
	public UILabel lblGold;

	//! レア度コンポーネント.
	public UIGrid gridRare;
	public GameObject[] rareStars;

	private GameDataManager gdm;
	private int getExp = 0;						// 吸収経験値.
	private int needZeny = 0;						// 強化必要ゼニー.

	// プロパティ.
	public int NeedZeny	{ get { return this.needZeny; } }

	void Awake () 
	{
	}

	void Start () 
	{
	}

	void Update () 
	{

	}

	/// <summary>
	/// 装備アイコンをセット.
	/// </summary>
	public void SetImage (AccessoryData _data)
	{
		// The asset path and name share the three-digit padded id, for example id 12 gives
		// "mg_012".
		string path = "Images/Accessory/mg_" + _data.accessoryId.ToString ("D3");
		string name = "mg_" + _data.accessoryId.ToString ("D3");
		this.texAccessory.mainTexture = AssetBundleManager.Instance.GetAsset<Texture> (path, name);
	}

	/// <summary>
	/// 情報をセット.
	/// </summary>
	public void SetInfo (AccessoryData _data)
	{
		this.gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		MasterAccessory.Param acceParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory (_data.accessoryId);
		this.getExp = 0;
		this.needZeny = 0;

		// 強化に必要なゼニーと、吸収経験値、ゼニー.
		foreach (UpgradeMaterial upMate in this.gdm.upgradeMaterials) 
		{
			// Accessory materials give experience by their own level through GetStrengthExpAcce;
			// other materials give the fixed value from the experience-material table. Materials
			// with no table entry add nothing.
			if (upMate.item_type == TableCommon.ItemType.ACCESSORY) 
			{
				MasterAccessory.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory (upMate.item_id);
				if (param != null) 
				{
					int lv = upMate.lv;
					this.getExp += SingletonMonoBehaviour<MasterDataManager>.Instance.GetStrengthExpAcce (param, lv);
				}
			} 
			else 
			{
				MasterAccessoryExperienceMaterial.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAcceExpMaterial (upMate.item_id);
				if (param != null) 
				{
					this.getExp += param.value;
				}
			}
		}
		int price = SingletonMonoBehaviour<MasterDataManager>.Instance.GetCompSaleBasePrice (2);
		// Cost grows with the target's level and the number of materials: level 10, base price 50
		// and 3 materials give 10 * 50 * 3 = 1500.
		this.needZeny = _data.lv * price * this.gdm.upgradeMaterials.Count;
		this.lblGetExp.text = this.getExp.ToString ();
		this.lblGold.text = this.needZeny.ToString ();
		// Experience the accessory would hold after absorbing every material; the level preview
		// below uses it.
		int baseExp = _data.exp + this.getExp;

		this.lblLv.text = _data.lv + "/" + _data.maxLv;
		this.lblHp.text = _data.Hp.ToString ();
		this.lblAtk.text = _data.Power.ToString ();
		this.lblDef.text = _data.Defence.ToString ();
		this.lblSp.text = _data.Sp.ToString ();
		this.lblMgi.text = _data.Intelligence.ToString ();
		this.lblSpd.text = _data.Speed.ToString ();
		this.lblTrust.text = _data.trust.ToString ("F1") + "%";

		this.upHp.SetActive (false);
		this.upSp.SetActive (false);
		this.upAtk.SetActive (false);
		this.upDef.SetActive (false);
		this.upMgi.SetActive (false);
		this.upSpd.SetActive (false);
		this.upTrust.SetActive (false);

		this.downHp.SetActive (false);
		this.downSp.SetActive (false);
		this.downAtk.SetActive (false);
		this.downDef.SetActive (false);
		this.downMgi.SetActive (false);
		this.downSpd.SetActive (false);

		// レア度の星を表示する.
		foreach (GameObject go in rareStars) 
		{
			go.SetActive (false);
		}
		for (int ix = 0; ix < _data.rare; ix++) 
		{
			GameObject star = rareStars [ix];
			star.SetActive (true);
		}
		this.gridRare.repositionNow = true;


		// 経験値ゲージをセット.
		this.lblExp.text = _data.MathNextLvExp ().ToString ();
		float bLevel = _data.MathNextLvExpPer (false);
		this.imgExpBar.transform.localScale = new Vector3(bLevel,1f,1f);
		this.imgExpBarLvUp.transform.localScale = new Vector3(0f,1f,1f);

		// Trust is previewed only while the target is below 100%. Each accessory material with the
		// same accessoryId and under 100% trust adds its own trust plus 5, so a 20% copy adds 25%.
		float trustTotal = 0f;
		if (_data.trust < 100f)
		{
			foreach (UpgradeMaterial upMate in gdm.upgradeMaterials) 
			{
				if (upMate.item_type == TableCommon.ItemType.ACCESSORY) 
				{
					AccessoryData accessory = SingletonMonoBehaviour<GameDataManager>.Instance.userAccessory.GetAccessoryData (upMate.unique_item_id);
					//信頼度が最大の装備は次へ
					if (accessory.trust >= 100f)
					{
						continue;
					}
					if (upMate.item_id == _data.accessoryId)
					{
						trustTotal += accessory.trust;
						trustTotal += 5f;
					}
				}
			}
		}
		this.lblUpTrust.text = trustTotal.ToString("F1") + "%";
		// The trust marker appears only when at least one matching material contributes.
		this.upTrust.SetActive (trustTotal > 0f);

		// 最大レベルか.
		if (_data.lv >= _data.maxLv) 
		{
			// 最大レベルなので表示できずに.
			this.lblExp.text = "---";
			this.imgExpBar.transform.localScale = new Vector3(1f,1f,1f);
			return;
		}

		// レベルアップ後のステータスを表示する.
		if (this.gdm.upgradeMaterials.Count > 0) 
		{
			// 吸収経験値を加算する.
			int lvTemp = 0;
			// Walks from the current level up to maxLv inclusive and keeps the highest level whose
			// total required experience fits in baseExp. With no material experience, lvTemp stays
			// 0, which counts as no level up.
			if (baseExp > 0 && this.getExp != 0) 
			{
				for (int ix = _data.lv; ix < _data.maxLv + 1; ix++) 
				{
					// レベルアップ更新を行う.
					int require = _data.MathTotalExp (ix);
					if (require > baseExp) 
					{
						break;
					} 
					else 
					{
						lvTemp = ix;
					}
				}
			}

			// 一時的に、装備品に経験値を加算して、ステータスを計算する.
			AccessoryData tempAccessory = new AccessoryData ();
			tempAccessory.accessoryId = _data.accessoryId;
			tempAccessory.lv = _data.lv;
			tempAccessory.maxLv = _data.maxLv;
			tempAccessory.exp = baseExp;
			tempAccessory.expType = _data.expType;
			tempAccessory.jobMod = _data.jobMod;
			tempAccessory.isEvo = _data.isEvo;

			// レベルアップをしている(経験値が加算されているか)
			if (lvTemp > _data.lv) 
			{
				// Clamps the preview at maxLv even if the experience would go further.
				if (lvTemp >= _data.maxLv) 
				{
					// 最大レベルを抜けたらしい.
					lvTemp = _data.maxLv;
				}
				tempAccessory.lv = (ushort)(lvTemp);
				tempAccessory.ConstructStatus ();	// ステータスを計算.

				// 最大レベルか.
				if (lvTemp >= _data.maxLv)
				{
					// 最大レベルなので表示できずに.
					this.lblExp.text = "---";
					// The current bar stays visible only when the accessory is one level below
					// max; otherwise only the full level-up bar is shown.
					if (_data.lv != _data.maxLv - 1) 
					{
						this.imgExpBar.enabled = false;
					}
					this.imgExpBarLvUp.transform.localScale = new Vector3(1f,1f,1f);
				}
				else 
				{
					// 装備強化後の経験度ゲージを設定.
					this.lblExp.text = tempAccessory.MathNextLvExp ().ToString ();
					float aLevel = tempAccessory.MathNextLvExpPer (false);
					this.imgExpBar.enabled = false;
					this.imgExpBarLvUp.transform.localScale = new Vector3(aLevel,1f,1f);
				}
				// NGUI color tags tint the previewed level, for example "[77FFBBFF]15[-]/30".
				this.lblLv.text = "[77FFBBFF]" + lvTemp.ToString () + "[-]/" + _data.maxLv;
				// 上がらなくても強化は可能なので、ここは別格で気をつける.
				int temDataSet = 0;

				// 以降は現在のステータスとの比較になる.
				temDataSet = tempAccessory.hp -_data.hp;
				this.lblUpHp.text = temDataSet.ToString ();
				this.upHp.SetActive (temDataSet > 0);
				this.lblDownHp.text = Mathf.Abs (temDataSet).ToString ();
				this.downHp.SetActive (temDataSet < 0);

				temDataSet = tempAccessory.power -_data.power;
				this.lblUpAtk.text = temDataSet.ToString ();
				this.upAtk.SetActive (temDataSet > 0);
				this.lblDownAtk.text = Mathf.Abs (temDataSet).ToString ();
				this.downAtk.SetActive (temDataSet < 0);

				temDataSet = tempAccessory.defence -_data.defence;
				this.lblUpDef.text = temDataSet.ToString ();
				this.upDef.SetActive (temDataSet > 0);
				this.lblDownDef.text = Mathf.Abs (temDataSet).ToString ();
				this.downDef.SetActive (temDataSet < 0);

				temDataSet = tempAccessory.sp -_data.sp;
				this.lblUpSp.text = temDataSet.ToString ();
				this.upSp.SetActive (temDataSet > 0);
				this.lblDownSp.text = Mathf.Abs (temDataSet).ToString ();
				this.downSp.SetActive (temDataSet < 0);

				temDataSet = tempAccessory.intelligence -_data.intelligence;
				this.lblUpMgi.text = temDataSet.ToString ();
				this.upMgi.SetActive (temDataSet > 0);
				this.lblDownMgi.text = Mathf.Abs (temDataSet).ToString ();
				this.downMgi.SetActive (temDataSet < 0);

				temDataSet = tempAccessory.speed -_data.speed;
				this.lblUpSpd.text = temDataSet.ToString ();
				this.upSpd.SetActive (temDataSet > 0);
				this.lblDownSpd.text = Mathf.Abs (temDataSet).ToString ();
				this.downSpd.SetActive (temDataSet < 0);
			} 
			else 
			{
				// レベルアップしない場合、現在のレベルの値をセット.
				this.lblExp.text = tempAccessory.MathNextLvExp ().ToString ();
				float aLevel = tempAccessory.MathNextLvExpPer (false);
				this.imgExpBarLvUp.transform.localScale = new Vector3(aLevel,1f,1f);
			}
		}
	}
}
