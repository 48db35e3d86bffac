using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Downloads and holds the asset bundles. The server's version lists (JSON, see VersionList) sit
/// under BaseURL; each entry's name is both its path under BaseURL and its path under
/// CriWare.installTargetPath, where the download is kept. What is installed is recorded in local
/// copies of the lists in Application.persistentDataPath under the same file names.
/// </summary>
public class AssetBundleManager : SingletonMonoBehaviour<AssetBundleManager> {

	#region 定数
	public const string versionListFileName = "AssetBundleVersionList.json";
	public const string soundVersionListName = "SoundVersionList.json";
	public const string voiceVersionListName = "VoiceVersionList.json";
	public const string movieVersionListName = "MovieVersionList.json";
	/// <summary> Movies are played from installTargetPath/Movie/name.usm, so their files carry it. </summary>
	private const string MovieExtension = ".usm";
	private const string UrlKey = "AssetBundleURL";
	private const string DefaultURL = "https://asset.game-server.example/AssetBundle/";
	private const float TimeOutSec = 30f;
	#endregion

	#region バージョンリスト
	[Serializable]
	public class VersionList {
		public List<BundleVersion> bundles = new List<BundleVersion>();
	}

	[Serializable]
	public class BundleVersion {
		public string name;
		public int version;
	}
	#endregion

	/// <summary> Entries (name → server version) found out of date by the CheckUpdate methods. </summary>
	public static Dictionary<string, int> dicUpdateBundle = new Dictionary<string, int>();
	public static Dictionary<string, int> dicSoundUpdate = new Dictionary<string, int>();
	public static Dictionary<string, int> dicVoiceUpdate = new Dictionary<string, int>();
	public static Dictionary<string, int> dicMovieUpdate = new Dictionary<string, int>();

	public bool isNoDispConnectingManager;

	public string BaseURL { get; private set; }

	// list file name → the server's list, filled by GetAllAssetBundleVerList / GetTutorialLoadList
	private Dictionary<string, VersionList> serverLists = new Dictionary<string, VersionList>();
	private Dictionary<string, AssetBundle> dicBundle = new Dictionary<string, AssetBundle>();
	private Dictionary<string, AssetBundle> dicScenarioBundle = new Dictionary<string, AssetBundle>();
	private Dictionary<string, UnityEngine.Object> dicEffectAsset = new Dictionary<string, UnityEngine.Object>();

