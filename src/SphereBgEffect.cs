/*
 * Tints both particle systems: yellow when learned and white when not through SetLearnParticle,
 * and red or white through SetSelect.
 */
using UnityEngine;

/// <summary>
/// スフィア背景エフェクト
/// </summary>
public class SphereBgEffect : MonoBehaviour {

	public ParticleSystem				particleMain;
	public ParticleSystem				particleSub;

	void Start () {	
	}
	
	void Update () {	
	}

	/// <summary>
	/// 取得済みspriteをセット
	/// </summary>
	public void SetLearnParticle( bool _isLearn = false ) {
		particleMain.gameObject.SetActive(true);
		particleSub.gameObject.SetActive(true);

		particleMain.startColor = _isLearn ? Color.yellow : Color.white;
		particleSub.startColor = _isLearn ? Color.yellow : Color.white;
	}

	public void SetSelect( bool _isSelect = true ) {
		particleMain.startColor = _isSelect ? Color.red : Color.white;
		particleSub.startColor = _isSelect ? Color.red : Color.white;
	}
}
