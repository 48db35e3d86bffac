/*
 * Plays the strengthening animation for a unit or accessory after an upgrade, then moves to the
 * matching result scene. Start hides the header and footer and calls Set. Set takes the material
 * list from GameDataManager, loads every needed asset bundle and then the effect bundles, and only
 * after that starts IE_StartEffect. That coroutine runs a fixed timeline of sounds, fades and
 * Bishamon effects, with MaterialAnim running alongside it. EffectEnd is reached either by a tap
 * in the final window or by the timeline itself, and it picks the next scene from
 * selectStrengthType and the stored server response.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StrengtheningEffectSceneState : MonoBehaviour {

	[Header("----- エフェクト関連 -----")]
	public Transform effectGroup;

	[Header("----- ユニット関連 -----")]
	public Animation unitUiAlphaAnim;
	public UnityEngine.UI.RawImage unitImage;

	public Animation[] materials;
	public UnityEngine.UI.RawImage[] textures;

	private GameDataManager gdm;
	private List<UpgradeMaterial> upgradeMaterials;

	/// <summary>
	/// True only during the last 8 seconds of the timeline, the window in which OnTapWindow may end
	/// the scene early.
	/// </summary>
	private bool isEffectEnd = false;
	private Coroutine playCoroutine;
	/// <summary>
	/// Holds one estr0014 effect per material, in material order, so index i matches materials[i].
	/// </summary>
	List<BishamonEffect> effects = new List<BishamonEffect>();

	List<string> otherEffectNames = new List<string> 
	{ 
		"estr0011",
		"estr0012",
		"estr0013",
		"estr0014",
		"estr0015"
	};

	void Start () {
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(false);
		Set();

		// システムAISAC
		SingletonMonoBehaviour<SoundManager>.Instance.ChangeSystemAisac("mypage", "Volume", 0.9f);
	}
	
	void Update () {
	}

	public void Set ()
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		// Copies the shared list before clearing it, so the selection is not carried into later
		// scenes while this scene keeps its own copy.
		upgradeMaterials = new List<UpgradeMaterial>(gdm.upgradeMaterials);
		gdm.upgradeMaterials.Clear();

		// AssetBundle の準備
		List<string> bundleNames = new List<string> ();
		Dictionary<string, string> itemDic = new Dictionary<string, string> ();
		string mainBundleName = string.Empty;
		string mainFileName = string.Empty;
		List<string> materialBundleNames = new List<string>();
		// Type 0 is unit strengthening and any other value takes the accessory branch; EffectEnd
		// uses the same split.
		if (gdm.selectStrengthType == 0) {
			// ユニットの AssetBundle 情報を作成
			UnitData ud = gdm.SelectUnit;
			mainBundleName = AssetBundlePath.GetUnitPath (ud.unitId);
			mainFileName = "image_full";
		} else {
			// 魔器の AssetBundle 情報を作成
			AccessoryData acceData = gdm.SelectAcce;
			mainBundleName = "Images/Accessory/mg_" + acceData.accessoryId.ToString("D3");
			mainFileName = "mg_" + acceData.accessoryId.ToString("D3");
		}
		bundleNames.Add (mainBundleName);
		itemDic.Add (mainBundleName, mainFileName);

		// 素材の AssetBundle 情報を作成
		foreach (UpgradeMaterial upgradeMaterial in upgradeMaterials) {
			RewardItemData itemData = new RewardItemData();
			itemData.Set(upgradeMaterial.item_type, upgradeMaterial.item_id, 0);
			string bundleName = string.Empty;
			if (itemData.item_type == 1) {
				itemData.file_name = "image_full";
				bundleName = AssetBundlePath.GetUnitPath(upgradeMaterial.item_id);
			} else if (itemData.item_type == 2) {
				bundleName = AssetBundlePath.GetAcceImgPath(upgradeMaterial.item_id);
			} else {
				bundleName = AssetBundlePath.GetItemImgPath(upgradeMaterial.item_type, upgradeMaterial.item_id);
			}
			materialBundleNames.Add(bundleName);
			if (bundleNames.Contains(bundleName) == false) {
				bundleNames.Add(bundleName);
			}
			// The first file name stored for a bundle wins, and a later material from the same
			// bundle reuses it.
			if (itemDic.ContainsKey(bundleName) == false) {
				itemDic.Add(bundleName, itemData.file_name);
			}
		}

		// AssetBundle ロード
		SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();
		AssetBundleManager.Instance.LoadAssetBundle (bundleNames.ToArray (), (bool _isSuccess, string _error) => {
			if (_isSuccess) {
				Debug.Log ("ロード成功");

				// メインのテクスチャを作成 (魔者 or 魔器)
				Texture tex = null;
				tex = AssetBundleManager.Instance.GetAsset<Texture>(mainBundleName, mainFileName);
				unitImage.texture = tex;

				// 素材のテクスチャを作成
				for(int i=0; i<materialBundleNames.Count; i++){
					string bundleName = materialBundleNames[i];
					string fileName = itemDic[materialBundleNames[i]];
					Texture texture = AssetBundleManager.Instance.GetAsset<Texture>(bundleName, fileName);
					textures[i].texture = texture;
				}

				// エフェクトをロード
				SingletonMonoBehaviour<EffectManager>.Instance.ConstructToBundleLoad(otherEffectNames, ()=>
					{
						SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
						playCoroutine = StartCoroutine(IE_StartEffect());
					}
				);
			} else {
				Debug.Log ("ロード失敗 : " + _error);
				SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
			}
		});
	}

	private IEnumerator IE_StartEffect()
	{
		for(int i=0; i<upgradeMaterials.Count; i++){
			// Each material effect is created under its material animation and stopped at once, so
			// MaterialAnim can restart it with ResetEffect when the materials move.
			GameObject m = EffectManager.Instance.CreateBishamonEffect("estr0014", new Vector3(100f, 0f, 0f), materials[i].gameObject.transform, false);
			m.transform.localScale = new Vector3 (40f, 40f, 40f);
			m.transform.localPosition = new Vector3 (100f, 0f, 0f);
			BishamonEffect ef = m.GetComponent<BishamonEffect>();
			ef.StopEffect();
			effects.Add (ef);
		}

		// 0.度目の動き
		yield return new WaitForSeconds(0.5f);
		SoundManager.Instance.PlayEventSe("strengthen01_01", false);

		// Setting time to the clip length with speed -1 plays the alpha clip backwards; the later
		// blocks switch between this and forward play.
		unitUiAlphaAnim[unitUiAlphaAnim.clip.name].time = unitUiAlphaAnim.clip.length;
		unitUiAlphaAnim[unitUiAlphaAnim.clip.name].speed = -1f;
		unitUiAlphaAnim.Play();

		yield return new WaitForSeconds(0.5f);
		// Runs in parallel with this coroutine, so its one second of material animation overlaps
		// the effects created next.
		StartCoroutine (MaterialAnim ());

		GameObject estr0011 = 
			EffectManager.Instance.CreateBishamonEffect("estr0011", new Vector3(0f, 0f, -2.5f), effectGroup, false);
		estr0011.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
		EffectManager.Instance.CreateBishamonEffect("estr0012", new Vector3(0f, 0.2f, -0.5f), effectGroup, false);
		EffectManager.Instance.CreateBishamonEffect("estr0013", new Vector3(0f, 0f, 0f), effectGroup, false);
		EffectManager.Instance.CreateBishamonEffect("estr0015", new Vector3(0f, 0f, 0.85f), effectGroup, false);
		yield return new WaitForSeconds(0.5f);

		// 1.度目の動き
		unitUiAlphaAnim[unitUiAlphaAnim.clip.name].time = 0f;
		unitUiAlphaAnim[unitUiAlphaAnim.clip.name].speed = 1f;
		unitUiAlphaAnim.Play();

		// 2.度目の動き
		yield return new WaitForSeconds(1.5f);
		SoundManager.Instance.PlayEventSe("eroop01_02", false);

		unitUiAlphaAnim[unitUiAlphaAnim.clip.name].time = unitUiAlphaAnim.clip.length;
		unitUiAlphaAnim[unitUiAlphaAnim.clip.name].speed = -1f;
		unitUiAlphaAnim.Play();
		
		yield return new WaitForSeconds(1.0f);
		// Taps are accepted about 4 seconds after the start (0.5+0.5+0.5+1.5+1.0), and the scene
		// ends by itself 8 seconds later.
		isEffectEnd = true;
		yield return new WaitForSeconds (8.0f);
		// Cleared before EffectEnd so a tap arriving now cannot run EffectEnd a second time.
		isEffectEnd = false;
		EffectEnd();
	}

	IEnumerator MaterialAnim()
	{
		for (int i = 0; i < upgradeMaterials.Count; i++) {
			materials[i].Play();
			effects[i].ResetEffect();
		} 

		yield return new WaitForSeconds (1.0f);

		// Hides every material slot, including slots that had no material.
		foreach (Animation material in materials) {
			material.gameObject.SetActive (false);
		}
	}

	public void OnTapWindow()
	{
		if (isEffectEnd) {
			Debug.Log("OnTapWindow");
			// Clears the flag first so a second tap before the scene change is ignored.
			isEffectEnd = false;
			EffectEnd();
		}
	}

	void EffectEnd()
	{
		// Stops the timeline when a tap ends the scene early, so the timeline's own call to
		// EffectEnd never runs.
		if (playCoroutine != null) {
			StopCoroutine(playCoroutine);
			playCoroutine = null;
		}
		// エフェクトが終了したのでシステム AISAC
		SoundManager.Instance.ChangeSystemAisac("mypage", "Volume", 0f);

		// is_give_trust 1 leads to the trust effect scene first; otherwise the unit or accessory
		// result scene is loaded. upgradeResponse is set by StrengtheningSceneState before it
		// loads this scene.
		if (gdm.selectStrengthType == 0) {
			if(gdm.upgradeResponse.log.is_give_trust == 1) {
				SceneControl.Load(SceneType.TrustUpEffect, true);
				return;
			}
			else {
				SceneControl.Load(SceneType.UnitStrengtheningResult, true);
				return;
			}
		} else {
			if(gdm.upgradeAcceResponse.log.is_give_trust == 1) {
				SceneControl.Load(SceneType.TrustUpEffect, true);
				return;
			}
			else {
				SceneControl.Load(SceneType.AccessoryStrengtheningResult, true);
				return;
			}
		}
	}
}