	private void Awake() {
		if (this != AssetBundleManager.Instance) {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		BaseURL = PlayerPrefs.GetString(UrlKey, DefaultURL);
	}

	public void SetURL(string _url) {
		BaseURL = _url;
	}

	#region バージョンリスト取得
	/// <summary>
	/// Fetches the four version lists. _ngCallback on a failed request, _errorCallback after the
	/// time-out dialog.
	/// </summary>
	public void GetAllAssetBundleVerList(Action _okCallback, Action _ngCallback, Action _errorCallback) {
		StartCoroutine(IE_GetVerList(new string[] { versionListFileName, soundVersionListName, voiceVersionListName, movieVersionListName },
			_okCallback, _ngCallback, _errorCallback));
	}

	/// <summary>
	/// The tutorial only needs the bundle list: its bundles are then loaded on demand.
	/// </summary>
	public void GetTutorialLoadList(Action _okCallback, Action _ngCallback, Action _errorCallback) {
		StartCoroutine(IE_GetVerList(new string[] { versionListFileName }, _okCallback, _ngCallback, _errorCallback));
	}

	private IEnumerator IE_GetVerList(string[] _listNames, Action _okCallback, Action _ngCallback, Action _errorCallback) {
		if (!isNoDispConnectingManager) {
			ConnectingManager.Instance.Draw();
		}
		foreach (string listName in _listNames) {
			WWW www = new WWW(BaseURL + listName);
			float start = Time.time;
			while (!www.isDone && Time.time - start < TimeOutSec) {
				yield return null;
			}
			if (!www.isDone) {
				Debug.Log("TimeOut " + listName);
				ConnectingManager.Instance.Destroy();
				DialogManager.Instance.OpenSingle("接続タイムアウト\n再度、通信を行います", () => {
					if (_errorCallback != null) { _errorCallback(); }
				});
				yield break;
			}
			VersionList list = string.IsNullOrEmpty(www.error) ? JsonUtility.FromJson<VersionList>(www.text) : null;
			if (list == null) {
				Debug.Log("<color=red>VersionList Error!</color> " + listName + " " + www.error);
				if (!isNoDispConnectingManager) {
					ConnectingManager.Instance.Destroy();
				}
				if (_ngCallback != null) { _ngCallback(); }
				yield break;
			}
			serverLists[listName] = list;
		}
		if (!isNoDispConnectingManager) {
			ConnectingManager.Instance.Destroy();
		}
		if (_okCallback != null) { _okCallback(); }
	}
	#endregion

	#region 更新チェック
	public void CheckUpdateBundle() { CheckUpdate(versionListFileName, dicUpdateBundle); }
	public void CheckUpdateSoundBundle() { CheckUpdate(soundVersionListName, dicSoundUpdate); }
	public void CheckUpdateVoiceBundle() { CheckUpdate(voiceVersionListName, dicVoiceUpdate); }
	public void CheckUpdateMovieBundle() { CheckUpdate(movieVersionListName, dicMovieUpdate); }

	/// <summary>
	/// Lists every entry of the server's list whose installed version differs or whose file is gone.
	/// </summary>
	private void CheckUpdate(string _listName, Dictionary<string, int> _dic) {
		_dic.Clear();
		VersionList server;
		if (!serverLists.TryGetValue(_listName, out server)) {
			return;
		}
		Dictionary<string, int> local = LoadLocalVersions(_listName);
		foreach (BundleVersion entry in server.bundles) {
			if (!IsInstalled(_listName, entry, local)) {
				_dic[entry.name] = entry.version;
			}
		}
	}

	private bool IsInstalled(string _listName, BundleVersion _entry, Dictionary<string, int> _local) {
		int version;
		return _local.TryGetValue(_entry.name, out version) && version == _entry.version && File.Exists(InstallPath(_listName, _entry.name));
	}

	private Dictionary<string, int> LoadLocalVersions(string _listName) {
		Dictionary<string, int> dic = new Dictionary<string, int>();
		string path = Application.persistentDataPath + "/" + _listName;
		if (File.Exists(path)) {
			VersionList list = JsonUtility.FromJson<VersionList>(File.ReadAllText(path));
			if (list != null) {
				foreach (BundleVersion v in list.bundles) { dic[v.name] = v.version; }
			}
		}
		return dic;
	}

	/// <summary>
	/// Writes the file and records its version in the local list.
	/// </summary>
	private void Install(string _listName, string _name, int _version, byte[] _bytes) {
		string path = InstallPath(_listName, _name);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, _bytes);

		Dictionary<string, int> local = LoadLocalVersions(_listName);
		local[_name] = _version;
		VersionList list = new VersionList();
		foreach (KeyValuePair<string, int> kv in local) {
			list.bundles.Add(new BundleVersion() { name = kv.Key, version = kv.Value });
		}
		File.WriteAllText(Application.persistentDataPath + "/" + _listName, JsonUtility.ToJson(list));
	}

	private string InstallPath(string _listName, string _name) {
		return CriWare.installTargetPath + "/" + _name + (_listName == movieVersionListName ? MovieExtension : "");
	}

	private string DownloadURL(string _listName, string _name) {
		return BaseURL + _name + (_listName == movieVersionListName ? MovieExtension : "");
	}

	/// <summary> Server version of an entry, -1 when the list is not fetched or lacks it. </summary>
	private int ServerVersion(string _listName, string _name) {
		VersionList server;
		if (serverLists.TryGetValue(_listName, out server)) {
			BundleVersion entry = server.bundles.Find(v => v.name == _name);
			if (entry != null) { return entry.version; }
		}
		return -1;
	}
	#endregion

