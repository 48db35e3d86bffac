/*
 * Shows one row of the voice list: Set displays the entry's name, clears the mask and stores the
 * unit id and entry, which CallBattleVoice passes to the sound manager to play that unit's voice
 * cue.
 */
using UnityEngine;

public class LibraryUnitVoiceItem : MonoBehaviour
{
	public UILabel lblName;
	public GameObject imgMask;

	private int unit_id;
	private MasterVoiceGuide.Param param;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void Set(int unit_id, MasterVoiceGuide.Param param)
	{
		gameObject.SetActive(true);

		lblName.text = param.voice_name;
		imgMask.SetActive(false);

		this.unit_id = unit_id;
		this.param = param;
	}
	
	public void CallBattleVoice()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unit_id, param.cue_name);
	}
}
