/// <summary>
/// ユーザーに意味のあるアクションの種類
/// </summary>
public enum AdjustTokenType {
	/// チュートリアル・プロローグ
	TutorialPrologue,
	/// チュートリアル・バトル1
	TutorialBattle1,
	/// チュートリアル・編成
	TutorialFormation,
	/// チュートリアル・バトル2
	TutorialBattle2,
	/// チュートリアル・マイページ
	TutorialMypage,
	/// チュートリアル・アイテム
	TutorialItemMenu,
	/// チュートリアル・召喚
	TutorialAlchemy,
	/// チュートリアル・アクセ強化
	TutorialAccessoryUp,
	/// チュートリアル・アクセ進化
	TutorialAccessoryEvolution,
	/// チュートリアル・アクセギア
	TutorialAccessoryGear,
	/// チュートリアル・アクセ覚醒
	TutorialAccessoryAwake,
	/// チュートリアル・ユニット強化
	TutorialUnitUp,
	/// チュートリアル・ユニット進化
	TutorialUnitEvolution,
	/// チュートリアル・ユニットギア
	TutorialUnitGear,
	/// チュートリアル・装備
	TutorialEquip,
	/// チュートリアル・ガチャ
	TutorialGacha,
	/// チュートリアル・ユニット編成
	TutorialUnitFormation,
	/// チュートリアル・オープニング
	TutorialOpening,
	/// チュートリアル・エンド
	TutorialEnd,
	/// チュートリアル・マルチ
	TutorialMulti,
	/// チュートリアル・アリーナ
	TutorialArena,

	/// ショップガチャ・おさいふパック１購入
	ShopSgPackOne1,
	/// ショップガチャ・おさいふパック２購入
	ShopSgPackOne2,
	/// ショップガチャ・おさいふパック３購入
	ShopSgPackOne3,
	/// ショップガチャ・おさいふパック４購入
	ShopSgPackOne4,
	/// ショップガチャ・おさいふパック５購入
	ShopSgPackOne5,
	/// ショップガチャ・おさいふパック６購入
	ShopSgPackOne6,
	/// ショップガチャ・SGパック１（ユニット）購入
	ShopSgSg1,
	/// ショップガチャ・SGパック２（ユニット）購入
	ShopSgSg2,
	/// ショップガチャ・SGパック３（ユニット）購入
	ShopSgSg3,
	/// ショップガチャ・SGパック４（ユニット）購入
	ShopSgSg4,
	/// ショップガチャ・SGパック５（ユニット）購入
	ShopSgSg5,
	/// ショップガチャ・SGパック６（ユニット）購入
	ShopSgSg6,
	/// ショップガチャ・激得SGパック１（ユニット）購入
	ShopSgSgone1,
	/// ショップガチャ・激得SGパック２（ユニット）購入
	ShopSgSgone2,
	/// ショップガチャ・激得SGパック３（ユニット）購入
	ShopSgSgone3,
	/// ショップガチャ・激得SGパック４（ユニット）購入
	ShopSgSgone4,
	/// ショップガチャ・激得SGパック５（ユニット）購入
	ShopSgSgone5,

	/// ショップでLP回復：
	ShopLpRecoverry,
	/// ショップでBP回復：
	ShopBpRecoverry,
	/// ショップで討伐参加ポイント回復: 
	ShopRaidRecovery,
	/// ショップで上限開放 ユニット：
	ShopAddUnitBox,
	/// ショップで上限開放 アクセサリー：
	ShopAddAccessoryBox,

	/// 強化：ユニット
	UnitStrengthen,
	/// 進化：ユニット
	UnitEvolution,
	/// 売る：ユニット
	UnitSale,
	/// 強化：アクセサリー
	AccessoryStrengthen,
	/// 進化：アクセサリー
	AccessoryEvolution,
	/// 売る：アクセサリー
	AccessorySale,

	/// ガチャ・ジェム（ユニット）1回引く
	GachaGoldUnitSingle,
	/// ガチャ・ジェム（ユニット）10回引く
	GachaGoldUnitMultiple,
	/// ガチャ・ジェム（アクセサリー）1回引く
	GachaGoldAccessorySingle,
	/// ガチャ・ジェム（アクセサリー）10回引く
	GachaGoldAccessoryMultiple,
	/// ガチャ・ゼニー（ユニット）1回引く
	GachaZenyUnitSingle,
	/// ガチャ・ゼニー（ユニット）10回引く
	GachaZenyUnitMultiple,
	/// ガチャ・ゼニー（アクセサリー）1回引く
	GachaZenyAccessorySingle,
	/// ガチャ・ゼニー（アクセサリー）10回引く
	GachaZenyAccessoryMultiple,

	/// ギア習得
	GearLearning,
	/// 全フレンド招待
	FriendRequest,
	/// フレンド申請承認
	FriendApproval,
	/// フレンド申請拒否
	FriendRejection,
	/// フレンド検索
	FriendSearch,

	/// 8ターン以降からバトル続行
	BattleContinue,
	/// ショップガチャ・おさいふパック8購入
	ShopSgPackOne8,
	/// ショップガチャ・おさいふパック9購入
	ShopSgPackOne9,
	/// ショップガチャ・おさいふパック10購入
	ShopSgPackOne10,
	/// ショップガチャ・おさいふパック11購入
	ShopSgPackOne11,
	/// ショップガチャ・おさいふパック12購入
	ShopSgPackOne12,
	/// ショップガチャ・おさいふパック13購入
	ShopSgPackOne13,
}
