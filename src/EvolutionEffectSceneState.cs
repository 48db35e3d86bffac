/*
 * Plays the evolution animation, then hands off to the result scene. Set loads a "before" and an
 * "after" image, for either a unit or an accessory depending on selectEvolutionType. When both
 * images and the effect assets are ready, it starts IE_StartEffect. That coroutine shows the
 * before image, runs the effects and swaps to the after image. It then opens a window in which a
 * tap can end the scene early. EffectEnd is reached either by that tap or by the coroutine's own
 * timer, and it loads the result scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EvolutionEffectSceneState : MonoBehaviour
{
	[Header ("----- エフェクト関連 -----")]
	public Transform effectGroup;

	[Header ("----- ユニット関連 -----")]
	public Animation unitUiAlphaAnim;
	public UnityEngine.UI.RawImage unitImage;

	GameDataManager gdm;
	List<Texture> textures;
	/// <summary>
	/// True only during the 8-second window at the end of IE_StartEffect, so taps during the
	/// animation are ignored.
	/// </summary>
	bool isEffectEnd = false;	// エフェクトが終了しているかどうか

	/// <summary>
	/// Kept so EffectEnd can stop the sequence when a tap ends it before the coroutine's own timer
	/// does.
	/// </summary>
	Coroutine playCoroutine;	// エフェクト関連のコルーチン

	// 読み込むエフェクト名
		List<string> otherEffectNames = new List<string> { 
		"eevo0011",
		"eevo0012",
		"eevo0013",
		"eevo0014"
	};

	// Use this for initialization
	void Start ()
	{
		// 全て消す
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf (false);
				
		// 貰ってくる
		Set ();

		// EffectEnd sets this same parameter to 0 before leaving the scene.
		SingletonMonoBehaviour<SoundManager>.Instance.ChangeSystemAisac ("mypage", "Volume", 0.9f);
	}

	// Update is called once per frame
	void Update ()
	{
	}

	public void Set ()
	{
		// 引き継ぎ情報
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		// After loading, index 0 holds the pre-evolution image and index 1 the post-evolution one;
		// IE_StartEffect reads both.
		textures = new List<Texture> ();

		// リソースの読み込み...エフェクト、テクスチャ
		string[] strUnitArray = new string[2];
		string strBundlePath = string.Empty;		// アセットバンドルパスを格納する変数
		string fileName = string.Empty;				// ファイル名格納

		// 種族判別
		if (gdm.selectEvolutionType == 0) {
			// ユニット
			// アセットバンドルパス
			fileName = "image_full";
			// Before uses the stored pre-evolution unit id, after uses the unit id from the
			// evolution response.
			strUnitArray [0] = AssetBundlePath.GetUnitPath (gdm.beforeEvolutionUnitData.unitId);
			strUnitArray [1] = AssetBundlePath.GetUnitPath (gdm.evolutionUnitResponse.unit.unit_id);
		} else {
			// アクセサリー
			AccessoryData acceData = gdm.SelectAcce;

			// "D3" pads to three digits, so accessory 7 gives "mg_007"; both entries share one
			// path, so before and after show the same image.
			fileName = "mg_" + acceData.accessoryId.ToString ("D3");
			strUnitArray [0] = "Images/Accessory/mg_" + acceData.accessoryId.ToString ("D3");
			strUnitArray [1] = "Images/Accessory/mg_" + acceData.accessoryId.ToString ("D3");
		}

		// ロード準備
		SingletonMonoBehaviour<ConnectingManager>.Instance.Draw ();
		// ロードコール
		AssetBundleManager.Instance.LoadAssetBundle (strUnitArray, (_isSuccess,_error) => {		// リスト型に過度されたアセットを読み込む方法
			// On failure only the connecting indicator is removed; no effect starts and
			// IE_StartEffect never runs.
			if(_isSuccess) {
				Debug.Log ("ロード成功");
				// アセット格納
				Texture texture = null;
				// テクスチャの取得を試みる
				for (int textureCount = 0; textureCount < 2; textureCount++) {
					// Loop order fixes textures[0] as before and textures[1] as after, both
					// fetched under the same asset name.
					texture = AssetBundleManager.Instance.GetAsset <Texture> (strUnitArray [textureCount], fileName); // 画面遷移して来た時点でアセットバンドルを読み込んでいる
					textures.Add (texture);

				}

				// 最初の画像
				unitImage.texture = textures [0];

				// 生成オンリーパターンのエフェクトを作る 
				SingletonMonoBehaviour<EffectManager>.Instance.ConstructToBundleLoad (otherEffectNames, () => {
					// The sequence starts only once the listed effects are built, so
					// CreateBishamonEffect calls in IE_StartEffect can use them.
					SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy ();
					playCoroutine = StartCoroutine (IE_StartEffect ());
				});
			} else {
				Debug.Log ("ロード失敗 : " + _error);
				// ロード終了
				SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy ();
			}
		});
	}

	IEnumerator IE_StartEffect ()
	{
		// ユニット画像を隠しておく
		unitUiAlphaAnim [unitUiAlphaAnim.clip.name].time = unitUiAlphaAnim.clip.length;
		unitUiAlphaAnim [unitUiAlphaAnim.clip.name].speed = -1;
		unitUiAlphaAnim.Play ();

		// Waits total 0.5 + 0.5 + 1.6 + 0.5 + 1 = 4.1 seconds before taps are accepted, then 8
		// more before the automatic end.
		yield return new WaitForSeconds (0.5f);

		// 集中線やら再生

		// サウンド再生
		SingletonMonoBehaviour<SoundManager>.Instance.PlayEventSe ("evolution01_01", false);

		GameObject eevo0011 = SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect ("eevo0011", new Vector3 (0, 0, -2.5f), effectGroup, false);
		eevo0011.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
		SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect ("eevo0014", new Vector3 (0, 0, 0.85f), effectGroup, false);

		yield return new WaitForSeconds (0.5f);

		// ユニットを出現
		unitUiAlphaAnim [unitUiAlphaAnim.clip.name].time = 0f;
		unitUiAlphaAnim [unitUiAlphaAnim.clip.name].speed = 1f;
		unitUiAlphaAnim.Play ();

		yield return new WaitForSeconds (1.6f);

		SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect ("eevo0013", new Vector3 (0, 0, 0), effectGroup, false);

		yield return new WaitForSeconds (0.5f);

		// サウンド再生
		SingletonMonoBehaviour<SoundManager>.Instance.PlayEventSe ("eroop01_02", false);

		// ユニットの画像を切り替える
		unitImage.texture = textures [1];

		// ユニットを隠す
		unitUiAlphaAnim [unitUiAlphaAnim.clip.name].time = unitUiAlphaAnim.clip.length;
		unitUiAlphaAnim [unitUiAlphaAnim.clip.name].speed = -1f;
		unitUiAlphaAnim.Play ();

		yield return new WaitForSeconds (1f);

		//エフェクト終了
		isEffectEnd = true;
		// If no tap arrives within 8 seconds, the flag is cleared and the same EffectEnd path runs
		// automatically.
		yield return new WaitForSeconds (8);

		// Clearing first keeps a later tap from calling EffectEnd a second time.
		isEffectEnd = false;

		EffectEnd ();
	}

	public void OnTapWindow ()
	{
		//ウィンドウタップの判定
		if (isEffectEnd) {
			Debug.Log ("OnTapWindow");
			//ウィンドウタップでエフェクト終了 
			isEffectEnd = false;
			EffectEnd ();
		}
	}

	//そのまま終わる　(遷移直前にユニットをゲットしておく)
	void EffectEnd ()
	{
		//コルーチンの中断 : 途中でエフェクトを終了させてしまうから
		if (playCoroutine != null) {
			// On the tap path this stops the pending 8-second timer, so EffectEnd does not run
			// again from the coroutine.
			StopCoroutine (playCoroutine);
			playCoroutine = null;
		}

		SingletonMonoBehaviour<SoundManager>.Instance.ChangeSystemAisac ("mypage", "Volume", 0f);

		//ユニット進化の場合
		if (gdm.selectEvolutionType == 0) {
			// 一旦unitIDの辞書を作成して、削除して、生成する
			gdm.userUnit.EvolutionUnit (gdm.evolutionUnitResponse);
			// 進化結果
			SceneControl.Load (SceneType.EvolutionResult, true);
		} else {
			//アクセサリー進化だった場合
			SceneControl.Load (SceneType.EvolutionResult, true);
		}

	}
}
