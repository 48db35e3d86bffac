/*
 * Fills a unit detail panel with the unit's description and evolution line, and lets the player
 * switch between a 2D picture and a loaded 3D model. Set writes the text and hands each unit of
 * the same group to one UnitEvoRootItem slot. Init3DUnitImage instantiates the model under model3D
 * and starts in 2D. ChangeModel shows model2D or model3D according to isModel3D and syncs the
 * toggle controls, so each toggle path in this class sets isModel3D first and then calls it. The
 * first switch to 3D after a load centres the model vertically once, and the drag handlers turn it
 * about Y.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UnitDetail : MonoBehaviour {

	public UITexture texUnit;
	public UISprite imgType;
	public UISprite imgUnitType;
	public UILabel lblNamber;
	public UILabel lblName;
	public UILabel lblDescription;
	/// <summary>
	/// Fixed slots for the evolution line; Set fills them in the order the master data returns the
	/// group's units and drops any units past the array length.
	/// </summary>
	public UnitEvoRootItem[] rootUnits;

	public Action backCallback;

	GameDataManager gdm;

	// ----- 3Dモデル表示切替 -----
	[Header("----- 3Dモデル表示切替 -----")]
	public UISprite		img3dModelString;
	public UILabel		lbl3dModelString;
	public GameObject	img3dBtnOff;
	public GameObject	img3dBtnOn;
	public SwitchTabSetting modelChgTab;

	public GameObject	btn3dModel;
	Animator			anim;
	ModelAnimationCallback mac;
	GameObject modelObj;

	public GameObject model2D;
	public GameObject model3D;
	/// <summary>
	/// True while the 3D model is shown; inside this class each change to it is followed by
	/// ChangeModel, which applies it to the scene.
	/// </summary>
	[NonSerialized] public bool isModel3D;
	protected System.Action<bool> modelChgCallback;
	/// <summary>
	/// Set once OnModelChgBtn has centred the current model, so later toggles keep the position;
	/// Init3DUnitImage clears it when it destroys a previous model.
	/// </summary>
	private bool isInitPos;
	private float Transition = 0.1f;	// cross fade transition time (in seconds).
	/// <summary>
	/// Local Y given to model3D when the model has no Center child or its Center lies below the 300
	/// threshold.
	/// </summary>
	private float defaultPosY = 20f;

	private string view3dModelString = "btn_common_txt04";
	private string view3dModelStringActive = "btn_common_txt04_active";

	/// <summary>
	/// Accumulated Euler angles for model3D: 180 on Y after a load, 190 after one left drag, 170
	/// after one right drag.
	/// </summary>
	Vector3		rotateNum	= Vector3.zero;
	readonly float rotateSpd	= 10.0f;

	void Start () {
	}
	
	void Update () {
	}


	public void Set(UnitData _unit)
	{
		int unitId = _unit.unitId;

		// 表示情報
		lblDescription.text = _unit.longDesc;

		
		// 進化ツリー
		int i = 0;
		List<MasterUnit.Param> units = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitWithGroupId(_unit.groupId);
		foreach(MasterUnit.Param u in units) {
			// With 4 units and 3 slots, slots 0 to 2 are filled and the fourth unit is skipped;
			// slots past the group's count keep what they showed before.
			if (rootUnits.Length <= i) {
				break;
			}
			UnitEvoRootItem e = rootUnits[i];
			e.Set(u);
			i++;
		}
	}

	public void SetTexture(Texture _tex)
	{
		texUnit.mainTexture = _tex;
	}




	// 3D周り処理

	private bool isExistModel3dItems() {
		// Every 3D entry point needs the rotate button, both model roots and at least one toggle
		// control (the tab or the sprite); without them those methods return at once.
		if (btn3dModel == null || model2D == null || model3D == null) {
			return false;
		}
		// 3Dモデル切り替え用アイテムがあるかどうか
		if (img3dModelString == null && modelChgTab == null) {
			return false;
		}
		return true;
	}

	// 各アビリティページから帰ってくるバックボタン
	public void OnBackButton() {
		if (!isExistModel3dItems()) {
			return;
		}
		if (this.backCallback != null) {
			this.backCallback();
		}
	}

	// 3D表示中なら2D表示に戻す
	public void Reset3dModel() {
		if (isModel3D) {
			isModel3D = false;
			ChangeModel();
		}
	}

	// 3Dモデルのロード
	public void Init3DUnitImage(int unitId) {
		if (!isExistModel3dItems()) {
			return;
		}

		if (modelObj != null)	// 中にモデルが入っていた場合は、破棄して位置を最初に戻す
		{
			Destroy(modelObj);
			model3D.transform.localPosition = new Vector3(0f, 0f, -500f);
			isInitPos = false;
		}

		string path = AssetBundlePath.GetUnitPath(unitId);
		string aName = AssetBundlePath.GetUnitAssetName(unitId);
		// The prefab is fetched synchronously and instantiated straight away, so its bundle must
		// already be loaded.
		GameObject prefab = AssetBundleManager.Instance.GetAsset<GameObject>(path, aName);

		model3D.transform.localRotation = Quaternion.Euler(0, 0, 0);  
		modelObj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		modelObj.name = "unit_" + aName;
		modelObj.transform.SetParent(model3D.transform);	// model3Dの子にする
		// SetParent keeps the world pose by default, so local position and scale are reset to sit
		// at model3D's origin; the visible size comes from model3D's 180 scale set below.
		modelObj.transform.localPosition = Vector3.zero;
		modelObj.transform.localScale = new Vector3(1f, 1f, 1f);

		model3D.transform.localPosition = new Vector3(0f, 0f, -500f);
		model3D.transform.localRotation = Quaternion.Euler(0, 180, 0);  // Y方向に180°回転
		rotateNum = new Vector3(0, 180, 0);	// ドラッグ回転で使う回転値
		model3D.transform.localScale = new Vector3(180f, 180f, 180f);

		// A newly loaded model always starts hidden behind the 2D image, and ChangeModel resets
		// the toggle controls to match.
		isModel3D = false;
		ChangeModel();

		// RandamAct reads its clip list from the anim found here, so this lookup must succeed
		// before random actions are played.
		anim = modelObj.GetComponent<Animator>();
		mac = modelObj.GetComponent<ModelAnimationCallback>();
		if (anim == null) { // ルートに無い場合は子オブジェクト「c + unitId」から取得
			Transform tr = GetChildTransform(modelObj,"c" + unitId);
			anim = tr.gameObject.GetComponent<Animator>();
			mac = tr.gameObject.GetComponent<ModelAnimationCallback>();
		}
		anim.enabled = true;
	}

	protected void ChangeModel()
	{
		// Exactly one of model2D and model3D is active; the tab takes precedence over the sprite
		// toggle when both exist, and modelChgCallback is told the new state last.
		model2D.SetActive(!isModel3D);
		model3D.SetActive(isModel3D);
		btn3dModel.SetActive(isModel3D); // モデル回転ボタン用

		if (modelChgTab != null) { // Buttonがタブの場合
			if (!isModel3D) {
				modelChgTab.Set(false);
			} else {
				modelChgTab.Set(true);
			}
		} else if (img3dModelString != null) { // Buttonがimageの場合
			if (!isModel3D) {
				img3dModelString.spriteName = view3dModelString;
				img3dBtnOff.SetActive(true);
				img3dBtnOn.SetActive(false);
			} else {
				img3dModelString.spriteName = view3dModelStringActive;
				img3dBtnOff.SetActive(false);
				img3dBtnOn.SetActive(true);
			}
			lbl3dModelString.color = GameUtility.GetBtnStringColor(isModel3D);
		}

		if (this.modelChgCallback != null) {
			this.modelChgCallback(this.isModel3D);
		}
	}

	// 「モデルを見るボタン」
	public void OnModelChgBtn()
	{
		if (!isExistModel3dItems()) {
			return;
		}

		// ボタン用音
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		
		isModel3D = !isModel3D;	// ここで「モデル」表示・非表示切り替え
		ChangeModel();
		// Centring runs only on the first switch to 3D after a load. It moves model3D so its world
		// Y equals a marker's Y, then reads model3D's localPosition.y as that marker's height in
		// the parent's space.
		if (isModel3D && !isInitPos) { // モデルを中心に持ってくる処理
			List<GameObject> modelChildMembers = GetAllChild(model3D);
			GameObject myModelHead = null;
			GameObject  myModelCenter= null;
			GameObject myModelInterval = null;
			// Each loop keeps the last match, so if several descendants share a name the last one
			// in depth-first order wins.
			foreach (GameObject modelChild in modelChildMembers) { if (modelChild.name == "Head") { myModelHead = modelChild; } }
			foreach (GameObject modelChild in modelChildMembers) { if (modelChild.name == "Center") { myModelCenter = modelChild; } }
			foreach (GameObject modelChild in modelChildMembers) { if (modelChild.name == "Interval") { myModelInterval = modelChild; } }

			Vector3 modelPos = model3D.transform.position;
			float myModelHeadloalPosY = 0.0f;
			float centerY = 0.0f;
			Vector3 initPos = model3D.transform.localPosition;

			if (myModelHead != null) {
				model3D.transform.position = new Vector3(0.0f, myModelHead.transform.position.y, modelPos.z);
				myModelHeadloalPosY = model3D.transform.localPosition.y;
				Debug.Log("model3D GameObject Head localPosition.y = " + model3D.transform.localPosition.y);
				// Restores the start position so the Center measurement starts from the same
				// place; the Center move is not undone because the position is overwritten below.
				model3D.transform.transform.localPosition = initPos;
			}

			if (myModelCenter != null) {
				model3D.transform.position = new Vector3(0.0f, myModelCenter.transform.position.y, modelPos.z);
				centerY = model3D.transform.localPosition.y;
				Debug.Log("model3D GameObject Center localPosition.y = " + model3D.transform.localPosition.y);
			} else {
				Debug.LogWarning("this model dont have Center");
			}

			float centerColiderPos = 300f; // 決めた値を設定
			Func<float, float> AdjustCulcY = (float num) => {
				return centerY / 2 - 180;	// centerの位置から、ゲーム画面中心座標へ
			};

			// A missing Center, or one below 300, falls back to defaultPosY: centerY 250 gives 20,
			// while centerY 500 gives 500/2 - 180 = 70.
			if (myModelCenter == null || centerY < centerColiderPos) { // 居ない場合か、基準値より下にある場合
				Debug.Log("set model3D defaultPosY = " + defaultPosY);
				model3D.transform.localPosition = new Vector3(0, defaultPosY, -500f);
			} else {
				Debug.Log("set model3D AdjustCulcY(centerY) = " + AdjustCulcY(centerY));
				model3D.transform.localPosition = new Vector3(0, AdjustCulcY(centerY), -500f);
			}

			isInitPos = true;
		}
	}


	// ランダムなアニメーションを再生
	public void RandamAct() {

		if (!isExistModel3dItems()) {
			return;
		}

		// Uses the Animator found by Init3DUnitImage, so a model must be loaded first.
		AnimationClip[] myNewArray = anim.runtimeAnimatorController.animationClips;
		List<AnimationClip> myArray = new List<AnimationClip> ();
		// 待機・死亡・移動・被ダメージなどのクリップは除外する
		foreach(AnimationClip _myNewArray in myNewArray) {
			if (!_myNewArray.name.Contains("Idle")) {
				if (!_myNewArray.name.Contains("Death")) {
					if (!_myNewArray.name.Contains("Wake")) {
						if (!_myNewArray.name.Contains("Jump")) {
							if (!_myNewArray.name.Contains("Walk")) {
								if (!_myNewArray.name.Contains("Damage")) {
									if (!_myNewArray.name.Contains("Guard")) {
										if (!_myNewArray.name.Contains("Save")) {
											myArray.Add(_myNewArray);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		// If every clip is filtered out, nothing plays.
		if (myArray.Count == 0) {
			return;
		}
		// The int overload excludes the upper bound, so the index runs from 0 to Count-1; the
		// chosen clip is crossfaded by name over Transition (0.1 s) of fixed time.
		int rdm = UnityEngine.Random.Range(0, myArray.Count);
		Debug.Log("Start anim : Clip name = [" + myArray[rdm].name + "] number = [" + rdm + "]");
		anim.CrossFadeInFixedTime(myArray[rdm].name , Transition);
	}



	// 名前で子オブジェクトのTransformを探す
	public Transform GetChildTransform(GameObject _model, string _name) {
		// Searches all descendants, not just direct children; the first match in depth-first
		// pre-order is returned, or null when none matches.
		List<GameObject> modelChildMembers = GetAllChild(_model);
		foreach (GameObject modelChild in modelChildMembers) {
			if (modelChild.name == _name) {
				return modelChild.transform;
			}
		}
		return null;
	}
	List<GameObject> GetAllChild(GameObject obj) {
		List<GameObject> allChildren = new List<GameObject>();
		GetChildren(obj, ref allChildren);
		return allChildren;
	}
	void GetChildren(GameObject obj, ref List<GameObject> allChildren) {
		// GetComponentInChildren checks the object itself first, so this is obj's own Transform.
		// The loop then walks its direct children and recurses into each, which builds a pre-order
		// list that leaves out obj itself.
		Transform children = obj.GetComponentInChildren<Transform> ();
		if (children.childCount == 0) {
			return;
		} else {
			foreach (Transform child in children) {
				allChildren.Add (child.gameObject);
				GetChildren (child.gameObject, ref allChildren);
			}
		}
	}




	// モデル回転スクリプト 「左右」
	public void OnDraggingLeft() {
		// Each call turns model3D by rotateSpd (10) degrees about Y, and only while 3D is shown.
		if (isModel3D) { // モデル表示時のみ
			rotateNum = new Vector3(rotateNum.x, rotateNum.y + rotateSpd, rotateNum.z); // y を 「+」で増やす
			model3D.transform.localRotation = Quaternion.Euler(rotateNum.x, rotateNum.y, rotateNum.z);
		}
	}
	public void OnDraggingRight() {
		if (isModel3D) {
			rotateNum = new Vector3(rotateNum.x, rotateNum.y - rotateSpd, rotateNum.z); // y を 「-」で減らす
			model3D.transform.localRotation = Quaternion.Euler(rotateNum.x, rotateNum.y, rotateNum.z);
		}
	}
}
