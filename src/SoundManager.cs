using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays the BGM, sound effects and voices by cue name. A cue sheet is an asset bundle installed
/// by the sound and voice downloads at installTargetPath/Sound/sheet (voices at
/// Sound/Voice/unit id or character name), holding one AudioClip per cue. A sheet or cue not
/// installed plays silently, but what is playing is still kept here.
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager> {

	#region 定数
	private const string SeSheet = "uise";
	private const string BtlSeSheet = "battlese";
	private const string EventSeSheet = "eventse";
	private const string VoiceSheet = "Voice/";
	private const string AisacVolume = "Volume";
	private const float BgmFadeSec = 1f;
	private const string SeLevelKey = "SeLevelValue";
	private const string BgmLevelKey = "BgmLevelValue";
	private const string VoiceLevelKey = "VoiceLevelValue";
	#endregion

	/// <summary> Option volume levels, 0 (off) to 1 (full). </summary>
	public float SeLevelValue { get; private set; }
	public float BgmLevelValue { get; private set; }
	public float VoiceLevelValue { get; private set; }

	private string bgmSheet;
	private string bgmCue;
	private AudioSource bgmSource;
	private Coroutine bgmFade;
	private List<AudioSource> seSources = new List<AudioSource>();
	private List<AudioSource> eventSeSources = new List<AudioSource>();
	private List<AudioSource> battleVoiceSources = new List<AudioSource>();
	private Dictionary<string, AudioSource> storyVoices = new Dictionary<string, AudioSource>();
	// "cue/control" → AISAC control value
	private Dictionary<string, float> aisac = new Dictionary<string, float>();
	private Dictionary<string, AssetBundle> sheets = new Dictionary<string, AssetBundle>();

	private void Awake() {
		if (this != SoundManager.Instance) {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		SeLevelValue = PlayerPrefs.GetFloat(SeLevelKey, 1f);
		BgmLevelValue = PlayerPrefs.GetFloat(BgmLevelKey, 1f);
		VoiceLevelValue = PlayerPrefs.GetFloat(VoiceLevelKey, 1f);
		bgmSource = gameObject.AddComponent<AudioSource>();
	}

	#region BGM
	/// <summary>
	/// Asking again for the BGM already playing leaves it running.
	/// </summary>
	public void PlayBGM(string _sheet, string _cue) {
		if (bgmSheet == _sheet && bgmCue == _cue && bgmSource.isPlaying && bgmFade == null) {
			return;
		}
		if (bgmFade != null) {
			StopCoroutine(bgmFade);
			bgmFade = null;
		}
		bgmSheet = _sheet;
		bgmCue = _cue;
		Play(bgmSource, _sheet, _cue, BgmVolume(), true);
	}

	public void StopBGMFade() {
		bgmSheet = null;
		bgmCue = null;
		if (bgmFade == null && bgmSource.isPlaying) {
			bgmFade = StartCoroutine(IE_BgmFade());
		}
	}

	private IEnumerator IE_BgmFade() {
		float start = bgmSource.volume;
		for (float t = 0f; t < BgmFadeSec; t += Time.deltaTime) {
			bgmSource.volume = start * (1f - t / BgmFadeSec);
			yield return null;
		}
		bgmSource.Stop();
		bgmFade = null;
	}

	/// <summary>
	/// Sets an AISAC control of a cue. "Volume" lowers that BGM: 0 leaves it at its level, 1 mutes it.
	/// </summary>
	public void ChangeSystemAisac(string _cue, string _control, float _value) {
		aisac[_cue + "/" + _control] = _value;
		if (bgmCue == _cue && bgmFade == null) {
			bgmSource.volume = BgmVolume();
		}
	}

	private float BgmVolume() {
		float value;
		aisac.TryGetValue(bgmCue + "/" + AisacVolume, out value);
		return Mathf.Clamp01(BgmLevelValue) * (1f - Mathf.Clamp01(value));
	}
	#endregion

	#region SE
	public void PlaySE(string _cue) {
		Play(FreeSource(seSources), SeSheet, _cue, SeLevelValue, false);
	}

	public void PlayBtlSe(string _cue) {
		Play(FreeSource(seSources), BtlSeSheet, _cue, SeLevelValue, false);
	}

	public void StopSE() {
		foreach (AudioSource source in seSources) {
			source.Stop();
		}
	}

	public void PlayEventSe(string _cue, bool _isLoop) {
		Play(FreeSource(eventSeSources), EventSeSheet, _cue, SeLevelValue, _isLoop);
	}

	public void StopEventSe() {
		foreach (AudioSource source in eventSeSources) {
			source.Stop();
		}
	}
	#endregion

	#region Voice
	/// <summary>
	/// The unit's battle voice sheet, cue = pattern number.
	/// </summary>
	public void PlayBattleVoice(int _unitId, int _pattern) {
		Play(FreeSource(battleVoiceSources), VoiceSheet + _unitId, _pattern.ToString(), VoiceLevelValue, false);
	}

	/// <summary>
	/// One story voice per character: a new line replaces the one it is saying.
	/// </summary>
	public void PlayStoryVoice(string _charName, string _voice) {
		AudioSource source;
		if (!storyVoices.TryGetValue(_charName, out source)) {
			source = gameObject.AddComponent<AudioSource>();
			storyVoices[_charName] = source;
		}
		Play(source, VoiceSheet + _charName, _voice, VoiceLevelValue, false);
	}

	public void StopStoryVoice(string _charName) {
		AudioSource source;
		if (storyVoices.TryGetValue(_charName, out source)) {
			source.Stop();
		}
	}

	/// <summary>
	/// True once the character's story voice has ended or was stopped (or never started).
	/// </summary>
	public bool IsPlayToStopStoryVoice(string _charName) {
		AudioSource source;
		return !storyVoices.TryGetValue(_charName, out source) || !source.isPlaying;
	}
	#endregion

	#region 音量
	/// <summary>
	/// Stores the three option levels and applies them to what is playing.
	/// </summary>
	public void ChangeVolumeLevel(float _se, float _bgm, float _voice) {
		SeLevelValue = _se;
		BgmLevelValue = _bgm;
		VoiceLevelValue = _voice;
		PlayerPrefs.SetFloat(SeLevelKey, _se);
		PlayerPrefs.SetFloat(BgmLevelKey, _bgm);
		PlayerPrefs.SetFloat(VoiceLevelKey, _voice);
		PlayerPrefs.Save();

		if (bgmFade == null) {
			bgmSource.volume = BgmVolume();
		}
		foreach (AudioSource source in seSources) { source.volume = Mathf.Clamp01(_se); }
		foreach (AudioSource source in eventSeSources) { source.volume = Mathf.Clamp01(_se); }
		foreach (AudioSource source in battleVoiceSources) { source.volume = Mathf.Clamp01(_voice); }
		foreach (AudioSource source in storyVoices.Values) { source.volume = Mathf.Clamp01(_voice); }
	}
	#endregion

	#region 再生
	private AudioSource FreeSource(List<AudioSource> _pool) {
		AudioSource source = _pool.Find(s => !s.isPlaying);
		if (source == null) {
			source = gameObject.AddComponent<AudioSource>();
			_pool.Add(source);
		}
		return source;
	}

	private void Play(AudioSource _source, string _sheet, string _cue, float _volume, bool _isLoop) {
		_source.Stop();
		_source.clip = GetClip(_sheet, _cue);
		_source.volume = Mathf.Clamp01(_volume);
		_source.loop = _isLoop;
		if (_source.clip != null) {
			_source.Play();
		}
	}

	/// <summary>
	/// The cue from its installed sheet; a sheet not installed yet is looked for again next time.
	/// </summary>
	private AudioClip GetClip(string _sheet, string _cue) {
		AssetBundle sheet;
		if (!sheets.TryGetValue(_sheet, out sheet)) {
			string path = CriWare.installTargetPath + "/Sound/" + _sheet;
			if (!File.Exists(path)) {
				return null;
			}
			sheet = AssetBundle.LoadFromMemory(File.ReadAllBytes(path));
			if (sheet == null) {
				return null;
			}
			sheets[_sheet] = sheet;
		}
		return sheet.LoadAsset<AudioClip>(_cue);
	}
	#endregion
}
