/*
 * Drives the gacha and the shop through the player's taps and checks each count twice: in the
 * client's GameDataManager and in the server's player/info answer. Each test starts with a newly
 * registered player from PlayerTest's game and server. The asserted numbers imply a start of 150
 * free stones, four units and 10000 zeny. The helpers chain in order: OpenGacha leaves GachaView
 * shown, Draw needs it and ends on the result scene, and BackToGacha needs a single result's unit
 * window.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The gacha (a stone gacha of one and ten draws, a daily zeny gacha) and the shop (stone packages, box extensions).</summary>
public class GachaTests : PlayerTest
{
	/// <summary>
	/// Read after each step to get the client's view of the player, which ServerUser's answer is
	/// then compared with.
	/// </summary>
	static GameDataManager Gdm { get { return GameDataManager.Instance; } }

	/// <summary>The player as the server holds it.</summary>
	JObject ServerUser() { return (JObject)Post(server, "player/info/")["user"]; }

	/// <summary>Home, the gacha footer button, a tab and its first banner.</summary>
	static void OpenGacha(bool zeny = false)
	{
		ReachHome();
		Tap("HeaderFooter.OnGachaButton");
		// Waits for banner0 as well as the list, since the taps that follow need that banner to
		// exist.
		Assert.True(Engine.RunUntil(() => Shown<GachaListView>() && GameObject.Find("banner0") != null));
		// The tab changes the list, so banner0 then names the zeny tab's first banner.
		if (zeny) Tap("GachaListView.OnTabZeny");
		Tap("banner0");
		Assert.True(Engine.RunUntil(Shown<GachaView>));
	}

	/// <summary>
	/// The confirmed draw, its reveal lit in the drawn unit's element (the draws here are below the top rarity),
	/// then skipped, up to the result scene.
	/// </summary>
	static void Draw(string button)
	{
		Tap("GachaView." + button);
		Tap("GachaConfirmation.OnOkButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.GachaResultEffect && Shown<GachaResultEffectSceneState>()));
		// The reveal's light object is named from the element of the first drawn unit, read from
		// master data.
		string light = "egac008" + SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(Gdm.gachaUnits[0].unit_id).elements;
		Assert.True(Engine.RunUntil(() => GameObject.Find(light) != null));
		Tap("GachaResultEffectSceneState.OnSkipButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.GachaResult && Shown<GachaResultSceneState>()));
	}

	/// <summary>From a single result's unit window back to the gacha the draw came from.</summary>
	static void BackToGacha()
	{
		Tap("UnitInfoWindow.BackButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Gacha && Shown<GachaView>()));
	}

	[Fact]
	public void ASingleDrawAddsAUnitAndSpendsStones()
	{
		// Worked through: the single draw costs 10, so 150 stones become 140 and four units become
		// five, with the new one at index 4.
		OpenGacha();
		Assert.Equal("10", Label("lblSingleValue"));
		Draw("SingleButton");
		Assert.Equal(140, Gdm.user.GetGoldValue());
		Assert.Equal(5, Gdm.userUnit.units.Count);
		UnitData drawn = Gdm.userUnit.units[4];
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<UILabel>(), l => l.name == "lblName" && l.text == drawn.name);
		JObject user = ServerUser();
		Assert.Equal(140, (int)user["free_stone_count"]);
		Assert.Equal(5, (int)user["current_unit_count"]);
		// The header label must show the spent balance once the view is back.
		BackToGacha();
		Assert.Equal("140", Label("lblGold"));
	}

	[Fact]
	public void TheTicketGachaDrawsWithItsTicketAndWithoutOneOpensNothingAndLeavesTheListUsable()
	{
		// Opens banner1 itself, because OpenGacha always taps banner0.
		ReachHome();
		Tap("HeaderFooter.OnGachaButton");
		Assert.True(Engine.RunUntil(() => Shown<GachaListView>() && GameObject.Find("banner1") != null));
		Tap("banner1");
		Assert.True(Engine.RunUntil(Shown<GachaView>));
		Draw("SingleButton");
		// With no ticket left the way back opens the list, not the ticket gacha.
		Tap("UnitInfoWindow.BackButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Gacha && GameObject.Find("banner1") != null));
		Assert.False(Shown<GachaView>());
		// Once the ticket is used, banner1 opens nothing even after 30 frames, yet banner0 still
		// opens its view.
		Tap("banner1");
		Engine.Run(30);
		Assert.False(Shown<GachaView>());
		Tap("banner0");
		Assert.True(Engine.RunUntil(Shown<GachaView>));
	}

	[Fact]
	public void TheTenDrawCostsItsOwnValueAndADrawIsRefusedWhenStonesRunShort()
	{
		OpenGacha();
		// The ten-draw costs 100: 150 stones become 50 and four units become 14, matched by the
		// server's count.
		Assert.Equal("100", Label("lblContinuousValue"));
		Tap("GachaView.ContinuingButton");
		Assert.Equal("10連", Label("lblCount"));
		Assert.Equal("100", Label("lblValue"));
		Tap("GachaConfirmation.OnOkButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.GachaResultEffect && Shown<GachaResultEffectSceneState>()));
		Tap("GachaResultEffectSceneState.OnSkipButton");
		Assert.True(Engine.RunUntil(() => Shown<GachaResultSceneState>() && UnityEngine.Object.FindObjectsOfType<GachaResultUnit>().Length >= 10));
		Assert.Equal(50, Gdm.user.data.free_stone_count);
		Assert.Equal(14, Gdm.userUnit.units.Count);
		Assert.Equal(14, (int)ServerUser()["current_unit_count"]);

		// Lets the result scene run its frames before the back tap.
		Engine.Run(400);
		Tap("GachaResultSceneState.OnBackButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Gacha && Shown<GachaView>()));
		// A second ten-draw needs 100 but only 50 are left, so the purchase window opens and the
		// scene stays Gacha.
		Tap("GachaView.ContinuingButton");
		Tap("GachaConfirmation.OnOkButton");
		Assert.True(Shown<ShopPurchaseWindow>());
		Assert.Equal(SceneType.Gacha, SceneControl.NowScene);
		// The stone list of that window goes to the store, which declines.
		Tap("PurchaseListItem.OnButton");
		Assert.True(Engine.RunUntil(() => Label("lblMessage") == "購入に失敗しました。"));
		// The declined store purchase leaves the server's stones at 50.
		Assert.Equal(50, (int)ServerUser()["free_stone_count"]);
		Assert.Equal(14, Gdm.userUnit.units.Count);
	}

	[Fact]
	public void TheZenyGachaIsFreeOnceADayThenPaidOnceThenOver()
	{
		OpenGacha(zeny: true);
		Assert.Equal("0", Label("lblSingleValue"));
		// The free draw leaves gold at 10000 and raises the next single's price to 1000.
		Draw("SingleButton");
		Assert.Equal(10000, Gdm.user.data.gold);
		BackToGacha();
		Assert.Equal("1000", Label("lblSingleValue"));
		// The free draw comes back at the next midnight, Japan time.
		DateTime now = GameTimeManager.Instance.GetTime();
		TimeSpan left = TimeSpan.Parse(Label("lblFreeTime"));
		// The expected wait is the game clock's next midnight minus now; the -1 to 5 second range
		// allows for frames run since the label was set.
		Assert.InRange((now.Date.AddDays(1) - now - left).TotalSeconds, -1, 5);

		Draw("SingleButton");
		// The paid draw takes 1000 of 10000; after it the gacha is over, and the server holds 4 +
		// 2 = 6 units.
		Assert.Equal(9000, Gdm.user.data.gold);
		Assert.Equal(9000L, (long)ServerUser()["gold"]);
		BackToGacha();
		Assert.Equal("終了", Label("lblSingleValue"));
		Tap("GachaView.SingleButton");
		Assert.Equal("本日の召喚は終了しました。", Label("lblMessage"));
		Assert.Equal(6, (int)ServerUser()["current_unit_count"]);
	}

	[Fact]
	public void TheUnitBoxGrowsByFiveForAHundredStonesUntilStonesRunShort()
	{
		ReachHome();
		Tap("HeaderFooter.OnShopButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Shop && GameObject.Find("btnExtendUnit") != null));
		Tap("btnExtendUnit");
		// The extension adds 5 slots, from 50 to 55, for 100 stones.
		Assert.Equal("5", Label("lblAddCnt"));
		Assert.Equal("55", Label("lblNextFrameCntValue"));
		Assert.Equal("100", Label("lblNextPointValue"));
		Tap("ShopAddFrameWindow.OnOkButton");
		Tap("Dialog.OnOkButton");
		Assert.True(Engine.RunUntil(() => Label("lblMessage") == "魔者所持枠を追加しました。"));
		Assert.Equal(55, Gdm.user.data.max_unit_count);
		// 150 stones less 100 leaves 50, on the label and on the server.
		Assert.Equal("50", Label("lblGold"));
		JObject user = ServerUser();
		Assert.Equal(55, (int)user["max_unit_count"]);
		Assert.Equal(50, (int)user["free_stone_count"]);

		Tap("Dialog.OnOkButton");
		// The accessory extension is refused with 50 stones left, and the server's limit stays 50.
		Tap("btnExtendAcce");
		Tap("ShopAddFrameWindow.OnOkButton");
		Assert.Equal("スカイゴールドが足りません。", Label("lblMessage"));
		Assert.Equal(50, (int)ServerUser()["max_accessory_count"]);
	}

	[Fact]
	public void AStonePurchaseIsRefusedUnpaidAndAPaidOneIsNotGrantedWithoutAnAcceptedReceipt()
	{
		ReachHome();
		Tap("HeaderFooter.OnShopButton");
		Assert.True(Engine.RunUntil(() => Label("lblName") == "スカイゴールド60個"));
		Tap("PurchaseListItem.OnButton");
		Assert.True(Engine.RunUntil(() => Label("lblMessage") == "購入に失敗しました。"));
		// The store declines by default, so stones stay at 150 and no receipt is saved.
		Assert.Equal(150, Gdm.user.GetGoldValue());
		Assert.Empty(Purchaser.Instance.GetSaveProductData());

		Tap("Dialog.OnOkButton");
		// The store now approves the purchase, yet the server still grants no stones: the free
		// stones stay at 150, the paid ones at 0.
		UnityEngine.Purchasing.UnityPurchasing.ApproveNextPurchaseForTest("stone_pack_60");
		Tap("PurchaseListItem.OnButton");
		Assert.True(Engine.RunUntil(() => Label("lblMessage") == "購入に失敗しました。"));
		Assert.Equal(150, Gdm.user.GetGoldValue());
		Assert.Equal("150", Label("lblGold"));
		JObject user = ServerUser();
		Assert.Equal(150, (int)user["free_stone_count"]);
		Assert.Equal(0, (int)user["stone_count"]);
		// The paid receipt is kept to be sent again.
		Assert.Single(Purchaser.Instance.GetSaveProductData());
	}
}
