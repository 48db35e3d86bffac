/*
 * Shows the player's record screen, which is a fixed set of honor statistics written into labels
 * once at start. Start registers the header back button and fills lblValues from the user's
 * HonorData. It then fades the screen in from fully opaque, and the back button fades out and
 * loads the menu scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AdministrationSceneState : MonoBehaviour 
{
	public UILabel lblBtn;

	[Header("----- ScrollView関連 -----")]
	public GameObject performanceGroup;

	[Header("----- HonorList関連 -----")]
	public UILabel[] lblValues;

	private GameDataManager gdm;
	public Fade fade;

	void Start () 
	{
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create (this.BackButton);
		this.gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		this.CreateHonorList();
		this.StartCoroutine (this.IE_WaitToShowStartAnim ());
	}

	void Update () 
	{

	}

	/// <summary>
	/// Forces the fade fully opaque at once, waits 0.05 s, then fades in over 0.35 s, so the filled
	/// labels are not seen before the fade starts.
	/// </summary>
	private IEnumerator IE_WaitToShowStartAnim ()
	{
		this.fade.SetFadeAlpha (1f);
		yield return new WaitForSeconds (0.05f);
		this.fade.FadeIn (0.35f, null);
	}

	/// <summary>
	/// Each array slot maps to one statistic, 0 through 30, so lblValues must hold at least 31
	/// labels in that order. The first six get a unit suffix, for example level 5 becomes "Lv.5".
	/// </summary>
	private void CreateHonorList ()
	{
		HonorData data = this.gdm.user.honor;
		this.lblValues[0].text = "Lv." + data.level;
		this.lblValues[1].text = data.totalLoginDays + "日";
		this.lblValues[2].text = data.continuousLoginDays + "日";
		this.lblValues[3].text = data.friendCount + "人";
		this.lblValues[4].text = data.totalGold + "SG";
		this.lblValues[5].text = data.totalZeny + "SZ";
		// From here the fields are assigned to text directly with no suffix.
		this.lblValues[6].text = data.questChallengeCount;
		this.lblValues[7].text = data.questClearCount;
		this.lblValues[8].text = data.multiChallengeCount;
		this.lblValues[9].text = data.multiClearCount;
		this.lblValues[10].text = data.unitEvolutionCount;
		this.lblValues[11].text = data.unitAwakeCount;
		this.lblValues[12].text = data.unitGearCompCount;
		this.lblValues[13].text = data.unitStrengtheningCount;
		this.lblValues[14].text = data.unitDefeatCount;
		this.lblValues[15].text = data.accessoryEvolutionCount;
		this.lblValues[16].text = data.accessoryAwakeCount;
		this.lblValues[17].text = data.accessoryGearCompCount;
		this.lblValues[18].text = data.accessoryStrengtheningCount;
		this.lblValues[19].text = data.accessoryGetCount;
		this.lblValues[20].text = data.unitRare1GetCount;
		this.lblValues[21].text = data.unitRare2GetCount;
		this.lblValues[22].text = data.unitRare3GetCount;
		this.lblValues[23].text = data.unitRare4GetCount;
		this.lblValues[24].text = data.unitRare5GetCount;
		this.lblValues[25].text = data.unitRare6GetCount;
		this.lblValues[26].text = data.maxDamage;
		this.lblValues[27].text = data.alchemyCount;
		this.lblValues[28].text = data.arenaPoint;
		this.lblValues[29].text = data.arenaJoinCount;
		this.lblValues[30].text = data.arenaWinCount;
	}

	/// <summary>
	/// Fades out over 0.35 s, then loads the Menu scene.
	/// </summary>
	public void BackButton()
	{
		this.fade.FadeOut (0.35f, () => 
		{
			SceneControl.Load (SceneType.Menu);
		});
	}
}
