/// <summary>
/// インフォタイプ
/// </summary>
public enum InfoType {
	/// <summary>
	/// 著作権表記
	/// </summary>
	Copyright,
	/// <summary>
	/// プライバシーポリシー
	/// </summary>
	PrivacyPolicy,
	/// <summary>
	/// 資金決済に関する法律第２１条に基づく表記
	/// </summary>
	FundSettlementMethod,
	/// <summary>
	/// 特定商取引法に基づく表記
	/// </summary>
	SpecifiedCommercialTransactionLaw,	
	/// <summary>
	/// 利用規約
	/// </summary>
	TermsOfService,
	/// <summary>
	/// ガチャ提供割合
	/// </summary>
	GachaRate,
	/// <summary>
	/// ヘルプ
	/// </summary>
	Help,
	/// <summary>
	/// クレジット
	/// </summary>
	Credit,
	/// <summary>
	/// ライセンス
	/// </summary>
	License,
	/// <summary>
	/// お知らせ
	/// </summary>
	Information,
	/// <summary>
	/// イベント
	/// </summary>
	Event,
	/// <summary>
	/// ニュース
	/// </summary>
	News,
	/// <summary>
	/// お詫び
	/// </summary>
	Apologize,
	/// <summary>
	/// 重要
	/// </summary>
	Important,
	/// <summary>
	/// アップデート
	/// </summary>
	Update,
}
