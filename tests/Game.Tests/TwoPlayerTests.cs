using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Two players on one server and its room service: this process is Alice; Bob is the player program in
/// a process of its own, fed typed lines. The arena battle and the co-op battle with its invitation.
/// </summary>
public class TwoPlayerTests : PlayerTest
{
	GameServer.Server shared;
	SecondPlayer bob;
	string serverState;

	static GameDataManager Gdm { get { return GameDataManager.Instance; } }

	public override void Dispose()
	{
		bob?.Dispose();
		base.Dispose();
		shared?.Stop();
		Environment.SetEnvironmentVariable("PHOTON_SERVER_URL", null);
	}

	/// <summary>
	/// A server whose seed player has seen the co-op and arena guides, is at the co-op quest's step, has its units
	/// at level 20 and 60 arena points (silver); Alice registered here, Bob in his process, both at home.
	/// </summary>
	void BothAtHome()
	{
		string data = DataWith(seed => {
			seed["progress_id"] = 3;
			seed["info"]["user"]["tutorial_status"] = 3;
			seed["info"]["user"]["arena_point"] = 60;
			foreach (JToken u in seed["info"]["user_unit"]) u["level"] = 20;
		});
		serverState = Path.Combine(dataPath, "server-state.json");
		shared = GameServer.Server.Start(0, data, serverState);

		Environment.SetEnvironmentVariable("GAME_SERVER_URL", shared.Url);
		Environment.SetEnvironmentVariable("PHOTON_SERVER_URL", shared.Url);
		Engine.Reset();
		Program.Start();
		Engine.Run(10);
		ReachHome("Alice");
		bob = new SecondPlayer(shared.Url, Path.Combine(dataPath, "bob"));
		bob.Type("tap OnStartButton");
		bob.Until("tap DialogTermsOfService.OnOkButton", "tapped");
		foreach (string line in new[] { "type TitleSceneState.inputName Bob", "tap TitleSceneState.OnNameOkButton", "tap Dialog.OnOkButton" }) bob.Type(line);
		bob.Until("run 30", "scene: MyPage");
	}

	/// <summary>The server's record of the player of that name (from its state file).</summary>
	JObject ServerPlayer(string name)
	{
		return JObject.Parse(File.ReadAllText(serverState))["players"].OfType<JObject>().Single(p => (string)p["info"]["user"]["nickname"] == name);
	}

