/*
 * Plays a fixed movie file through a Mana movie material when the scene starts, then moves to the
 * title scene. A coroutine loads the file and waits until the player reports Playing or Error. It
 * then fades the movieFade overlay to transparent over one second. When that fade finishes, a
 * second coroutine waits for PlayEnd or Error, stops the player and fades the overlay back to
 * opaque before loading the Title scene.
 */
using UnityEngine;
using System.Collections;
using System;


/// <summary>
/// moviePlaySceneで再生するムービーより選択して再生する
/// </summary>
public class MoviePlaySceneState : MonoBehaviour
{

// Manaドキュメントを参考にMovieMaterialのPlayerにusmデータを指定して再生

	/// <summary>Manaムービー用のMaterial</summary>
	public CriManaMovieMaterial manaMovieMaterial;

	public GameObject movieFade;

	private static System.Action bcf = null;

	// Use this for initialization
	void Start ()
	{
		MovieStart("skelton_1.usm");
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	private void FadeAll(float _duration, float _alpha, System.Action _callback = null)
	{
		TweenAlpha ta = TweenAlpha.Begin(this.movieFade, _duration, _alpha, 0f);
		EventDelegate.Set(ta.onFinished, () =>
			{
				if(_callback != null)
				{
					_callback();
				}
				
				// Removes the tween component once its fade ends and after the callback has run.
				Destroy(ta);
			});
	}

	/// <summary>ムービー開始</summary>
	public void MovieStart(string moviePath)
	{
		StartCoroutine(IE_MovieStart(moviePath));
	}

	/// <summary>ムービー開始</summary>
	private IEnumerator IE_MovieStart(string moviePath)
	{
		Debug.Log("Movie Start : " + moviePath);

		this.movieFade.SetActive(true);
		this.manaMovieMaterial.player.SetFile(null, moviePath);
		manaMovieMaterial.gameObject.GetComponent<UITexture>().alpha = 1f;
		this.manaMovieMaterial.Play();

		// An Error status also ends this wait. A failed load therefore still fades in and then
		// falls through to the stop path, which returns to Title.
		while(this.manaMovieMaterial.player.status != CriMana.Player.Status.Playing && this.manaMovieMaterial.player.status != CriMana.Player.Status.Error)
		{
			yield return null;
		}

		yield return null;

		// ムービー再生の開始判定は、ムービーのデータ設定(usm)後、GPUに用意されるData準備完了後ステータスが変わる。
		// 読み込み時にムービーを止めたり、すぐにFadeOutさせないようにする。
		FadeAll(1f, 0f, () =>
		{
			StartCoroutine(IE_MovieEndWait());
		});	

		yield return null;
	}

	/// <summary>終了までムービーの再生が終わるまで待つ</summary>
	private IEnumerator IE_MovieEndWait()
	{
		// 動画をもう一回再生するとエラー（ストリームが残っているがファイルを開くと怒られる）になるので対策
		yield return null;

		// Polls every frame until PlayEnd or an error.
		while(this.manaMovieMaterial.player.status != CriMana.Player.Status.PlayEnd && this.manaMovieMaterial.player.status != CriMana.Player.Status.Error)
		{
			yield return null;
		}

		MovieStop();
	}

	private void MovieStop()
	{
		Debug.Log("Movie End");
		
		this.manaMovieMaterial.Stop();

		// 黒を出して終了
		FadeAll(1f, 1f, () =>
		{
			// voidを使うと色々怒られるのでSceneControlで画面遷移を共通化
			SceneControl.Load(SceneType.Title);
		});
    }
}
