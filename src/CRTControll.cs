using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// CRTノイズ演出: plays the noise effect (its children shown for duration seconds) when the
/// scene starts and on Noise, then calls endCallback.
/// </summary>
public class CRTControll : MonoBehaviour
{
	public float duration = 0.5f;
	public GameObject noiseObj;
	public Action endCallback;

	void Start()
	{
		Noise();
	}

	/// <summary>
	/// ノイズ演出
	/// </summary>
	public void Noise()
	{
		StopAllCoroutines();
		StartCoroutine(IE_Noise());
	}

	IEnumerator IE_Noise()
	{
		if (noiseObj != null) { noiseObj.SetActive(true); }
		yield return new WaitForSeconds(duration);
		if (noiseObj != null) { noiseObj.SetActive(false); }
		if (endCallback != null) { endCallback(); }
	}
}
