/*
 * Runs the arena and co-op screens end to end against a game server of the test's own. Each test
 * seeds a player through StartFrom, which stops the last server, wipes the data folder, starts a
 * new server from the edited seed and points the game at it before Program.Start. The test then
 * taps handlers and runs frames until the expected scene, label or Photon room appears. Checks
 * read both the screen, through active objects and labels, and the server's record, through
 * ServerUser. Waits given as seconds times 30 match the clock test, where 60 frames are 2 seconds.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The arena (its top, BP and matching through Photon) and the co-op rooms.</summary>
public class ArenaTests : PlayerTest
{
	GameServer.Server own;

	static GameDataManager Gdm { get { return GameDataManager.Instance; } }

	/// <summary>
	/// Base disposal runs first, then this test's own server is stopped; own stays null in tests
	/// that never call StartFrom, hence the null check.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		own?.Stop();
	}

	/// <summary>The game started afresh on a server whose player is the seed player changed by edit (state, user).</summary>
	GameServer.Server StartFrom(Action<JObject, JObject> edit)
	{
		// Reseeding mid-test must stop the engine and any earlier server before the data folder is
		// wiped, so nothing saved by the previous run leaks into the next; this is what lets one
		// test call StartArenaPlayer twice with different seeds.
		Engine.Reset();
		own?.Stop();
		Directory.Delete(dataPath, true);
		Directory.CreateDirectory(dataPath);
		// The edit callback gets the whole seed state and its info.user object, so a test can
		// change both top-level keys such as bp_at and user fields such as arena_point.
		own = GameServer.Server.Start(0, DataWith(state => edit(state, (JObject)state["info"]["user"])));
		// The variable is set before Program.Start so that the game started next talks to this
		// server.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", own.Url);
		Program.Start();
		// A few frames let the started game settle before the test taps anything.
		Engine.Run(10);
		return own;
	}

	/// <summary>A player who has seen the co-op and arena guides (tutorial_status 3), with the given arena points and BP.</summary>
	void StartArenaPlayer(int point = 0, int bp = 5, int stones = 150, long bpAt = 0)
	{
		// Tutorial status 3 is the state the locked-arena test ends in on the server, so these
		// players skip the guides; bpAt 0 leaves the BP clock at its earliest value.
		StartFrom((s, u) => { u["tutorial_status"] = 3; u["arena_point"] = point; u["current_bp"] = bp; u["free_stone_count"] = stones; s["bp_at"] = bpAt; });
	}

	/// <summary>
	/// Reads the server's record, not the client's, so an assertion here proves a change was sent
	/// and kept.
	/// </summary>
	JObject ServerUser() { return (JObject)Post(own, "player/info/")["user"]; }

	/// <summary>
	/// Only objects active in the hierarchy count, so hidden BP icons or rank labels are left out.
	/// </summary>
	static int Shown(string prefix) { return UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith(prefix) && t.gameObject.activeInHierarchy); }

	/// <summary>
	/// Single throws unless exactly one active object matches, which makes the call an assertion
	/// that exactly one rank label is shown.
	/// </summary>
	static string ShownName(string prefix) { return UnityEngine.Object.FindObjectsOfType<Transform>().Single(t => t.name.StartsWith(prefix) && t.gameObject.activeInHierarchy).name; }

	static void OpenArena()
	{
		ReachHome();
		Tap("MyPageSceneState.OnArenaButton");
		// The wait also needs the class-points label and the ranking data, because the scene
		// switches before the top has loaded them.
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.ArenaTop && Label("lblArenaPoint") != null && Gdm.arena.myRanking != null));
	}

	[Fact]
	public void TheArenaTopShowsTheClassPointsAndBpAndTheRecord()
	{
		StartArenaPlayer(point: 60, bp: 4);
		OpenArena();
		Assert.Equal("60", Label("lblArenaPoint"));
		// 60 points puts the player in class 2, so its rank label is the only one active.
		Assert.Equal("lblRank2", ShownName("lblRank"));
		Assert.Equal(4, Shown("bpIcons"));
		ArenaRankingUserData me = Gdm.arena.myRanking.rankings.Single();
		// The ranking holds only the seed player, ranked first.
		Assert.Equal(("1", "Alice", "60", "2"), (me.rank, me.nickName, me.arenaPoint, me.arenaClass));
		Tap("ArenaSceneState.OnRecordButton");
		Assert.Equal("2", Label("lblClass"));
		Assert.Equal("60", Label("lblPoint"));
		Assert.Equal("4", Label("lblBp"));
		Tap("ArenaRecordDialog.OnCloseButton");
		Tap("ArenaSceneState.OnBackButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MyPage && Label("lblUserName") == "Alice"));
	}

	[Fact]
	public void TheRankingShowsEachListOfPvpTopAndGoesBackToTheArena()
	{
		StartArenaPlayer(point: 60);
		OpenArena();
		Tap("ArenaSceneState.OnRankingButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.ArenaRanking && Label("lblName") == "Alice"));
		// The three labels are rank, level and points.
		Assert.Equal(("1", "1", "60"), (Label("lblRank"), Label("lblLv"), Label("lblPoint")));
		Tap("ArenaRankingSceneState.OnFriendRankingButton");
		Assert.Equal("Alice", Label("lblName"));
		Tap("ArenaRankingSceneState.OnTopRankingButton");
		Assert.Equal("Alice", Label("lblName"));
		Tap("HeaderFooter.OnBackButton");
		// Leaving the ranking returns to the arena top with the points still shown, and the arena
		// flag stays set.
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.ArenaTop && Label("lblArenaPoint") == "60"));
		Assert.True(Gdm.isArenaScene);
	}

	[Fact]
	public void TheClassRewardsListEachClassWithItsRewardAndMarkTheReceivedOne()
	{
		// A received-reward value of "1" in info marks the first class's reward as taken.
		StartFrom((s, u) => { u["tutorial_status"] = 3; s["info"]["arena_received_class_reward"] = "1"; });
		OpenArena();
		Tap("ArenaSceneState.OnDetailsButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.ArenaClassReward && Label("lblClassName") != null));
		ArenaRewardListItem[] rows = UnityEngine.Object.FindObjectsOfType<ArenaRewardListItem>();
		string ClassOf(ArenaRewardListItem r) { return r.transform.Find("lblClassName").GetComponent<UILabel>().text; }
		Assert.Equal(new[] { "ブロンズ スカイゴールド x10", "シルバー スカイゴールド x20", "ゴールド スカイゴールド x30", "プラチナ スカイゴールド x40", "ダイヤモンド スカイゴールド x50" },
			rows.Select(r => ClassOf(r) + " " + r.lblName.text + " " + r.lblCount.text));
		// Only the first class's row shows its received mark.
		Assert.Equal(new[] { "ブロンズ" }, rows.Where(r => r.transform.Find("imgReceived").gameObject.activeSelf).Select(ClassOf));
		Tap("HeaderFooter.OnBackButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.ArenaTop && Label("lblArenaPoint") != null));
	}

	/// <summary>
	/// Matching creates a room named after the player, whose properties carry the class and the
	/// point range it accepts; alone in it, the search ends with a message and closes the room.
	/// </summary>
	[Fact]
	public void MatchingOpensARoomForItsClassPointsAndWithNoOpponentGivesUpAfterItsWait()
	{
		StartArenaPlayer(point: 60);
		OpenArena();
		Tap("ArenaSceneState.OnStartButton");
		Assert.True(Engine.RunUntil(() => PhotonNetwork.inRoom));
		Assert.Equal("Arena_Room_" + Gdm.UserId, PhotonNetwork.room.Name);
		var p = PhotonNetwork.room.CustomProperties;
		// At 60 points the class is 2, and the room accepts opponents from 0 to 150 points.
		Assert.Equal(new object[] { "2", "0", "150", "60" }, new[] { p["ArenaClass"], p["MinArenaPoint"], p["MaxArenaPoint"], p["MyArenaPoint"] });
		// 20 * 30 frames is a 20-second limit at 30 frames a second.
		Assert.True(Engine.RunUntil(() => Label("lblMessage") == "対戦相手が見つかりませんでした。", 20 * 30));
		Assert.False(PhotonNetwork.inRoom);
		// BP is still the seeded 5, so a search that found nobody spent none.
		Assert.Equal(5, (int)ServerUser()["current_bp"]);
		Tap("Dialog.OnOkButton");
		Assert.Equal(SceneType.ArenaTop, SceneControl.NowScene);
	}

	[Fact]
	public void ASearchRightAfterACancelWaitsForTheOldRoomToGoAndTheTopClassHasNoCeiling()
	{
		StartArenaPlayer(point: 220);
		OpenArena();
		Tap("ArenaSceneState.OnStartButton");
		Assert.True(Engine.RunUntil(() => PhotonNetwork.inRoom));
		// At 220 points the player is in the top class, whose ceiling is 99999.
		Assert.Equal("99999", PhotonNetwork.room.CustomProperties["MaxArenaPoint"]);
		Tap("ArenaTopController.OnBtnMatchingCancel");
		Assert.False(PhotonNetwork.inRoom);
		Tap("ArenaSceneState.OnStartButton");
		// Right after the cancel the new search has not entered a room within 30 frames (one
		// second), but it has within the next 3 seconds, once the old room is gone.
		Assert.False(Engine.RunUntil(() => PhotonNetwork.inRoom, 30));
		Assert.True(Engine.RunUntil(() => PhotonNetwork.inRoom, 3 * 30));
		Assert.Equal("Arena_Room_" + Gdm.UserId, PhotonNetwork.room.Name);
	}

	[Fact]
	public void WithNoBpTheRefillWindowFillsItForStonesAndIsRefusedWhenStonesRunShort()
	{
		StartArenaPlayer(bp: 0);
		OpenArena();
		Tap("ArenaSceneState.OnStartButton");
		Tap("Dialog.OnOkButton");
		// The refill asks 100 stones, so the seeded 150 leaves 50 on both the server and the
		// client.
		Assert.Equal("100", Label("lblNeedStone"));
		Tap("ShopRecoveryBpWindow.OnOkButton");
		// The icons count up to the full 5, and the search does not go on into a room.
		Assert.True(Engine.RunUntil(() => Shown("bpIcons") == 5));
		Assert.False(PhotonNetwork.inRoom);
		JObject user = ServerUser();
		Assert.Equal(5, (int)user["current_bp"]);
		Assert.Equal(50, (int)user["free_stone_count"]);
		Assert.Equal(50, Gdm.user.GetGoldValue());

		// A second seed with just 50 stones is short of the 100 needed, so the purchase window
		// opens instead and BP stays at 0.
		StartArenaPlayer(bp: 0, stones: 50);
		OpenArena();
		Tap("ArenaSceneState.OnStartButton");
		Tap("Dialog.OnOkButton");
		Tap("ShopRecoveryBpWindow.OnOkButton");
		Assert.True(Shown<ShopPurchaseWindow>());
		Assert.Equal(0, Shown("bpIcons"));
		Assert.Equal(0, (int)ServerUser()["current_bp"]);
	}

	[Fact]
	public void BpComesBackOneEveryFiveMinutesOnTheServerAndOnTheScreen()
	{
		// bp_at lies 2 * 300 + 240 seconds back: two whole five-minute periods have passed, so 1
		// BP becomes 3, and the third period is 240 of its 300 seconds in, so the fourth BP is due
		// 60 seconds later.
		StartArenaPlayer(bp: 1, bpAt: DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 2 * 300 - 240);
		OpenArena();
		Assert.Equal(3, Shown("bpIcons"));
		Assert.Equal(3, (int)ServerUser()["current_bp"]);
		// No fourth BP within 50 seconds, but one within the next 20 (70 in all), which brackets
		// the due time at 60.
		Assert.False(Engine.RunUntil(() => Shown("bpIcons") == 4, 50 * 30));
		Assert.True(Engine.RunUntil(() => Shown("bpIcons") == 4, 20 * 30));
		Assert.Equal(4, Gdm.arena.status.bp);
	}

	[Fact]
	public void ArenaAndCoopStayLockedForANewPlayerAndOpenWithTheirGuidesOnceTheFirstTwoQuestsAreCleared()
	{
		// The player here is the seed player as it stands, for whom both buttons do nothing.
		ReachHome();
		Tap("MyPageSceneState.OnArenaButton");
		Tap("MyPageSceneState.OnMultiButton");
		Assert.Equal(SceneType.MyPage, SceneControl.NowScene);

		// The first two quests cleared on auto bring the story to step 3, where both open.
		Tap("MyPageSceneState.OnQuestButton");
		Assert.True(Engine.RunUntil(Shown<DungeonButton>));
		Tap("DungeonButton.OnButton");
		foreach (string quest in new[] { "quest1-1", "quest1-2" }) {
			Tap(quest);
			Tap("FriendBattleSelectWindow.OnButton");
			Tap("GoButton");
			// The quest is started from the formation's go button, and auto play is only tapped
			// once the battle waits for an action.
			Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Battle && BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.ActionSelect));
			Tap("BattleUIManager.OnAutoButton");
			Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.BattleResult));
			// The three result windows are closed in order before the world map returns.
			foreach (string ok in new[] { "BattleResultUserLvUpWindow.OnOkButton", "BattleResultInfoWindow.OnOkButton", "BattleResultUnitLvUpWindow.OnOkButton" }) Tap(ok);
			Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.World && Shown<QuestList>()));
		}
		Tap("HeaderFooter.OnHomeButton");
		foreach (string line in new[] { "協力バトルが解放されました！", "ホームの協力ボタンから", "アリーナが解放されました！", "ホームのアリーナボタンから" }) {
			// The guide takes taps once it has opened (half a second) and typed its line.
			Assert.True(Engine.RunUntil(() => Label("lblMessage")?.StartsWith(line) == true && TutorialManager.Instance.dialogMessage.isMessageEnd));
			Engine.Run(15);
			Tap("DialogCloseOutFrame");
		}
		Assert.True(Engine.RunUntil(() => Gdm.isArenaOpen && Gdm.isMultiOpen));
		// The guides end with the server's tutorial status at 3, the same value StartArenaPlayer
		// seeds.
		Assert.Equal(3, (int)Post(server, "player/info/")["user"]["tutorial_status"]);
		Tap("MyPageSceneState.OnArenaButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.ArenaTop));
	}

	[Fact]
	public void CoopTopListsNoRoomOfTheOnePlayerAndAnInviteToAMissingRoomIsRefused()
	{
		StartArenaPlayer();
		ReachHome();
		Tap("MyPageSceneState.OnMultiButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MultiTop && PhotonNetwork.insideLobby));
		// The lobby is joined, yet no co-op room is listed, since the one player has opened none.
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<MultiQuestButton>());
		Tap("MultiTopController.BackButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MyPage && Label("lblUserName") == "Alice"));
		// Leaving co-op top puts Photon back into offline mode.
		Assert.True(PhotonNetwork.offlineMode);

		// An invite link is sent to the URL receiver, as an outside link would be, for room 7,
		// which does not exist.
		GameObject.Find("UrlReceiver").SendMessage("OnOpenUrl", "game://open?room=7");
		Assert.True(Engine.RunUntil(() => Label("lblMessage") == "マルチルームの入室に失敗しました。"));
		Assert.False(PhotonNetwork.inRoom);
		Assert.Equal(SceneType.MyPage, SceneControl.NowScene);
	}

	[Fact]
	public void ACoopRoomIsOpenedForACoopQuestWaitedInAloneAndLeft()
	{
		// Progress 3 with guides seen gives a player who can pick quest1-3.
		StartFrom((s, u) => { s["progress_id"] = 3; u["tutorial_status"] = 3; });
		ReachHome();
		Tap("MyPageSceneState.OnQuestButton");
		Assert.True(Engine.RunUntil(Shown<DungeonButton>));
		Tap("DungeonButton.OnButton");
		// The first quest is not played co-op: its formation's co-op button opens nothing.
		Tap("quest1-1");
		Tap("FriendBattleSelectWindow.OnButton");
		Tap("FormationWindow.SettingMultiBattle");
		Assert.False(UnityEngine.Object.FindObjectOfType<FormationWindow>().multiSettingPanel.activeSelf);
		Tap("FormationWindow.OnBackButton");
		Tap("quest1-3");
		Tap("FriendBattleSelectWindow.OnButton");
		Tap("FormationWindow.SettingMultiBattle");
		// For quest1-3 the co-op button opens the multi-setting panel, unlike for quest1-1.
		Assert.True(UnityEngine.Object.FindObjectOfType<FormationWindow>().multiSettingPanel.activeSelf);

		Tap("WorldSceneState.OnOpenRoomButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MultiMatching && Label("lblMembers0") == "Alice  Lv1"));
		Assert.Equal("Multi_Room_" + Gdm.UserId, PhotonNetwork.room.Name);
		var p = PhotonNetwork.room.CustomProperties;
		// The room records its owner, room 1, quest 3, not open to all and active.
		Assert.Equal(new object[] { Gdm.UserId.ToString(), "1", "3", "0", "1" }, new[] { p["userId"], p["roomId"], p["questId"], p["isOpenRoom"], p["isRoomActive"] });
		// As owner, the player gets a start button even while alone.
		Assert.True(UnityEngine.Object.FindObjectOfType<MultiMatchingCtrl>().startButton.activeSelf);

		Tap("MultiMatchingCtrl.OnBackButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.World && Shown<WorldSceneState>()));
		// Leaving the matching screen closes the room and returns to the world map.
		Assert.False(PhotonNetwork.inRoom);
	}
}
