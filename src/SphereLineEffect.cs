/*
 * Switches a line between its base effect and its learned effect. It tints the base effect red
 * while selected, and grows the learned effect from zero height when learning happens.
 */
using UnityEngine;
using System.Collections;

public class SphereLineEffect : MonoBehaviour 
{
	//
	// Inspector設定項目
	//
	public GameObject baseLineEff;
	public BishamonEffect learnLineEff;

	//習得時にエフェクトの長さが出てくるアニメーションが入ります
	private float learnLineScaleY;
	//習得時に使われるコルーチンアニメーション
	private int effectAnimFrame = 10;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Exactly one of the two effects is active.
	/// </summary>
	public void Set(bool isLearning = false)
	{		
		gameObject.SetActive(true);
		baseLineEff.SetActive(!isLearning);
		learnLineEff.gameObject.SetActive(isLearning);
	}

	public void SetSelect(bool _isSelect = true)
	{
		//選択された場合、BishamonEffectの色を変更して赤色にする。
		BishamonEffect _be = baseLineEff.GetComponent<BishamonEffect>();
		if(_isSelect) {
			_be.ColorScale = new Vector4(1f, 0f, 0f, 1f);
		} else {
			//選択されてない場合は戻す
			_be.ColorScale = new Vector4(1f, 1f, 1f, 1f);
		}
	}

	public void LearnEffect()
	{
		// The configured height is saved and then reset to zero so the coroutine can grow it back.
		learnLineScaleY = learnLineEff.EffecttScale.y;
		learnLineEff.EffecttScale.y = 0f;

		baseLineEff.SetActive(false);
		learnLineEff.gameObject.SetActive(true);
		//エフェクトのアニメーション
		StartCoroutine(IE_LearnEffAnim());
	}

	private IEnumerator IE_LearnEffAnim()
	{
		effectAnimFrame = 10;
		// The height grows in ten equal steps, one per frame. A saved height of 2 gives 0.2 per
		// frame.
		float _dis = learnLineScaleY / effectAnimFrame;
		while(effectAnimFrame != 0) {
			learnLineEff.EffecttScale.y += _dis;
			effectAnimFrame --;
			yield return null;
		}
		// The final value is written exactly, so repeated float additions cannot leave it slightly
		// off.
		learnLineEff.EffecttScale.y = learnLineScaleY;
	}
	
}
