/*
 * Drives the effect behind a sphere through the ColorScale of learnEffect's BishamonEffect: (1,
 * 0.5, 0, 1) when learned, (1, 0, 0, 1) when selected and (1, 1, 1, 0.8) otherwise.
 * LearnSphereEffect spawns a one-shot copy of learnAnimEffOrigin and hides the looping effect for
 * 15 frames.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// スフィア背景エフェクト
/// </summary>
public class SphereEletricEffect : MonoBehaviour {

	public GameObject					learnAnimEffOrigin;
	public GameObject					learnEffect;
	private int							wait;

	void Start () {	
	}
	
	void Update () {	
	}

	/// <summary>
	/// 取得済みspriteをセット
	/// </summary>
	public void SetLearnParticle( bool _isLearn = false ) {
		gameObject.SetActive(true);
		learnEffect.SetActive(true);
		if( _isLearn ) {
			learnEffect.GetComponent<BishamonEffect>().ColorScale		= new Vector4( 1.0f, 0.5f, 0f, 1.0f );
		}
		else {
			learnEffect.GetComponent<BishamonEffect>().ColorScale		= new Vector4( 1.0f, 1.0f, 1.0f, 0.8f );
		}
	}

	public void SetSelect( bool _isSelect = true ) {
		if( _isSelect ) {
			learnEffect.GetComponent<BishamonEffect>().ColorScale		= new Vector4( 1.0f, 0.0f, 0f, 1.0f );
		}
		else {
			learnEffect.GetComponent<BishamonEffect>().ColorScale		= new Vector4( 1.0f, 1.0f, 1.0f, 0.8f );
		}
	}

	public void Set () {
	}

	public void LearnSphereEffect() {
		// The copy is parented here at the local origin with unit scale, and this class never
		// destroys it.
		GameObject learnAnimEff			= Instantiate( learnAnimEffOrigin, Vector3.zero, Quaternion.identity ) as GameObject;
		learnAnimEff.transform.SetParent( transform );
		learnAnimEff.transform.localPosition	= Vector3.zero;
		learnAnimEff.transform.localScale		= Vector3.one;
		learnAnimEff.SetActive(true);
		SetLearnParticle( true );

		learnEffect.SetActive( false );
		StartCoroutine( IE_LearnSphereAnim() );
	}

	private IEnumerator IE_LearnSphereAnim() {
		// wait is a field, so a new call resets the countdown to 15 frames; learnEffect reappears
		// once it reaches 0.
		wait = 15;
		while( wait != 0 ) {
			wait -= 1;
			yield return null;
		}
		learnEffect.SetActive( true );
	}
}