	#region ダウンロード
	/// <summary>
	/// Downloads everything the CheckUpdate methods listed. _callback(progress of the current file
	/// 0..1, files done, all done, error or null); after an error it stops, and a new call goes on
	/// where it left off (files already installed count as done).
	/// </summary>
	public void DownLoadAllAssets(Action<float, int, bool, string> _callback) {
		StartCoroutine(IE_DownLoadAllAssets(_callback));
	}

	private IEnumerator IE_DownLoadAllAssets(Action<float, int, bool, string> _callback) {
		int count = 0;
		KeyValuePair<string, Dictionary<string, int>>[] lists = new KeyValuePair<string, Dictionary<string, int>>[] {
			new KeyValuePair<string, Dictionary<string, int>>(versionListFileName, dicUpdateBundle),
			new KeyValuePair<string, Dictionary<string, int>>(soundVersionListName, dicSoundUpdate),
			new KeyValuePair<string, Dictionary<string, int>>(voiceVersionListName, dicVoiceUpdate),
			new KeyValuePair<string, Dictionary<string, int>>(movieVersionListName, dicMovieUpdate),
		};
		foreach (var list in lists) {
			Dictionary<string, int> local = LoadLocalVersions(list.Key);
			foreach (KeyValuePair<string, int> entry in new Dictionary<string, int>(list.Value)) {
				if (!IsInstalled(list.Key, new BundleVersion() { name = entry.Key, version = entry.Value }, local)) {
					WWW www = new WWW(DownloadURL(list.Key, entry.Key));
					while (!www.isDone) {
						_callback(www.progress, count, false, null);
						yield return null;
					}
					if (!string.IsNullOrEmpty(www.error)) {
						_callback(0f, count, false, entry.Key + " : " + www.error);
						yield break;
					}
					Install(list.Key, entry.Key, entry.Value, www.bytes);
				}
				count++;
				_callback(1f, count, false, null);
			}
		}
		_callback(1f, count, true, null);
	}

	/// <summary>
	/// Makes sure the movies ("Movie/name") are installed as installTargetPath/Movie/name.usm. A
	/// failed download asks to retry.
	/// </summary>
	public void DownloadMovie(List<string> _names, Action<float> _progress, Action _callback) {
		StartCoroutine(IE_DownloadMovie(_names, _progress, _callback));
	}

	private IEnumerator IE_DownloadMovie(List<string> _names, Action<float> _progress, Action _callback) {
		Dictionary<string, int> local = LoadLocalVersions(movieVersionListName);
		for (int i = 0; i < _names.Count; i++) {
			string name = _names[i];
			int version = ServerVersion(movieVersionListName, name);
			int installed;
			bool isFile = File.Exists(InstallPath(movieVersionListName, name));
			if (isFile && (version < 0 || (local.TryGetValue(name, out installed) && installed == version))) {
				continue;
			}
			WWW www = new WWW(DownloadURL(movieVersionListName, name));
			while (!www.isDone) {
				if (_progress != null) { _progress((i + www.progress) / _names.Count); }
				yield return null;
			}
			if (!string.IsNullOrEmpty(www.error)) {
				Debug.Log("<color=red>Movie Download Error!</color> " + name + " " + www.error);
				DialogManager.Instance.OpenSingle("ダウンロードに失敗しました。\n※通信環境の\nいい場所で実行してください。", () => {
					DownloadMovie(_names, _progress, _callback);
				});
				yield break;
			}
			Install(movieVersionListName, name, Math.Max(version, 0), www.bytes);
		}
		if (_progress != null) { _progress(1f); }
		if (_callback != null) { _callback(); }
	}
	#endregion

	#region 読み込み
	public void LoadAssetBundle(string _name, Action<bool, string> _callback) {
		LoadAssetBundle(new string[] { _name }, _callback);
	}

	/// <summary>
	/// Loads the bundles into memory, downloading those not installed at the server's version.
	/// _callback(true, null) when all are loaded, (false, error) at the first failure.
	/// </summary>
	public void LoadAssetBundle(string[] _names, Action<bool, string> _callback) {
		StartCoroutine(IE_LoadAssetBundle(_names, dicBundle, _callback));
	}