	[Fact]
	public void TwoPlayersOfOneClassMeetInTheArenaFightToTheEndAndSeeTheirResults()
	{
		BothAtHome();
		Tap("MyPageSceneState.OnArenaButton");
		bob.Until("tap MyPageSceneState.OnArenaButton", "scene: ArenaTop");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.ArenaTop && Gdm.arena.myRanking != null));
		// Bob opens the room of his class; Alice, of the same class, finds it and joins.
		bob.Type("tap ArenaSceneState.OnStartButton");
		bob.Until("run 30", "ルーム作成");
		Tap("ArenaSceneState.OnStartButton");
		bob.RunUntil(() => SceneControl.NowScene == SceneType.Battle && BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.ActionSelect);
		Assert.Equal(GameDataManager.BattleMode.Arena, Gdm.battleMode);
		Assert.Equal((uint)100002, Gdm.matchingUserId);

		// Both on auto to the end of the battle: each posts its result and sees it.
		Tap("BattleUIManager.OnAutoButton");
		bob.Until("tap BattleUIManager.OnAutoButton", "tapped");
		bob.RunUntil(Shown<BtlUiWaveArenaBattleEnd>, 400);
		var result = new BtlArenaResultData();
		result.Construct(Gdm.btlResultArena.result);
		Tap("BtlUiWaveArenaBattleEnd.OnBtnSkip");
		bob.Until("tap BtlUiWaveArenaBattleEnd.OnBtnSkip", "scene: BattleResultArena");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.BattleResultArena));
		BattleResultArenaFastPage page = UnityEngine.Object.FindObjectOfType<BattleResultArenaFastPage>();
		Assert.True(Engine.RunUntil(() => page.objWin.activeSelf || page.objLose.activeSelf));
		Assert.Equal(result.win_flag == 1, page.objWin.activeSelf);
		// The match took a BP of each; the winner gained 50 points (gold, and its reward), the loser lost 50 (bronze).
		bool won = result.win_flag == 1;
		Assert.Equal(new[] { 4, 4 }, new[] { "Alice", "Bob" }.Select(n => (int)ServerPlayer(n)["info"]["user"]["current_bp"]));
		Assert.Equal(won ? new[] { 110, 10 } : new[] { 10, 110 }, new[] { "Alice", "Bob" }.Select(n => (int)ServerPlayer(n)["info"]["user"]["arena_point"]));
		Assert.Equal(won ? new[] { "3", "" } : new[] { "", "3" }, new[] { "Alice", "Bob" }.Select(n => (string)ServerPlayer(n)["info"]["arena_received_class_reward"]));

		// Alice's pages: the class up to gold and its reward, or the class down to bronze; then the ranking.
		Tap("BattleResultArenaFastPage.OnTapSkipTopAnim");
		Tap("BattleResultArenaFastPage.OnTapNextRankUp");
		if (won) {
			Assert.True(Engine.RunUntil(() => page.touchScreenRankUp.activeSelf && Label("lblAfterRankUp") == "ゴールド"));
			Tap("BattleResultArenaFastPage.OnOkBtnToRankUp");
			Assert.True(Engine.RunUntil(() => page.touchScreenReward.activeSelf));
			Assert.Equal(("スカイゴールド", "x30"), (Label("lblReward1"), Label("lblReward2")));
			Tap("BattleResultArenaFastPage.OnOkBtnToReward");
		} else {
			Assert.True(Engine.RunUntil(() => page.touchScreenRankDown.activeSelf && Label("lblAfterRankDown") == "ブロンズ"));
			Tap("BattleResultArenaFastPage.OnOkBtnToRankDown");
		}
		Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<BattleResultArenaRankingPage>().touchScreen.activeSelf));
		Tap("BattleResultArenaRankingPage.OnNextButton");
		bob.Until("tap BattleResultArenaRankingPage.OnNextButton", "scene: ArenaTop");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.ArenaTop));
		// Gold's reward is marked received for the winner.
		Tap("ArenaSceneState.OnDetailsButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.ArenaClassReward && Label("lblClassName") != null));
		Assert.Equal(won ? new[] { "ゴールド" } : new string[0], UnityEngine.Object.FindObjectsOfType<ArenaRewardListItem>()
			.Where(r => r.transform.Find("imgReceived").gameObject.activeSelf).Select(r => r.transform.Find("lblClassName").GetComponent<UILabel>().text));
	}

	[Fact]
	public void AGuestJoinsACoopRoomByItsUrlAndFromTheCoopTopAndBothFightTheQuestToItsResult()
	{
		BothAtHome();
		Tap("MyPageSceneState.OnQuestButton");
		Assert.True(Engine.RunUntil(Shown<DungeonButton>));
		foreach (string handler in new[] { "DungeonButton.OnButton", "quest1-3", "FriendBattleSelectWindow.OnButton", "FormationWindow.SettingMultiBattle", "WorldSceneState.OnOpenRoomButton" }) Tap(handler);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MultiMatching && Label("lblMembers0") == "Alice  Lv1"));

		// Bob is started again by the invitation's URL: through his title and home into the room.
		bob.Dispose();
		bob = new SecondPlayer(shared.Url, Path.Combine(dataPath, "bob"), "--open", "game://open?room=" + Gdm.selectRoomId);
		bob.Until("run 30", "scene: MultiMatching");
		bob.RunUntil(() => Label("lblMembers1") == "Bob  Lv1");
		bob.UntilShown("label lblMembers1: Alice  Lv1");
		bob.Until("tap MultiMatchingCtrl.OnBackButton", "scene: MultiTop");
		bob.RunUntil(() => Label("lblMembers1") == "");

		// Back in the co-op top, he finds the room in its list and enters it again.
		bob.Until("tap MultiQuestButton.SelectQuest", "scene: MultiMatching");
		bob.RunUntil(() => Label("lblMembers1") == "Bob  Lv1");
		Tap("MultiMatchingCtrl.OnStartButton");
		bob.RunUntil(() => SceneControl.NowScene == SceneType.Battle && BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.ActionSelect);
		Assert.Equal(new uint[] { 100001, 100002 }, Gdm.battleUnits.Select(u => u.userId));
		Tap("BattleUIManager.OnAutoButton");
		bob.Until("tap BattleUIManager.OnAutoButton", "tapped");
		bob.RunUntil(() => SceneControl.NowScene == SceneType.BattleResult, 400);
		bob.Until("run 30", "scene: BattleResult");
		// Both results reached the server: the quest counts as cleared once for each.
		Assert.Equal(new[] { 1, 1 }, new[] { "Alice", "Bob" }.Select(n => (int)ServerPlayer(n)["info"]["user_quest"].Single()["clear_count"]));
	}

	/// <summary>
	/// A second player: the player program (dotnet Player.dll) in a process of its own with its own data
	/// folder, fed typed lines. While it works this process's frames run too, as two devices run side by side.
	/// </summary>
	sealed class SecondPlayer : IDisposable
	{
		readonly Process process;
		readonly BlockingCollection<string> output = new BlockingCollection<string>();
		readonly List<string> printed = new List<string>();
		/// <summary>Where the output of the last line typed (other than a run) begins.</summary>
		int from;

		public SecondPlayer(string server, string dataPath, params string[] args)
		{
			var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
			foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--server", server }.Concat(args)) start.ArgumentList.Add(a);
			start.Environment["GAME_DATA_PATH"] = dataPath;
			process = Process.Start(start);
			process.OutputDataReceived += (_, e) => { if (e.Data != null) output.Add(e.Data); };
			process.BeginOutputReadLine();
		}

		/// <summary>Types a line and runs frames here until the player has done it; what it printed.</summary>
		public List<string> Type(string line)
		{
			if (!line.StartsWith("run ")) from = printed.Count;
			process.StandardInput.WriteLine(line);
			process.StandardInput.WriteLine("scene");
			var lines = new List<string>();
			DateTime until = DateTime.UtcNow.AddMinutes(2);
			for (;;) {
				while (output.TryTake(out string l)) { lines.Add(l); printed.Add(l); if (l.StartsWith("scene: ")) return lines; }
				Assert.True(DateTime.UtcNow < until, "the second player did not answer " + line);
				Engine.Step();
			}
		}

		/// <summary>Runs both players' frames until the condition holds here.</summary>
		public void RunUntil(Func<bool> condition, int most = 40)
		{
			for (int i = 0; i < most && !condition(); i++) Type("run 30");
			Assert.True(condition());
		}

		/// <summary>Runs both players' frames until the second player's screen shows the line.</summary>
		public void UntilShown(string line)
		{
			for (int i = 0; i < 20; i++) { if (Type("screen").Contains(line)) return; Type("run 30"); }
			Assert.Fail("the second player's screen never showed " + line);
		}

		/// <summary>Types the line (at most the given times) until the text is printed (by the last line typed other than a run, or after it).</summary>
		public void Until(string line, string text, int most = 20)
		{
			for (int i = 0; i < most; i++) { Type(line); if (printed.Skip(from).Any(l => l.Contains(text))) return; }
			Assert.Fail("the second player never printed " + text + " after " + line);
		}

		public void Dispose()
		{
			try { process.StandardInput.WriteLine("quit"); } catch (IOException) { }
			if (!process.WaitForExit(10000)) process.Kill();
		}
	}
}
