/*
 * Central HTTP client for the game: the public PostConnect methods start coroutines that add a
 * time stamp and the app version to the URL, post a WWWForm or a JSON body, wait under
 * CheckTimeOut, then decode the reply into the caller's type. Replies in the PostJson coroutines
 * pass through a fixed chain of checks: transport error, header status, body error code,
 * maintenance, then data or app update. Any of these can show a dialog, clear GameDataManager data
 * and load the title scene instead of reaching the success callback. A body error code 1002 runs
 * ConnectAuthenticateUpdate, which stores new tokens and reissues the original request. Successful
 * PostJson replies also go to UpdateGameDataManager, which copies shared fields into
 * GameDataManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using MsgPack;
using MsgPack.Serialization;

public class NetworkManager : SingletonMonoBehaviour<NetworkManager> {

	#region
	/// <summary>
	/// Release base URL. It is static, so SetURL replaces it for every later UpdateApiURL call,
	/// whichever instance makes the call.
	/// </summary>
	private static string URL = "https://api.game-server.example/api/v1/";
	/// <summary>
	/// Used instead of URL whenever Debug.isDebugBuild is true. SetURL never changes it, so in a
	/// debug build a host delivered by ConnectTargetHost does not change ServerUrl.
	/// </summary>
	private static string DEV_URL = "http://203.0.113.10:8000/api/v1/";
	/// <summary>
	/// Prefix joined to every relative path. It is null until UpdateApiURL runs in Start, and
	/// joining null to a string yields just the path, so relative-path requests belong after Start.
	/// </summary>
	private string ServerUrl;
	#endregion

	/// <summary>
	/// When true, the PostJson coroutines neither draw nor remove the ConnectingManager indicator.
	/// CheckTimeOut still removes it on timeout, and PostWWWForm and PostJsonMsg do not read this
	/// flag.
	/// </summary>
	public bool isNoDispConnectingManager;

	/// <summary>
	/// Seconds CheckTimeOut waits for each request. It is measured with Time.time, so it follows
	/// Time.timeScale.
	/// </summary>
	[SerializeField]private float timeOutSec = 30f;
	/// <summary>
	/// When false, the JSON and MessagePack coroutines end at once, without drawing the indicator
	/// or calling any callback. The WWWForm coroutines do not read this flag.
	/// </summary>
	public bool isConnect = true;

	#region
	/// <summary>
	/// Request body for ConnectTargetHost, serialized with JsonUtility and carrying
	/// Application.version.
	/// </summary>
	public class ReqTargetHost {
		public string version;
	}
	/// <summary>
	/// Reply to ConnectTargetHost. api replaces the release base URL, asset becomes the
	/// AssetBundleManager base with "/AssetBundle/" appended, and pid becomes the Photon AppID; an
	/// empty field leaves the current setting in place.
	/// </summary>
	public class ResTargetHost {
		public string api;
		public string pid;
		public string asset;
	}
	#endregion

	private void Awake() {
		// The expression evaluates as (this == Instance) == false, so any copy that is not the
		// registered singleton destroys its GameObject and returns before DontDestroyOnLoad.
		if (this == NetworkManager.Instance == false) {
			Destroy (gameObject);
			return;
		}
		DontDestroyOnLoad (gameObject);
	}

	/// <summary>
	/// Chooses the Photon AppID by build type, then sets ServerUrl. ConnectTargetHost may later
	/// override both.
	/// </summary>
	private void Start() {

		if (Debug.isDebugBuild) {
			PhotonNetwork.PhotonServerSettings.AppID = "YOUR_DEV_PHOTON_APP_ID";
		} else {
			PhotonNetwork.PhotonServerSettings.AppID = "YOUR_PHOTON_APP_ID";
		}

		UpdateApiURL ();		
	}

	private void Update() {

	}

	public void UpdateApiURL() {
		// The base is chosen again from the build type on every call, so this must run again after
		// URL changes, as SetURL does.
		ServerUrl = Debug.isDebugBuild ? DEV_URL : URL;
		Debug.Log ("<color=cyan>API URL 更新 : " + ServerUrl + "</color>");
	}

	/// <summary>
	/// In a debug build ServerUrl stays DEV_URL, because UpdateApiURL picks DEV_URL whatever URL
	/// holds.
	/// </summary>
	public void SetURL(string _url) {
		URL = _url;
		UpdateApiURL ();
	}

	/// <summary>
	/// Asks a fixed host endpoint, outside ServerUrl, which API, asset and Photon hosts to use for
	/// this app version. The timeout hook calls this method again with the same callbacks, so a
	/// timeout or a non-JSON transport failure leads to a new attempt once the dialog closes.
	/// _callback runs only after every non-empty field has been applied.
	/// </summary>
	public void ConnectTargetHost(System.Action _callback, System.Action _errorCallback = null) {

		PostConnectDesignationURL<ResTargetHost>
		(
			"https://api.game-server.example/api/target/host",
			()=>{
				ReqTargetHost _req = new ReqTargetHost() {
					version = Application.version
				};
				return JsonUtility.ToJson(_req);
			},
			(ResTargetHost _res) => {

				if(!string.IsNullOrEmpty(_res.api)) {
					SetURL(_res.api);
				}

				if(!string.IsNullOrEmpty(_res.asset)) {
					AssetBundleManager.Instance.SetURL(_res.asset + "/AssetBundle/");
				}

				if(!string.IsNullOrEmpty(_res.pid)) {
					Debug.Log (" _res.pid " + _res.pid);
					PhotonNetwork.PhotonServerSettings.AppID = _res.pid;
				}

				if(_callback != null) {
					_callback();
				}

			},
			(ResStatus _error)=>{
				if(_errorCallback != null) {
					_errorCallback();
				}
			},
			()=>{
				ConnectTargetHost(_callback, _errorCallback);
			}
		);
	}

	#region 通信API
	// 現在のサーバーURLアドレスで通信を行います
	public void PostConnect<T>(string _path, System.Action<WWWForm> _formCallback, System.Action<T> _reCallback, System.Action _errorCallback = null, System.Action _timeoutCallback = null) {
		// Form variant whose reply is decoded into T with JsonUtility. It shows its own error
		// dialog and does not run the status-code checks of the JSON variants.
		StartCoroutine(PostWWWForm<T>(_path, _formCallback, _reCallback, _errorCallback, _timeoutCallback));
	}

	/// <summary>
	/// Form variant with no reply payload. Its error dialog reposts the same request when the user
	/// closes it.
	/// </summary>
	public void PostConnect(string _path, System.Action<WWWForm> _formCallback, System.Action _reCallback = null, System.Action _errorCallback = null, System.Action _timeoutCallback = null) {
		StartCoroutine(PostWWWForm(_path, _formCallback, _reCallback, _errorCallback, _timeoutCallback));
	}

	public void PostConnect<T>(string _path, System.Func<string> _formCallback, System.Action<T> _reCallback, System.Action<ResStatus> _errorCallback = null, System.Action _timeoutCallback = null) {
		// JSON variant: _formCallback returns the body string, and the reply goes through
		// PostJson<T>, including token refresh and GameDataManager updates.
		StartCoroutine(PostJson<T>(_path, _formCallback, _reCallback, _errorCallback, _timeoutCallback));
	}

	public void PostConnect(string _path, System.Func<string> _formCallback, System.Action<ResStatus> _reCallback = null, System.Action<ResStatus> _errorCallback = null, System.Action _timeoutCallback = null) {
		// JSON variant that hands the reply back as ResStatus. Unlike PostJson<T>, its 1002
		// handling has no exception for the refresh path.
		StartCoroutine(PostJson(_path, _formCallback, _reCallback, _errorCallback, _timeoutCallback));
	}

	// 引数で指定したURLアドレスで通信を行います
	public void PostConnectDesignationURL<T>(string _url, System.Func<string> _formCallback, System.Action<T> _reCallback, System.Action<ResStatus> _errorCallback = null, System.Action _timeoutCallback = null) {
		// Same as the generic JSON variant, but _url is used whole, without ServerUrl.
		StartCoroutine(PostJsonDesignationURL<T>(_url, _formCallback, _reCallback, _errorCallback, _timeoutCallback));
	}

	// MsgPackを使った通信を行います
	public void PostConnectMsg<T>(string _path, System.Func<string> _formCallback, System.Action<T> _reCallback, System.Action _errorCallback = null, System.Action _timeoutCallback = null) {
		// Sends a JSON body and decodes a MessagePack reply.
		StartCoroutine(PostJsonMsg<T>(_path, _formCallback, _reCallback, _errorCallback, _timeoutCallback));
	}
	#endregion

	#region コルーチン
	IEnumerator PostWWWForm<T>(string _path, System.Action<WWWForm> _formCallback, System.Action<T> _reCallback, System.Action _errorCallback, System.Action _timeoutCallback = null) {

		WWWForm form = new WWWForm ();
		// The caller fills the form before the URL is built.
		_formCallback (form);

		string url = ServerUrl + _path;
		// Adds t with a 14-digit yyyyMMddHHmmss local time stamp. For example, path "a/b" gets
		// "?t=…", while "a/b?x=1" gets "&t=…".
		url += (url.Contains ("?") ? "&" : "?") + "t=" + System.DateTime.Now.ToString ("yyyyMMddHHmmss");
		// The t parameter always adds a query string first, so the version can always be joined
		// with '&'.
		url += "&v=" + Application.version;
		Debug.Log ("url = " + url);
		WWW www = new WWW (url, form);

		ConnectingManager.Instance.Draw ();
		// Waits until the request finishes or timeOutSec passes. After a timeout isDone stays
		// false, so the success branch below does not run.
		yield return StartCoroutine (CheckTimeOut (www, timeOutSec, _timeoutCallback));

		// Transport error: the indicator is removed and a dialog is shown. _errorCallback runs
		// only after the dialog is closed.
		if (!string.IsNullOrEmpty (www.error)) {
			Debug.Log ("<color=red>Connecting Error!</color> " + www.error);
			ConnectingManager.Instance.Destroy ();
			DialogManager.Instance.OpenSingle ("Connecting Error。", () => {
				if (_errorCallback != null) {
					_errorCallback ();
				}
			});

		} else if (www.isDone) {
			Debug.Log ("<color=lime>Connecting Success</color> " + www.text);
			ConnectingManager.Instance.Destroy ();

			// JsonUtility fills only the fields of T whose names match keys in the reply text.
			_reCallback (JsonUtility.FromJson<T>(www.text));
		}
	}

	IEnumerator PostWWWForm(string _path, System.Action<WWWForm> _formCallback, System.Action _reCallback = null, System.Action _errorCallback = null, System.Action _timeoutCallback = null) {

		WWWForm form = new WWWForm ();
		_formCallback (form);

		string url = ServerUrl + _path;
		url += (url.Contains ("?") ? "&" : "?") + "t=" + System.DateTime.Now.ToString ("yyyyMMddHHmmss");
		url += "&v=" + Application.version;
		Debug.Log ("url = " + url);
		WWW www = new WWW (url, form);

		ConnectingManager.Instance.Draw ();
		yield return StartCoroutine (CheckTimeOut (www, timeOutSec, _timeoutCallback));

		if (!string.IsNullOrEmpty (www.error)) {
			Debug.Log ("<color=red>Connecting Error!</color> " + www.error);
			ConnectingManager.Instance.Destroy ();
			DialogManager.Instance.OpenSingle ("Connecting Error。", () => {
				// Closing the dialog reposts the same request with null error and timeout
				// callbacks, then runs the original _errorCallback. _formCallback rebuilds the
				// form for the new attempt.
				StartCoroutine(PostWWWForm(_path, _formCallback, _reCallback, null, null));
				if (_errorCallback != null) {
					_errorCallback ();
				}
			});

		} else if (www.isDone) {
			Debug.Log ("<color=lime>Connecting Success</color> " + www.text);
			ConnectingManager.Instance.Destroy ();

			if (_reCallback != null) {
				_reCallback ();
			}
		}
	}

	IEnumerator PostJsonMsg<T>(string _path, System.Func<string> _formCallback, System.Action<T> _reCallback, System.Action _errorCallback = null, System.Action _timeoutCallback = null) {

		if (!isConnect)
			yield break;

		ConnectingManager.Instance.Draw();

		string json = _formCallback ();
		Debug.Log ("Request : " + json);
		byte[] postByte = System.Text.Encoding.Default.GetBytes(json);

		string url = ServerUrl + _path;
		url += (url.Contains ("?") ? "&" : "?") + "t=" + System.DateTime.Now.ToString ("yyyyMMddHHmmss");
		url += "&v=" + Application.version;
		Debug.Log ("url = " + url);
		WWW www = new WWW (url, postByte);

		yield return StartCoroutine (CheckTimeOut (www, timeOutSec, _timeoutCallback));
		ConnectingManager.Instance.Destroy ();

		if (!string.IsNullOrEmpty (www.error)) {
			Debug.Log ("<color=red>Connecting Error!</color> " + www.error);
			DialogManager.Instance.OpenSingle ("Connecting Error。", () => {
				// Closing the dialog reissues the request through PostConnectMsg with only the
				// reply callback, so the retry has no error or timeout callback. The original
				// _errorCallback then runs.
				PostConnectMsg<T>(_path, _formCallback, _reCallback);
				if (_errorCallback != null) {
					_errorCallback ();
				}
			});

		} else if (www.isDone) {
			Debug.Log ("www.text" + www.text);
			Debug.Log ("<color=lime>Connecting Success</color>");

			int statusCode = NetworkErrorCheck.CheckHeaderStatus (www.responseHeaders);
			// A header status other than 200 shows the code, clears GameDataManager data and loads
			// the title scene even when it is already open. The reply is not unpacked.
			if (statusCode != 200) {
				Debug.Log ("<color=red>HeaderStatus Error!</color> statusCode: " + statusCode);

				string m = "HeaderStatus Error Code : " + statusCode + "\nTOPに戻ります。";
				DialogManager.Instance.OpenSingle(m, () => {
					HeaderFooterManager.Instance.DisplayHf (false);
					GameDataManager.Instance.ClearAllData();
					SceneControl.Load(SceneType.Title, true);
				});
				yield break;
			}

			var serializer = MessagePackSerializer.Get<T>();
			// Unpacks the raw bytes, not the text, so the body must be MessagePack data for T.
			_reCallback (serializer.UnpackSingleObject(www.bytes));
		}
	}

	/// <summary>
	/// Posts the json.
	/// </summary>
	/// <returns>The json.</returns>
	/// <param name="_path">Path.</param>
	/// <param name="_formCallback">Form callback.</param>
	/// <param name="_reCallback">Re callback.</param>
	/// <param name="_errorCallback">Error callback.</param>
	/// <param name="_timeoutCallback">Timeout callback.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	IEnumerator PostJson<T>(string _path, System.Func<string> _formCallback, System.Action<T> _reCallback, System.Action<ResStatus> _errorCallback = null, System.Action _timeoutCallback = null) {

		if (!isConnect)
			yield break;

		if (!isNoDispConnectingManager) {
			ConnectingManager.Instance.Draw ();
		}

		string json = _formCallback ();
		Debug.Log ("Request : " + json);
		byte[] postByte = System.Text.Encoding.Default.GetBytes(json);

		string url = ServerUrl + _path;
		url += (url.Contains ("?") ? "&" : "?") + "t=" + System.DateTime.Now.ToString ("yyyyMMddHHmmss");
		url += "&v=" + Application.version;
		Debug.Log("url = " + url);

		Dictionary<string, string> header = new Dictionary<string, string> ();
		header.Add ("Content-Type", "application/json");
		// The token is read when the request is built, so a retry after a refresh sends the new
		// token.
		header.Add ("X-Fenvebex-Authorization", GameDataManager.Instance.Token);

		WWW www = new WWW (url, postByte, header);
		yield return StartCoroutine (CheckTimeOut (www, timeOutSec, _timeoutCallback));

		if (!isNoDispConnectingManager) {
			ConnectingManager.Instance.Destroy ();
		}

		// Transport-level failure. A body starting with '{' is read as a ResStatus from the
		// server. Any other body, for example an empty one, gets a generic dialog, and closing it
		// calls _timeoutCallback as the retry hook.
		if (!string.IsNullOrEmpty (www.error)) {
			Debug.Log ("<color=red>Connecting Error!</color> www.error : " + www.error);
			Debug.Log ("www.text : " + www.text);

			if (www.text.StartsWith ("{")) {
				ResStatus rs = JsonUtility.FromJson<ResStatus> (www.text);
				// _errorCallback runs before any code-specific dialog or refresh, so it sees every
				// decoded error, 1002 included, even when the request is then retried.
				if (_errorCallback != null) {
					_errorCallback (rs);
				}
				// Code 1001 calls UserDataClear, Load and ClearAllData in that order, then loads
				// the title once the dialog closes. Later code checks still run.
				if (rs.error.code == 1001) {
					DialogManager.Instance.OpenSingle ("別の端末に引き継がれています。\nデータを初期化してタイトルに戻ります", () => {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.UserDataClear ();
						GameDataManager.Instance.Load ();
						GameDataManager.Instance.ClearAllData ();
						SceneControl.Load (SceneType.Title, true);
					});
				}
				// The retry starts only from the refresh's success callback. The yield break skips
				// the code-100 check below.
				if (rs.error.code == 1002 && _path != "authenticate/update/") {
					Debug.Log ("リクエストトークン再発行");
					ConnectAuthenticateUpdate (
						()=>{
							StartCoroutine(PostJson<T>(_path, _formCallback, _reCallback, _errorCallback, _timeoutCallback));
						}
					);
					yield break;
				}

				// Code 100 returns to the title once the dialog closes, unless the title is
				// already open.
				if(rs.error.code == 100) {
					DialogManager.Instance.OpenSingle ("通信に失敗しました。\nタイトルに戻ります。\nエラーコード : " + rs.error.code.ToString(), () => {
						if(SceneControl.NowScene != SceneType.Title) {
							HeaderFooterManager.Instance.DisplayHf (false);
							GameDataManager.Instance.ClearAllData ();
							SceneControl.Load (SceneType.Title, true);
						}
					});
				}

			} else {
				DialogManager.Instance.OpenSingle ("通信に失敗しました。\n再度、通信を実行します。\n※通信環境の\nいい場所で実行してください。", () => {
					if (_timeoutCallback != null) {
						_timeoutCallback ();
					}
				});
			}

		} else if (www.isDone) {
			// A completed reply with a header status other than 200 is reported and, outside the
			// title scene, clears data and loads the title. The body is not parsed further.
			int statusCode = NetworkErrorCheck.CheckHeaderStatus (www.responseHeaders);
			if (statusCode != 200) {
				Debug.Log ("<color=red>HeaderStatus Error!</color> statusCode: " + statusCode);

				string m = "HeaderStatus Error Code : " + statusCode + "\nタイトルに戻ります。";
				DialogManager.Instance.OpenSingle(m, () => {
					if(SceneControl.NowScene != SceneType.Title) {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.ClearAllData();
						SceneControl.Load(SceneType.Title, true);
					}
				});
				yield break;
			}

			// Body-level error: handled like the JSON transport error, then the coroutine always
			// ends, so neither _reCallback nor UpdateGameDataManager runs.
			if (NetworkErrorCheck.CheckStatusCode (www.text) == NetworkErrorCheck.ErrorType.Error) {
				Debug.Log ("<color=red>Connecting Error!</color> " + www.text);
				ResStatus rs = JsonUtility.FromJson<ResStatus> (www.text);
				if (_errorCallback != null) {
					_errorCallback (rs);
				}

				if (rs.error.code == 1001) {
					string message = SceneControl.NowScene !=  SceneType.Title ? "別の端末に引き継がれています。\nデータを初期化してタイトルに戻ります" : "別の端末に引き継がれています。データを初期化します";
					DialogManager.Instance.OpenSingle (message, () => {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.UserDataClear ();
						GameDataManager.Instance.Load ();
						GameDataManager.Instance.ClearAllData ();
						if(SceneControl.NowScene !=  SceneType.Title) {
							SceneControl.Load (SceneType.Title, true);
						}
					});
				}

				if (rs.error.code == 1002 && _path != "authenticate/update/") {
					Debug.Log ("リクエストトークン再発行");
					ConnectAuthenticateUpdate (
						()=>{
							StartCoroutine(PostJson<T>(_path, _formCallback, _reCallback, _errorCallback, _timeoutCallback));
						}
					);
					yield break;
				}

				if(rs.error.code == 100) {
					DialogManager.Instance.OpenSingle ("通信に失敗しました。\nタイトルに戻ります。", () => {
						if(SceneControl.NowScene != SceneType.Title) {
							HeaderFooterManager.Instance.DisplayHf (false);
							GameDataManager.Instance.ClearAllData ();
							SceneControl.Load (SceneType.Title, true);
						}
					});
				}

				yield break;
			}

			// Maintenance ends the request only outside the title scene. On the title it falls
			// through, and the reply reaches _reCallback.
			if (NetworkErrorCheck.CheckStatusCode (www.text) == NetworkErrorCheck.ErrorType.Maintenance) {
				Debug.Log ("<color=red>Maintenance Now!</color> " + www.text);
				if (SceneControl.NowScene != SceneType.Title) {
					string m = "ただいまメンテナンス中です\n詳細はタイトル画面右上「お知らせ」\nまたは公式Twitterをご確認ください。";
					DialogManager.Instance.OpenSingle (m, () => {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.ClearAllData ();
						SceneControl.Load (SceneType.Title, true);
					});
					yield break;
				}
			}

			// Data-update and app-update notices are acted on only outside Title, Battle, Gacha
			// and ShopPurchase. In those scenes such a reply continues to the success path.
			if (SceneControl.NowScene != SceneType.Title && SceneControl.NowScene != SceneType.Battle
				&& SceneControl.NowScene != SceneType.Gacha && SceneControl.NowScene != SceneType.ShopPurchase) {

				if (NetworkErrorCheck.CheckStatusCode (www.text) == NetworkErrorCheck.ErrorType.AssetBundleUpdate) {
					Debug.Log ("<color=red>AssetBundleUpdate Now!</color> " + www.text);
					DialogManager.Instance.OpenSingle ("新しいデータが更新されています。\nタイトルに戻ります。", () => {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.ClearAllData ();
						SceneControl.Load (SceneType.Title, true);
					});
					yield break;
				} else if (NetworkErrorCheck.CheckStatusCode (www.text) == NetworkErrorCheck.ErrorType.AppVersionUpdate) {
					Debug.Log ("<color=red>AppVersionUpdate Now!</color> " + www.text);
					string m = "アプリアップデートのお知らせ\n\n最新版のアプリが公開されています。\nストアよりアップデートをお願いいたします。";
					DialogManager.Instance.OpenSingle (m, () => {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.ClearAllData ();
						SceneControl.Load (SceneType.Title, true);
					});
					yield break;
				}
			}

			Debug.Log ("<color=lime>Connecting Success</color> " + www.text);
			// _reCallback runs before UpdateGameDataManager, so the callback still sees
			// GameDataManager values from before this reply's shared fields are applied.
			_reCallback (JsonUtility.FromJson<T>(www.text));

			UpdateGameDataManager (www.text);
		}
	}

	/// <summary>
	/// Same flow as PostJson&lt;T&gt;, but the reply is decoded as ResStatus and _reCallback may be
	/// null. In addition, 1002 is refreshed for any path, both 1001 dialogs adapt to the title
	/// scene, and maintenance always ends the request.
	/// </summary>
	IEnumerator PostJson(string _path, System.Func<string> _formCallback, System.Action<ResStatus> _reCallback = null, System.Action<ResStatus> _errorCallback = null, System.Action _timeoutCallback = null) {

		if (!isConnect)
			yield break;

		if (!isNoDispConnectingManager) {
			ConnectingManager.Instance.Draw ();
		}

		string json = _formCallback ();
		Debug.Log ("Request : " + json);
		byte[] postByte = System.Text.Encoding.Default.GetBytes(json);

		string url = ServerUrl + _path;
		url += (url.Contains ("?") ? "&" : "?") + "t=" + System.DateTime.Now.ToString ("yyyyMMddHHmmss");
		url += "&v=" + Application.version;
		Debug.Log("url = " + url);

		Dictionary<string, string> header = new Dictionary<string, string> ();
		header.Add ("Content-Type", "application/json");
		header.Add ("X-Fenvebex-Authorization", GameDataManager.Instance.Token);

		WWW www = new WWW (url, postByte, header);
		yield return StartCoroutine (CheckTimeOut (www, timeOutSec, _timeoutCallback));

		if (!isNoDispConnectingManager) {
			ConnectingManager.Instance.Destroy ();
		}

		if (!string.IsNullOrEmpty (www.error)) {
			Debug.Log ("<color=red>Connecting Error!</color> www.error : " + www.error);
			Debug.Log ("www.text : " + www.text);

			if (www.text.StartsWith ("{")) {
				ResStatus rs = JsonUtility.FromJson<ResStatus> (www.text);
				if (_errorCallback != null) {
					_errorCallback (rs);
				}
				if (rs.error.code == 1001) {
					string message = SceneControl.NowScene !=  SceneType.Title ? "別の端末に引き継がれています。\nデータを初期化してタイトルに戻ります" : "別の端末に引き継がれています。データを初期化します";
					DialogManager.Instance.OpenSingle (message, () => {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.UserDataClear ();
						GameDataManager.Instance.Load ();
						GameDataManager.Instance.ClearAllData ();
						if(SceneControl.NowScene !=  SceneType.Title) {
							SceneControl.Load (SceneType.Title, true);
						}
					});
				}
				// There is no path exception here. The refresh call goes through PostJson<T>, so
				// this branch never handles the refresh's own replies.
				if (rs.error.code == 1002) {
					Debug.Log ("リクエストトークン再発行");
					ConnectAuthenticateUpdate (
						()=>{
							StartCoroutine(PostJson(_path, _formCallback, _reCallback, _errorCallback, _timeoutCallback));
						}
					);
					yield break;
				}

				if(rs.error.code == 100) {
					DialogManager.Instance.OpenSingle ("通信に失敗しました。\nタイトルに戻ります。\nエラーコード : " + rs.error.code.ToString(), () => {
						if(SceneControl.NowScene != SceneType.Title) {
							HeaderFooterManager.Instance.DisplayHf (false);
							GameDataManager.Instance.ClearAllData ();
							SceneControl.Load (SceneType.Title, true);
						}
					});
				}

			} else {
				DialogManager.Instance.OpenSingle ("通信に失敗しました。\n再度、通信を実行します。\n※通信環境の\nいい場所で実行してください。", () => {
					if (_timeoutCallback != null) {
						_timeoutCallback ();
					}
				});
			}


		} else if (www.isDone) {
			int statusCode = NetworkErrorCheck.CheckHeaderStatus (www.responseHeaders);
			if (statusCode != 200) {
				Debug.Log ("<color=red>HeaderStatus Error!</color> statusCode: " + statusCode);

				string m = "HeaderStatus Error Code : " + statusCode + "\nタイトルに戻ります。";
				DialogManager.Instance.OpenSingle(m, () => {
					if(SceneControl.NowScene != SceneType.Title) {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.ClearAllData ();
						SceneControl.Load (SceneType.Title, true);
					}
				});
				yield break;
			}

			if (NetworkErrorCheck.CheckStatusCode (www.text) == NetworkErrorCheck.ErrorType.Error) {
				Debug.Log ("<color=red>Connecting Error!</color> " + www.text);
				ResStatus rs = JsonUtility.FromJson<ResStatus> (www.text);
				if (_errorCallback != null) {
					_errorCallback (rs);
				}
				if (rs.error.code == 1001) {
					string message = SceneControl.NowScene !=  SceneType.Title ? "別の端末に引き継がれています。\nデータを初期化してタイトルに戻ります" : "別の端末に引き継がれています。データを初期化します";
					DialogManager.Instance.OpenSingle (message, () => {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.UserDataClear ();
						GameDataManager.Instance.Load ();
						GameDataManager.Instance.ClearAllData ();
						if(SceneControl.NowScene !=  SceneType.Title) {
							SceneControl.Load (SceneType.Title, true);
						}
					});
				}
				if (rs.error.code == 1002) {
					Debug.Log ("リクエストトークン再発行");
					ConnectAuthenticateUpdate (
						()=>{
							StartCoroutine(PostJson(_path, _formCallback, _reCallback, _errorCallback, _timeoutCallback));
						}
					);
					yield break;
				}

				if(rs.error.code == 100) {
					DialogManager.Instance.OpenSingle ("通信に失敗しました。\nタイトルに戻ります。\nエラーコード : " + rs.error.code.ToString(), () => {
						if(SceneControl.NowScene != SceneType.Title) {
							HeaderFooterManager.Instance.DisplayHf (false);
							GameDataManager.Instance.ClearAllData ();
							SceneControl.Load (SceneType.Title, true);
						}
					});
				}

				yield break;
			}

			// Maintenance stops here in every scene. On the title scene the dialog simply closes
			// without loading anything.
			if (NetworkErrorCheck.CheckStatusCode (www.text) == NetworkErrorCheck.ErrorType.Maintenance) {
				Debug.Log ("<color=red>Maintenance Now!</color> " + www.text);
				string m = "ただいまメンテナンス中です\n詳細はタイトル画面右上「お知らせ」\nまたは公式Twitterをご確認ください。";
				DialogManager.Instance.OpenSingle (m, () => {
					if(SceneControl.NowScene != SceneType.Title) {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.ClearAllData ();
						SceneControl.Load (SceneType.Title, true);
					}
				});
				yield break;
			}

			if (SceneControl.NowScene != SceneType.Title && SceneControl.NowScene != SceneType.Battle
				&& SceneControl.NowScene != SceneType.Gacha && SceneControl.NowScene != SceneType.ShopPurchase) {
				if (NetworkErrorCheck.CheckStatusCode (www.text) == NetworkErrorCheck.ErrorType.AssetBundleUpdate) {
					Debug.Log ("<color=red>AssetBundleUpdate Now!</color> " + www.text);
					string m = "新しいデータが更新されています。\nタイトルに戻ります。";
					DialogManager.Instance.OpenSingle (m, () => {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.ClearAllData ();
						SceneControl.Load (SceneType.Title, true);
					});
					yield break;
				} else if (NetworkErrorCheck.CheckStatusCode (www.text) == NetworkErrorCheck.ErrorType.AppVersionUpdate) {
					Debug.Log ("<color=red>AppVersionUpdate Now!</color> " + www.text);
					string m = "新しいアプリバージョンが更新されています。\nタイトルに戻ります。";
					DialogManager.Instance.OpenSingle (m, () => {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.ClearAllData ();
						SceneControl.Load (SceneType.Title, true);
					});
					yield break;
				}
			}

			Debug.Log ("<color=lime>Connecting Success</color> " + www.text);
			if(_reCallback != null) {
				// Decoded as ResStatus whatever the endpoint returns, then the shared fields are
				// applied.
				_reCallback (JsonUtility.FromJson<ResStatus>(www.text));
			}

			UpdateGameDataManager (www.text);
		}
	}

	/// <summary>
	/// Same flow as PostJson&lt;T&gt;, but with a URL supplied by the caller. The 1002 retry reuses
	/// _url, and the transport-level 1001 dialog always reloads the title.
	/// </summary>
	IEnumerator PostJsonDesignationURL<T>(string _url, System.Func<string> _formCallback, System.Action<T> _reCallback, System.Action<ResStatus> _errorCallback = null, System.Action _timeoutCallback = null) {

		if (!isConnect)
			yield break;

		if (!isNoDispConnectingManager) {
			ConnectingManager.Instance.Draw ();
		}

		string json = _formCallback ();
		Debug.Log ("Request : " + json);
		byte[] postByte = System.Text.Encoding.Default.GetBytes(json);

		// ServerUrl is not used, so this does not depend on UpdateApiURL having run.
		string url = _url;
		url += (url.Contains ("?") ? "&" : "?") + "t=" + System.DateTime.Now.ToString ("yyyyMMddHHmmss");
		url += "&v=" + Application.version;
		Debug.Log("url = " + url);

		Dictionary<string, string> header = new Dictionary<string, string> ();
		header.Add ("Content-Type", "application/json");
		header.Add ("X-Fenvebex-Authorization", GameDataManager.Instance.Token);

		WWW www = new WWW (url, postByte, header);
		yield return StartCoroutine (CheckTimeOut (www, timeOutSec, _timeoutCallback));

		if (!isNoDispConnectingManager) {
			ConnectingManager.Instance.Destroy ();
		}

		if (!string.IsNullOrEmpty (www.error)) {
			Debug.Log ("<color=red>Connecting Error!</color> www.error : " + www.error);
			Debug.Log ("www.text : " + www.text);

			if (www.text.StartsWith ("{")) {
				ResStatus rs = JsonUtility.FromJson<ResStatus> (www.text);
				if (_errorCallback != null) {
					_errorCallback (rs);
				}
				if (rs.error.code == 1001) {
					DialogManager.Instance.OpenSingle ("別の端末に引き継がれています。\nデータを初期化してタイトルに戻ります", () => {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.UserDataClear ();
						GameDataManager.Instance.Load ();
						GameDataManager.Instance.ClearAllData ();
						SceneControl.Load (SceneType.Title, true);
					});
				}
				// The 1002 refresh retries through this coroutine, with no path exception.
				if (rs.error.code == 1002) {
					Debug.Log ("リクエストトークン再発行");
					ConnectAuthenticateUpdate (
						()=>{
							StartCoroutine(PostJsonDesignationURL<T>(_url, _formCallback, _reCallback, _errorCallback, _timeoutCallback));
						}
					);
					yield break;
				}

				if(rs.error.code == 100) {
					DialogManager.Instance.OpenSingle ("通信に失敗しました。\nタイトルに戻ります。\nエラーコード : " + rs.error.code.ToString(), () => {
						if(SceneControl.NowScene != SceneType.Title) {
							HeaderFooterManager.Instance.DisplayHf (false);
							GameDataManager.Instance.ClearAllData ();
							SceneControl.Load (SceneType.Title, true);
						}
					});
				}

			} else {
				DialogManager.Instance.OpenSingle ("通信に失敗しました。\n再度、通信を実行します。\n※通信環境の\nいい場所で実行してください。", () => {
					if (_timeoutCallback != null) {
						_timeoutCallback ();
					}
				});
			}

		} else if (www.isDone) {
			int statusCode = NetworkErrorCheck.CheckHeaderStatus (www.responseHeaders);
		
			if (statusCode != 200) {
				Debug.Log ("<color=red>HeaderStatus Error!</color> statusCode: " + statusCode);

				string m = "HeaderStatus Error Code : " + statusCode + "\nタイトルに戻ります。";
				DialogManager.Instance.OpenSingle(m, () => {
					if(SceneControl.NowScene != SceneType.Title) {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.ClearAllData ();
						SceneControl.Load (SceneType.Title, true);
					}
				});
				yield break;
			}

			if (NetworkErrorCheck.CheckStatusCode (www.text) == NetworkErrorCheck.ErrorType.Error) {
				Debug.Log ("<color=red>Connecting Error!</color> " + www.text);
				ResStatus rs = JsonUtility.FromJson<ResStatus> (www.text);
				if (_errorCallback != null) {
					_errorCallback (rs);
				}
				if (rs.error.code == 1001) {
					string message = SceneControl.NowScene !=  SceneType.Title ? "別の端末に引き継がれています。\nデータを初期化してタイトルに戻ります" : "別の端末に引き継がれています。データを初期化します";
					DialogManager.Instance.OpenSingle (message, () => {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.UserDataClear ();
						GameDataManager.Instance.Load ();
						GameDataManager.Instance.ClearAllData ();
						if(SceneControl.NowScene !=  SceneType.Title) {
							SceneControl.Load (SceneType.Title, true);
						}
					});
				}
				if (rs.error.code == 1002) {
					Debug.Log ("リクエストトークン再発行");
					ConnectAuthenticateUpdate (
						()=>{
							StartCoroutine(PostJsonDesignationURL<T>(_url, _formCallback, _reCallback, _errorCallback, _timeoutCallback));
						}
					);
					yield break;
				}

				if(rs.error.code == 100) {
					DialogManager.Instance.OpenSingle ("通信に失敗しました。\nタイトルに戻ります。", () => {
						if(SceneControl.NowScene != SceneType.Title) {
							HeaderFooterManager.Instance.DisplayHf (false);
							GameDataManager.Instance.ClearAllData ();
							SceneControl.Load (SceneType.Title, true);
						}
					});
				}

				yield break;
			}

			if (NetworkErrorCheck.CheckStatusCode (www.text) == NetworkErrorCheck.ErrorType.Maintenance) {
				Debug.Log ("<color=red>Maintenance Now!</color> " + www.text);
				if (SceneControl.NowScene != SceneType.Title) {
					string m = "ただいまメンテナンス中です\n詳細はタイトル画面右上「お知らせ」\nまたは公式Twitterをご確認ください。";
					DialogManager.Instance.OpenSingle (m, () => {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.ClearAllData ();
						SceneControl.Load (SceneType.Title, true);
					});
					yield break;
				}
			}

			if (SceneControl.NowScene != SceneType.Title && SceneControl.NowScene != SceneType.Battle
				&& SceneControl.NowScene != SceneType.Gacha && SceneControl.NowScene != SceneType.ShopPurchase) {
				if (NetworkErrorCheck.CheckStatusCode (www.text) == NetworkErrorCheck.ErrorType.AssetBundleUpdate) {
					Debug.Log ("<color=red>AssetBundleUpdate Now!</color> " + www.text);
					string m = "新しいデータが更新されています。\nタイトルに戻ります。";
					DialogManager.Instance.OpenSingle (m, () => {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.ClearAllData ();
						SceneControl.Load (SceneType.Title, true);
					});
					yield break;
				} else if (NetworkErrorCheck.CheckStatusCode (www.text) == NetworkErrorCheck.ErrorType.AppVersionUpdate) {
					Debug.Log ("<color=red>AppVersionUpdate Now!</color> " + www.text);

					string m = "新しいアプリバージョンが更新されています。\nタイトルに戻ります。";
					DialogManager.Instance.OpenSingle (m, () => {
						HeaderFooterManager.Instance.DisplayHf (false);
						GameDataManager.Instance.ClearAllData ();
						SceneControl.Load (SceneType.Title, true);
					});
					yield break;
				}
			}

			Debug.Log ("<color=lime>Connecting Success</color> " + www.text);
			// _reCallback must be non-null here; this variant does not check it.
			_reCallback (JsonUtility.FromJson<T>(www.text));

			UpdateGameDataManager (www.text);
		}
	}

	/// <summary>
	/// Polls once per frame. With timeOutSec 30 and a start at Time.time 10, frames continue while
	/// the elapsed time is under 30. At Time.time 40 the difference equals 30, so the timeout
	/// dialog opens and the loop breaks. The request is not cancelled, and the final yield adds one
	/// more frame before the caller resumes.
	/// </summary>
	IEnumerator CheckTimeOut(WWW _www, float _timeout, System.Action _timeoutCallback = null) {

		float requestTime = Time.time;
		while (!_www.isDone) {
			if (Time.time - requestTime < _timeout) {
				yield return null;

			} else {
				Debug.Log ("TimeOut");
				// Removes the indicator even when isNoDispConnectingManager kept it from being
				// drawn.
				ConnectingManager.Instance.Destroy ();
				// _timeoutCallback runs only when the user closes the dialog, after the caller has
				// already resumed.
				DialogManager.Instance.OpenSingle ("接続タイムアウト\n再度、通信を行います", () => {
					if(_timeoutCallback != null) {
						_timeoutCallback();
					}
				});
				break;
			}
		}

		yield return null;
	}
	#endregion



	#region

	/// <summary>
	/// Overwrites Response.txt under Application.dataPath with the text plus a line break.
	/// </summary>
	private void textSave(string txt) {
		StreamWriter sw = new StreamWriter(@Application.dataPath + "/Response.txt", false);
		sw.WriteLine(txt);
		sw.Flush();
		sw.Close();
	}

	/// <summary>
	/// Same, but with the file name given by _title.
	/// </summary>
	private void textSave(string _title, string txt) {
		StreamWriter sw = new StreamWriter(@Application.dataPath + "/" + _title, false);
		sw.WriteLine(txt);
		sw.Flush();
		sw.Close();
	}

	/// <summary>
	/// Exchanges the stored refresh token for new tokens, saves them through GameDataManager.Save,
	/// then runs _callback, which reissues the request that failed. The error handler is empty, so
	/// an error reply never runs _callback. A timeout or a non-JSON transport failure calls this
	/// method again once its dialog closes.
	/// </summary>
	private void ConnectAuthenticateUpdate(System.Action _callback) {

		GameDataManager _gdm = GameDataManager.Instance;
		// This goes through PostJson, which does not start another refresh when this request
		// itself answers 1002.
		NetworkManager.Instance.PostConnect<ResAuthenticateUpdate>("authenticate/update/",
			() =>
			{
				// The fields are read when the coroutine builds the body, not when this method is
				// called.
				ReqAuthenticateUpdate _req = new ReqAuthenticateUpdate();
				_req.user_id 	= _gdm.UserId;
				_req.guid 		= _gdm.UUID;
				_req.refresh_token 	= _gdm.RefreshToken;
				return JsonUtility.ToJson(_req);
			},
			(ResAuthenticateUpdate res) =>
			{
				// All three values are replaced and saved before _callback, so the retried request
				// reads the new Token.
				_gdm.UserId				= res.user_id;
				_gdm.Token				= res.token;
				_gdm.RefreshToken		= res.refresh_token;
				_gdm.Save();
				_callback();
			},
			(ResStatus _error) =>
			{
			},
			() =>
			{
				ConnectAuthenticateUpdate(_callback);
			});
	}

	/// <summary>
	/// Decodes the same reply text again, as ResUpdateGameData, and copies each present field into
	/// GameDataManager. A null or empty field leaves the stored value unchanged, except
	/// enable_gacha_ids, which replaces openGacha whenever it is non-null, even when empty.
	/// </summary>
	void UpdateGameDataManager(string _json) {

		ResUpdateGameData _res = JsonUtility.FromJson<ResUpdateGameData> (_json);
		GameDataManager _gdm = GameDataManager.Instance;

		// サーバー日時
		if(_res.server_at != null && _res.server_at.Length > 0) {
			// long.Parse throws on non-numeric text, which stops the remaining updates. The parsed
			// value goes straight to GameTimeManager.SetGameTime.
			long _serverTime = long.Parse (_res.server_at);
			SingletonMonoBehaviour<GameTimeManager>.Instance.SetGameTime (_serverTime);
		}

		// ミッション
		if (_res.mission_values != null && _res.mission_values.Length > 0) {
			_gdm.mission.UpdateMission (_res.mission_values);
		}

		// 新規ミッション
		if (_res.new_missions != null && _res.new_missions.Length > 0) {
			_gdm.mission.AddNewMission (_res.new_missions);
		}

		// 新アイテムガイド解放
		if (_res.item_guide != null && _res.item_guide.Length > 0) {
			_gdm.userGuide.UpdateItemGuide (_res.item_guide);
		}

		// 新キャラクターガイド解放
		if (_res.unit_guide != null && _res.unit_guide.Length > 0) {
			_gdm.userGuide.UpdateUnitGuide (_res.unit_guide);
		}

		// 新装飾品ガイド解放
		if (_res.accessory_guide != null && _res.accessory_guide.Length > 0) {
			_gdm.userGuide.UpdateAcceGuide (_res.accessory_guide);
		}

		// 新技能ガイド解放
		if (_res.skill_guide != null && _res.skill_guide.Length > 0) {
			_gdm.userGuide.UpdateSkillGuide (_res.skill_guide);
		}

		// 新モンスターガイド解放
		if (_res.monster_unit_guide != null && _res.monster_unit_guide.Length > 0) {
			_gdm.userGuide.UpdateMonsterGuide (_res.monster_unit_guide);
		}

		// 称号
		if (_res.honor != null && _res.honor.Length > 0) {
			// playerInfo gets the honor array only when playerInfo exists, while
			// user.ConstructHonor always receives it.
			if (_gdm.playerInfo != null) {
				_gdm.playerInfo.honor = _res.honor;
			}
			_gdm.user.ConstructHonor (_res.honor);
		}

		// スタミナ
		if (_res.stamina != null && _res.stamina.Length > 0) {
			_gdm.user.ConstructStamina (_res.stamina);
		}


		// The notification counts are skipped while playerInfo is null. Honor above also checks
		// playerInfo before writing to it.
		if (_gdm.playerInfo != null) {
			// お知らせ件数
			if (_res.notification_num_of_info != null && _res.notification_num_of_info.Length > 0) {
				// int.Parse expects decimal text; for example, "3" sets 3. Other text throws and
				// skips the updates that follow.
				int num = int.Parse (_res.notification_num_of_info);
				_gdm.playerInfo.notification_num_of_info = num;
			}

			// プレゼント件数
			if (_res.notification_num_of_present != null && _res.notification_num_of_present.Length > 0) {
				int num = int.Parse (_res.notification_num_of_present);
				_gdm.playerInfo.notification_num_of_present = num;
			}

			// フレンドリクエスト件数
			if (_res.notification_num_of_friend != null && _res.notification_num_of_friend.Length > 0) {
				int num = int.Parse (_res.notification_num_of_friend);
				_gdm.playerInfo.notification_num_of_friend = num;
				// Only the friend count also refreshes a header badge.
				HeaderFooterManager.Instance.UpdateFriendReqBadge (num);
			}
		}

		// イベント
		if (!string.IsNullOrEmpty (_res.event_period)) {
			// event_period is handed to Construct as the raw string.
			_gdm.eventPeriod.Construct (_res.event_period);
		}

		// 開放ガチャ
		if (_res.enable_gacha_ids != null) {
			// Assigns the received array itself.
			_gdm.openGacha = _res.enable_gacha_ids;
		}
	}
	#endregion
}
