using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニット (the unit menu): the members of the main party (btnUnit1..5 select one and show it
/// in the unit window) and the buttons to the unit screens. It starts the unit tutorials.
/// </summary>
public class UnitSceneState : MonoBehaviour
{
	public Fade fade;
	public UnitSettingInfoWindow unitInfo;
	/// <summary>
	/// メンバーの名前 (one label per party slot)
	/// </summary>
	public UILabel[] lblMembers;

	GameDataManager gdm;
	bool isBtn;

	void Awake()
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		// As the formation window does: a party edited in the formation list is sent when this screen is left.
		gdm.SetUpdateData();
		HeaderFooterManager hfm = SingletonMonoBehaviour<HeaderFooterManager>.Instance;
		hfm.Create(BackButton);
		hfm.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.UnitList);
		hfm.SetFooterLight(FooterType.Unit);
		hfm.ChangeHeader(false, false);
		hfm.DisplayBackButton(false);
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("system", "mypage");
	}

	void Start()
	{
		List<FormationData> formation = gdm.unitFormation.GetFormation();
		for (int i = 0; i < lblMembers.Length; i++) {
			UnitData unit = (i < formation.Count) ? gdm.userUnit.GetUnitData(formation[i].unique_unit_id) : null;
			lblMembers[i].text = (unit != null) ? unit.name : string.Empty;
		}
		unitInfo.gameObject.SetActive(false);
		fade.SetFadeAlpha(1f);
		fade.FadeIn(0.35f);

		switch (gdm.tutorialProgress) {
		case TutorialProgress.UnitUp:
		case TutorialProgress.UnitEvo:
		case TutorialProgress.UnitGear:
		case TutorialProgress.Equip:
		case TutorialProgress.Gacha:
		case TutorialProgress.UnitFormation:
			SingletonMonoBehaviour<TutorialManager>.Instance.Initialize(gdm.tutorialProgress);
			break;
		}
	}

	#region メンバー
	public void OnUnit1() { SelectUnit(0); }
	public void OnUnit2() { SelectUnit(1); }
	public void OnUnit3() { SelectUnit(2); }
	public void OnUnit4() { SelectUnit(3); }
	public void OnUnit5() { SelectUnit(4); }

	/// <summary>
	/// メンバーを選択 (the unit window shows it, its change button edits this slot); an empty slot
	/// goes to the formation list, as in the formation window.
	/// </summary>
	void SelectUnit(int _index)
	{
		List<FormationData> formation = gdm.unitFormation.GetFormation();
		if (_index >= formation.Count) { return; }
		gdm.unitFormation.changeId = (byte)(_index + 1);
		UnitData unit = gdm.userUnit.GetUnitData(formation[_index].unique_unit_id);
		if (unit == null) { MoveScene(SceneType.UnitFormationList); return; }
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		gdm.SelectUnit = unit;
		gdm.IsDirectUnit = true;
		unitInfo.gameObject.SetActive(true);
		unitInfo.Set(null);
	}

	/// <summary>
	/// 選択を外す
	/// </summary>
	public void UnselectUnit()
	{
		unitInfo.gameObject.SetActive(false);
	}
	#endregion

	#region ボタン
	public void OnUnitListButton() { MoveScene(SceneType.UnitList); }
	public void OnUnitUpGradeButton() { MoveScene(SceneType.UnitStrengtheningSelect); }
	public void OnUnitEvoButton() { MoveScene(SceneType.UnitEvolutionSelect); }
	public void OnUnitSellButton() { MoveScene(SceneType.UnitSell); }
	/// <summary>編成: the selected member's slot, else the leader's</summary>
	public void OnUnitFormationButton()
	{
		if (gdm.unitFormation.changeId == 0) { gdm.unitFormation.changeId = 1; }
		MoveScene(SceneType.UnitFormationList);
	}
	#endregion

	public void BackButton()
	{
		MoveScene(SceneType.MyPage);
	}

	void MoveScene(SceneType _type)
	{
		if (isBtn) { return; }
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		fade.FadeOut(0.35f, () => SceneControl.Load(_type));
	}
}