	/// <summary>
	/// Same as LoadAssetBundle, but held apart so that ClearScenarioAssetBundle can drop them.
	/// </summary>
	public void LoadAssetScenarioBundle(string[] _names, Action<bool, string> _callback) {
		StartCoroutine(IE_LoadAssetBundle(_names, dicScenarioBundle, _callback));
	}

	private IEnumerator IE_LoadAssetBundle(string[] _names, Dictionary<string, AssetBundle> _dic, Action<bool, string> _callback) {
		foreach (string name in _names) {
			if (_dic.ContainsKey(name)) {
				continue;
			}
			string path = InstallPath(versionListFileName, name);
			int version = ServerVersion(versionListFileName, name);
			int installed;
			bool isCached = File.Exists(path) && (version < 0 || (LoadLocalVersions(versionListFileName).TryGetValue(name, out installed) && installed == version));
			byte[] bytes;
			if (isCached) {
				bytes = File.ReadAllBytes(path);
			} else {
				if (!isNoDispConnectingManager) {
					ConnectingManager.Instance.Draw();
				}
				WWW www = new WWW(DownloadURL(versionListFileName, name));
				while (!www.isDone) {
					yield return null;
				}
				if (!isNoDispConnectingManager) {
					ConnectingManager.Instance.Destroy();
				}
				if (!string.IsNullOrEmpty(www.error)) {
					_callback(false, name + " : " + www.error);
					yield break;
				}
				bytes = www.bytes;
				Install(versionListFileName, name, Math.Max(version, 0), bytes);
			}
			// Another load may have brought the same bundle in while this one was downloading.
			if (!_dic.ContainsKey(name)) {
				AssetBundle bundle = AssetBundle.LoadFromMemory(bytes);
				if (bundle == null) {
					_callback(false, name + " : not an asset bundle");
					yield break;
				}
				_dic[name] = bundle;
			}
		}
		_callback(true, null);
	}

	/// <summary>
	/// The asset from a loaded bundle (scenario bundles too); null when either is missing.
	/// </summary>
	public T GetAsset<T>(string _bundleName, string _assetName) where T : UnityEngine.Object {
		AssetBundle bundle;
		if (dicBundle.TryGetValue(_bundleName, out bundle) || dicScenarioBundle.TryGetValue(_bundleName, out bundle)) {
			return bundle.LoadAsset<T>(_assetName);
		}
		Debug.Log("AssetBundle not loaded : " + _bundleName);
		return null;
	}

	/// <summary>
	/// GetAsset for effect parts, kept once loaded since every effect instance asks for them again.
	/// </summary>
	public T GetEffectAsset<T>(string _bundleName, string _assetName) where T : UnityEngine.Object {
		string key = _bundleName + "/" + _assetName + "/" + typeof(T).Name;
		UnityEngine.Object asset;
		if (dicEffectAsset.TryGetValue(key, out asset) && asset != null) {
			return (T)asset;
		}
		T loaded = GetAsset<T>(_bundleName, _assetName);
		if (loaded != null) {
			dicEffectAsset[key] = loaded;
		}
		return loaded;
	}
	#endregion

	#region 破棄
	public void ClearBundleDic() {
		foreach (AssetBundle bundle in dicBundle.Values) {
			bundle.Unload(false);
		}
		dicBundle.Clear();
		dicEffectAsset.Clear();
	}

	public void ClearScenarioAssetBundle() {
		foreach (AssetBundle bundle in dicScenarioBundle.Values) {
			bundle.Unload(false);
		}
		dicScenarioBundle.Clear();
	}

	/// <summary>
	/// Drops the loaded bundles and the update lists; the fetched server lists stay.
	/// </summary>
	public void DataClear() {
		ClearBundleDic();
		ClearScenarioAssetBundle();
		dicUpdateBundle.Clear();
		dicSoundUpdate.Clear();
		dicVoiceUpdate.Clear();
		dicMovieUpdate.Clear();
	}
	#endregion
}
