/// <summary>
/// チュートリアル進行度 (saved as an int in PlayerPrefs, default 1; compared with &lt; and &gt;).
/// The steps run in the order of the flow and of the tutorial AdjustTokenType; values 0 to 18 are
/// the tutorial and 19 ends it (TitleSceneState).
/// </summary>
public enum TutorialProgress {
	Prologue = 1,
	Battle1,
	Formation,
	Battle2,
	MyPage,
	ItemMenu,
	Alchemy,
	AcceUp,
	AcceEvo,
	AcceGear,
	AcceAwake,
	UnitUp,
	UnitEvo,
	UnitGear,
	Equip,
	Gacha,
	UnitFormation,
	Opening,
	BasicTutorialEnd = 19,
	Multi,
	Arena,

	// Other names of the steps above.
	/// <summary>アクセ強化</summary>
	AcceStrengthen = AcceUp,
	/// <summary>ガチャ</summary>
	Gacha2 = Gacha,
	/// <summary>ガチャの通信を終えた後</summary>
	GachaConectEnd = UnitFormation,
	/// <summary>チュートリアルの最後の段階 (day change and room invites wait until after it)</summary>
	PrologueFinish = Opening,
	END_BATTLE_FREPORT = Opening,
}
