/*
 * Holds one non-looping Bishamon effect under this object. Create loads the effect through the
 * master effect list and the asset bundle, then leaves it stopped and hidden; Play later restarts
 * it from the beginning.
 */
using UnityEngine;

/// <summary>
/// ユニットに付く単発エフェクト (防御エフェクトなど)。Create で作り、Play で再生する
/// </summary>
public class BtlEffect : MonoBehaviour
{
	public BishamonEffect bishamon;

	private GameObject effect;

	/// <summary>
	/// エフェクトを生成して停止状態で持つ
	/// </summary>
	public void Create(string _name, bool _isRot)
	{
		// Any earlier effect is destroyed first. If the name is not in the master list or the
		// asset is missing, effect stays null and Play does nothing.
		if (effect != null) Destroy(effect);
		effect = null;
		MasterEffect.Param param;
		if (!BattleEffectManager.Instance.dicEffects.TryGetValue(_name, out param)) return;
		GameObject origin = AssetBundleManager.Instance.GetEffectAsset<GameObject>(param.file_path + _name, _name);
		if (origin == null) return;
		effect = Instantiate(origin, Vector3.zero, Quaternion.identity) as GameObject;
		effect.transform.SetParent(transform, false);
		bishamon = effect.GetComponent<BishamonEffect>();
		bishamon.IsLoop = false;
		// When _isRot is set, the effect is turned 180 degrees around Y.
		if (_isRot) bishamon.EffectRotation = new Vector3(0, 180, 0);
		EffectManager.SetTextureAndModel(bishamon);
		bishamon.StopEffect();
		effect.SetActive(false);
	}

	/// <summary>
	/// 位置と大きさ
	/// </summary>
	public void SetPositionScale(Vector3 _pos, float _scale)
	{
		transform.position = _pos;
		if (bishamon != null) bishamon.EffecttScale = new Vector3(_scale, _scale, _scale);
	}

	/// <summary>
	/// 再生 (作られていなければ何もしない)
	/// </summary>
	public void Play()
	{
		if (effect == null) return;
		effect.SetActive(true);
		bishamon.ResetEffect();
		bishamon.StartEffect();
	}
}
