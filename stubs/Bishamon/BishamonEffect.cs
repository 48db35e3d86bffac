// Stand-in for the BISHAMON effect renderer's component (no drawing here): an effect plays from when it
// is made, counting its own frames at frameRate on game time, and has finished after its length unless
// it loops. It keeps the scale, rotation, translation, colour, textures and models it is given.
using System.Collections.Generic;
using UnityEngine;

public class BishamonEffect : MonoBehaviour
{
	/// <summary>The length of an effect in its own frames (1 s at the usual 60; its data is not read here).</summary>
	const float Length = 60f;

	public bool IsLoop;
	public float frameRate = 60f;
	public Vector3 EffecttScale = Vector3.one, EffectRotation, EffectTranslation;
	public Vector4 ColorScale = new Vector4(1f, 1f, 1f, 1f);
	public List<string> texture_names = new List<string>();
	public List<Texture> textures = new List<Texture>();
	public List<TextAsset> models = new List<TextAsset>();

	float frame;
	bool playing = true;

	void Update()
	{
		if (!playing) return;
		frame += frameRate * Time.deltaTime;
		if (IsLoop && frame >= Length) frame -= Length;
	}

	public void StartEffect() { playing = true; frame = 0f; }
	public void StopEffect() { playing = false; }
	public void ResetEffect() { playing = true; frame = 0f; }
	/// <summary>True once a stopped or non-looping effect has nothing more to show.</summary>
	public bool HasFinished() { return !playing || !IsLoop && frame >= Length; }
}
