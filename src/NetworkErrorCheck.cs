using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 通信結果の確認. A response's "status" is a set of StatusCode bits (0: no restriction); an
/// "error" object ({"code","message"}) marks a failed request.
/// </summary>
public static class NetworkErrorCheck
{
	[Flags]
	public enum StatusCode
	{
		Success					= 0,
		UnitEquipStint			= 1 << 0,	// 魔者装備制限
		UnitAbilityEquipStint	= 1 << 1,	// 魔者アビリティ装備制限
		UnitFormationStint		= 1 << 2,	// 編成制限
		UnitStrengthStint		= 1 << 3,	// 魔者強化制限
		UnitEvolutionStint		= 1 << 4,	// 魔者進化制限
		UnitSaleStint			= 1 << 5,	// 魔者売却制限
		UnitGearStint			= 1 << 6,	// 魔者ギア制限
		UnitFrameAddStint		= 1 << 7,	// 枠追加制限
		AcceStrengthStint		= 1 << 8,	// 魔具強化制限
		AcceEvolutionStint		= 1 << 9,	// 魔具進化制限
		AcceSaleStint			= 1 << 10,	// 魔具売却制限
		AcceGearStint			= 1 << 11,	// 魔具ギア制限
		ItemSaleStint			= 1 << 12,	// アイテム売却制限
		GachaStint				= 1 << 13,	// ガチャ制限
		PresentGetStint			= 1 << 14,	// プレゼント受け取り制限
		MissionRewardGetStint	= 1 << 15,	// ミッション報酬受け取り制限
		SgPurchaseStint			= 1 << 16,	// 魔石購入制限
		NewUserStint			= 1 << 17,	// 新規ユーザー制限
		Maintenance				= 1 << 28,	// メンテナンス中
		AssetBundleUpdate		= 1 << 29,	// アセットの更新あり
		AppVersionUpdate		= 1 << 30,	// アプリの更新あり
	}

	public enum ErrorType
	{
		None,
		Error,
		Maintenance,
		AssetBundleUpdate,
		AppVersionUpdate,
	}

	/// <summary>
	/// Classifies a JSON response: Error when it carries an error object (or is no JSON object),
	/// else the first of maintenance, asset update and app update set in its status.
	/// </summary>
	public static ErrorType CheckStatusCode(string _json)
	{
		JsonData data;
		try {
			data = JsonMapper.ToObject(_json);
		} catch (Exception) {
			return ErrorType.Error;
		}
		if (!data.IsObject) return ErrorType.Error;
		if (data.ContainsKey("error") && data["error"] != null && data["error"].IsObject) return ErrorType.Error;
		if (!data.ContainsKey("status") || data["status"] == null || !data["status"].IsInt) return ErrorType.None;

		StatusCode status = (StatusCode)(int)data["status"];
		if ((status & StatusCode.Maintenance) != 0) return ErrorType.Maintenance;
		if ((status & StatusCode.AssetBundleUpdate) != 0) return ErrorType.AssetBundleUpdate;
		if ((status & StatusCode.AppVersionUpdate) != 0) return ErrorType.AppVersionUpdate;
		return ErrorType.None;
	}

	/// <summary>
	/// HTTP status from the response headers' "STATUS" line ("HTTP/1.1 200 OK" gives 200); 0 when
	/// there is none.
	/// </summary>
	public static int CheckHeaderStatus(Dictionary<string, string> _headers)
	{
		if (_headers == null) return 0;
		foreach (KeyValuePair<string, string> header in _headers) {
			if (!string.Equals(header.Key, "STATUS", StringComparison.OrdinalIgnoreCase)) continue;
			string[] parts = header.Value.Split(' ');
			int code;
			return (parts.Length > 1 && int.TryParse(parts[1], out code)) ? code : 0;
		}
		return 0;
	}

	/// <summary>
	/// Message for a failed friend request (the status or error code of friend/apply, friend/accept).
	/// </summary>
	public static string CheckFriendErrorCode(int _code)
	{
		switch (_code) {
		case 171: return "フレンド数が上限に達しています。";
		case 172: return "相手のフレンド数が上限に達しています。";
		case 173: return "すでにフレンドです。";
		case 174: return "すでにフレンド申請しています。";
		case 175: return "フレンド申請数が上限に達しています。";
		case 176: return "ユーザーが見つかりません。";
		case 177: return "自分自身には申請できません。";
		case 178: return "申請情報がありません。";
		default: return "フレンドの処理に失敗しました。\nエラーコード : " + _code;
		}
	}
}
