/*
 * Plays a trust-up presentation for the selected unit or accessory, then loads the matching
 * strengthening result scene. Set loads the item's image from an asset bundle and preloads the
 * effects, and the timed coroutine starts only after both have finished. The coroutine opens a
 * window in which OnTapWindow may end the scene early. Otherwise the coroutine ends the scene
 * itself, and both paths go through EffectEnd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TrustUpEffectSceneState : MonoBehaviour {
	[HeaderAttribute("----- エフェクト関連 -----")]
	public Transform		effectGroup;


	// ユニット時のみ
	[HeaderAttribute("----- ユニット関連 -----")]
	public Animation		unitUiAlphaAnim;
	public List<RawImage>	unitImages;


	[HeaderAttribute("----- [覚醒]文字関連 -----")]
	public GameObject		texKaku;
	public GameObject		texSei;
	public GameObject		texKakuFrontShine;
	public GameObject		texSeiFrontShine;
	public GameObject		texKakuBackShine;
	public GameObject		texSeiBackShine;

	public GameObject		kiraEffect;


	/// <summary>
	/// Cached in Set and read again in EffectEnd to pick the result scene.
	/// </summary>
	private		GameDataManager			gdm;


	/// <summary>
	/// True only during the tap window the coroutine opens. It is cleared before each call to
	/// EffectEnd so the scene is not ended twice.
	/// </summary>
	private		bool				isEffectEnd;
	/// <summary>
	/// Null until preloading finishes. It is held so that an early tap can stop the presentation.
	/// </summary>
	private		Coroutine			playCoroutine;


	// 演出に使用するエフェクト
	private		List<string>		otherEffectNames = new List<string>(){
		"eawa0011",
		"eawa0012",
		"eawa0013",
		"eawa0014",
		"eawa0015",
	};


	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		// フッター非表示
		HeaderFooterManager.Instance.DisplayHf(false);

		Set();

		// サウンド音量を変更
		SoundManager.Instance.ChangeSystemAisac("mypage", "Volume", 0.9f);
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{

	}


	/// <summary>
	/// 初期情報を設定
	/// </summary>
	public void Set()
	{
		gdm = GameDataManager.Instance;

		// バンドル名とファイル名を取得
		string bundleName = string.Empty;
		string fileName	  = string.Empty;
		// Type 0 uses the selected unit's full image. Any other value uses the accessory, whose id
		// is zero-padded to three digits, so id 7 gives bundle Images/Accessory/mg_007 and asset
		// mg_007.
		if(gdm.selectStrengthType == 0) {
			UnitData unitData = gdm.SelectUnit;
			bundleName = AssetBundlePath.GetUnitPath(unitData.unitId);
			fileName	= "image_full";
		}
		else {
			AccessoryData accessoryData = gdm.SelectAcce;
			bundleName	= "Images/Accessory/mg_" + accessoryData.accessoryId.ToString("D3");
			fileName	= "mg_" + accessoryData.accessoryId.ToString("D3");
		}


		// コネクティングを表示
		ConnectingManager.Instance.Draw();

		// アセットバンドルから画像をロード
		AssetBundleManager.Instance.LoadAssetBundle(bundleName, (_isSuccess, _error) => {
			// On success the connecting indicator is removed only once the effects in
			// otherEffectNames are preloaded, and the coroutine starts at that point. On failure
			// the indicator is removed and nothing plays.
			if(_isSuccess) {
				Debug.Log("ロード成功");

				// 画像取得
				Texture tex = null;
				tex = AssetBundleManager.Instance.GetAsset<Texture>(bundleName, fileName);

				// The same texture goes to every RawImage in unitImages.
				foreach(var rawImg in this.unitImages){
					rawImg.texture = tex;
				}

				// 演出に使用するエフェクトを事前生成
				SingletonMonoBehaviour<EffectManager>.Instance.ConstructToBundleLoad(this.otherEffectNames, () => {
					// コネクティング削除
					ConnectingManager.Instance.Destroy();

					// エフェクト開始
					playCoroutine = StartCoroutine(IE_StartEffect());

				});
			}
			else {
				Debug.Log("ロード失敗 : " + _error);
				// コネクティング削除
				ConnectingManager.Instance.Destroy();
			}
		});
	}

	/// <summary>
	/// 演出開始
	/// </summary>
	/// <returns>The start effect.</returns>
	IEnumerator IE_StartEffect()
	{
		// 出現エフェクトの開始待機
		yield return new WaitForSeconds(0.5f);

		// エフェクトSE開始
		SoundManager.Instance.PlayEventSe("awake01_01", false);

		// アイテムの表示演出を開始
		unitUiAlphaAnim.Play("TrustUpUnit");


		// エフェクト生成
		GameObject effect = null;
		// The timeline runs 0.5 s, then four effects, 1.5 s, the sparkle, 2.5 s, the show
		// animation and 1 s. Taps are therefore accepted from about 5.5 s, and the scene ends by
		// itself at about 13.5 s.
		Vector3 fxPos;
		fxPos = new Vector3(0, 0, -2.5f);
		effect = EffectManager.Instance.CreateBishamonEffect("eawa0011", fxPos, effectGroup, false);
		effect.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

		fxPos = new Vector3(0, 0, 0);
		effect = EffectManager.Instance.CreateBishamonEffect("eawa0012", fxPos, effectGroup, false);

		fxPos = new Vector3(0, 0, 0.85f);
		effect = EffectManager.Instance.CreateBishamonEffect("eawa0014", fxPos, effectGroup, false);

		fxPos = new Vector3(0, 0, 0.85f);
		effect = EffectManager.Instance.CreateBishamonEffect("eawa0015", fxPos, effectGroup, false);
		// Only this effect's own GameObject is moved to layer 20.
		effect.layer = 20;
		yield return new WaitForSeconds(1.5f);

		// キラキラ演出
		fxPos = new Vector3(0, 0, 0.85f);
		effect = EffectManager.Instance.CreateBishamonEffect("eawa0013", fxPos, effectGroup, false);

		// 演出が終わるまで待機
		yield return new WaitForSeconds(2.5f);

		SoundManager.Instance.PlayEventSe("eroop01_02", false);
		unitUiAlphaAnim.Play("TrustUpUnitShow");

		yield return new WaitForSeconds(1f);

		// 演出終了タップ受付開始
		this.isEffectEnd = true;

		// 8秒間演出を見せてあげる
		yield return new WaitForSeconds(8);

		this.isEffectEnd = false;

		// 演出終了
		EffectEnd();
	}

	/// <summary>
	/// ウィンドウをタップ
	/// </summary>
	public void OnTapWindow()
	{
		if(this.isEffectEnd) {
			Debug.Log("OnTapWindow");

			// 演出終了タップ受付停止
			this.isEffectEnd = false;

			// 演出終了
			EffectEnd();
		}
	}

	/// <summary>
	/// 信頼度上昇の終了
	/// </summary>
	private void EffectEnd()
	{
		// 演出中なら処理中止
		if(this.playCoroutine != null) {
			// Clearing the field keeps a later call from stopping the coroutine again.
			StopCoroutine(this.playCoroutine);
			this.playCoroutine = null;
		}

		// サウンド音量を変更
		SoundManager.Instance.ChangeSystemAisac("mypage", "Volume", 0f);

		// 結果画面へ遷移
		if(gdm.selectStrengthType == 0) {
			SceneControl.Load(SceneType.UnitStrengtheningResult, true);
		}
		else {
			SceneControl.Load(SceneType.AccessoryStrengtheningResult, true);
		}
	}

	//--------------------------
	// アニメーションイベント用
	/// <summary>
	/// 覚醒の[覚]を揺らす
	/// </summary>
	public void ShakeKaku()
	{
		// Shakes the character sideways by 0.015 for 0.4 s with linear easing and plays a sound.
		// ShakeSei does the same for the other character.
		iTween.ShakePosition(this.texKaku, iTween.Hash(
			"x"			, 0.015f,
			"time"		, 0.4f,
			"delay"		, 0f,
			"easetype"	, iTween.EaseType.linear
		));

		// SE再生
		SoundManager.Instance.PlayBtlSe("bomb12_01");
	}

	/// <summary>
	/// 覚醒の[醒]を揺らす
	/// </summary>
	public void ShakeSei()
	{
		iTween.ShakePosition(this.texSei, iTween.Hash(
			"x"			, 0.015f,
			"time"		, 0.4f,
			"delay"		, 0f,
			"easetype"	, iTween.EaseType.linear
		));

		// SE再生
		SoundManager.Instance.PlayBtlSe("bomb12_01");
	}
	//--------------------------
}
