/*
 * Wraps one instantiated BishamonEffect. Create loads the named effect from the asset bundle,
 * places it under this object, swaps in its textures and models and leaves it stopped and hidden.
 * Play shows and starts it. While playing, Update fires an optional timed callback, and fires the
 * end callback once the effect reports it has finished.
 */
using UnityEngine;

// エフェクトパーツ
public class BtlScapegoatParts : MonoBehaviour {
	// プロパティ
	public GameObject effectObject;
	public BishamonEffect bishamon;
	public BtlScapegoat bs;
	public bool isPlay;
	public System.Action startCallback;
	public System.Action endCallback;
	public System.Action timeCallback;

	/// <summary>
	/// cbTime and time count in sixtieths of a second: time gains 60 per second, so a cbTime of 30
	/// fires after about half a second.
	/// </summary>
	public float cbTime;
	public float time;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		// bishamon is assigned in Play, so returning while not playing keeps it from being read
		// before then.
		if (!isPlay) { return; }
		if (timeCallback != null) {
			time += 60 * Time.deltaTime;
			if (time >= cbTime) {
				this.timeCallback();
				// Cleared after firing so it runs once. time is never reset, so a later
				// SetTimeCallback counts from the total so far.
				timeCallback = null;
			}
		}
		if (bishamon.HasFinished())
		{
			if (endCallback != null) {
				endCallback();
			}
			// Clearing isPlay makes the end callback run once per Play.
			isPlay = false;
		}
	}

	// 生成
	public BtlScapegoatParts Create(string _name, Vector3 _pos, bool _isLoop, System.Action _endCallback = null) {
		// A looping part keeps whatever endCallback it already had.
		if (!_isLoop) { this.endCallback = _endCallback; }
		BishamonEffect bf = null;
		
		// Asset側から表示するエフェクト名を取得する
		var param = BattleEffectManager.Instance.dicEffects[_name];
        string effectName = param.effect_name;
        string effFilePath = param.file_path + effectName;
		var obj = AssetBundleManager.Instance.GetEffectAsset<GameObject>(effFilePath, effectName);
		effectObject = Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
		effectObject.transform.SetParent(this.transform);
		effectObject.transform.position = _pos;
		bf = effectObject.GetComponent<BishamonEffect>();
		bf.IsLoop = _isLoop;
		// 外部データ取得 Localドメイン変更
		SetTextureAndModel(bf);
		// Stopped and deactivated so nothing shows until Play.
		bf.StopEffect();
		effectObject.SetActive(false);
		return this;
	}

	// スタートコールバック設定
	public void SetStartCallback(System.Action _callback)
	{
		this.startCallback = _callback;
	}

	// タイムコールバック設定
	public void SetTimeCallback(float _time, System.Action _callback)
	{
		this.cbTime = _time;
		this.timeCallback = _callback;
	}

	// 再生
	public void Play()
	{
		if( startCallback != null ) { 
			this.startCallback();
		}
		effectObject.SetActive(true);
		bishamon = effectObject.GetComponent<BishamonEffect>();
		bishamon.StartEffect();

		isPlay = true;
	}

	// 外部データ取得 Localドメイン変更
	void SetTextureAndModel(BishamonEffect _bf)
	{
		// テクスチャ
		for( int i = 0; i < _bf.textures.Count; i++ ) {
			// Localドメイン変更
			var texname = _bf.texture_names [i].ToLower ();
            // Each texture is replaced by the asset named by its lower-cased texture name, so
            // texture_names needs one entry per texture.
            var texFilePath = AssetBundlePath.GetBtlEffTexPath(texname);
            _bf.textures[i] = AssetBundleManager.Instance.GetEffectAsset<Texture2D>(texFilePath, texname);
		}

		// モデル(.bytes)
		for( int i = 0; i < _bf.models.Count; i++ ) {
			// Localドメイン変更
			var o = _bf.models [i].name + ".bytes";
            var filepath = AssetBundlePath.BtlEffectM3R;
            // Each model is replaced by a TextAsset named after the current model plus ".bytes",
            // so the existing entry must be present for its name to be read.
            _bf.models[i] = AssetBundleManager.Instance.GetEffectAsset<TextAsset>(filepath, o);
		}
	}
}
