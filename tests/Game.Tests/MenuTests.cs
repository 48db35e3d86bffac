using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu, friends, missions and notices: options, player info, the transfer code, the login
/// bonus, the library, the friend tabs, mission rewards and the notice list.
/// </summary>
public class MenuTests : PlayerTest
{
	/// <summary>What the server holds now: its answer to a path, as the client would post it.</summary>
	JObject Ask(string path, object body = null)
	{
		using var http = new HttpClient();
		string json = body == null ? "{\"user_id\":100001}" : JObject.FromObject(body).ToString();
		var res = http.PostAsync(server.Url + "/api/v1/" + path, new StringContent(json, Encoding.UTF8, "application/json")).Result;
		return JObject.Parse(res.Content.ReadAsStringAsync().Result);
	}

	static string Sprite(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<UISprite>().Where(s => s.name == name).Select(s => s.spriteName).FirstOrDefault();
	}

	/// <summary>The text of a label inside the object of that name (a list cell).</summary>
	static string Label(string under, string name)
	{
		return UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.name == name && l.transform.parent?.name == under).Select(l => l.text).FirstOrDefault();
	}

	static string Cell(int i) { return "listItem(Clone): " + i; }

	static void Open(string handler, SceneType scene)
	{
		Tap(handler);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == scene));
		Engine.Run(30);
	}

	static void Menu(string handler, SceneType scene)
	{
		Open("HeaderFooter.OnMenuButton", SceneType.Menu);
		Open("MenuSceneState." + handler, scene);
	}

	/// <summary>Home, once its screen has started.</summary>
	static void Home()
	{
		ReachHome();
		Engine.Run(5);
	}

	static void Restart()
	{
		Engine.Reset();
		Program.Start();
		Engine.Run(10);
	}

	#region jobs
	[Fact]
	public void VolumeChosenInOptionsIsKeptAfterRestart()
	{
		Home();
		Menu("OnBtnOption", SceneType.Option);
		Assert.Equal("common_yellow_btn_light", Sprite("bgm1"));
		Tap("bgm0");
		Assert.Equal("common_yellow_btn_light", Sprite("bgm0"));
		Assert.Equal("common_green_btn_lignt", Sprite("bgm1"));
		Assert.Equal(0f, SoundManager.Instance.BgmLevelValue);

		Restart();
		Tap("OnStartButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MyPage && Label("lblUserName") == "Alice"));
		Assert.Equal(0f, SoundManager.Instance.BgmLevelValue);
		Assert.Equal(1f, SoundManager.Instance.SeLevelValue);
		Menu("OnBtnOption", SceneType.Option);
		Assert.Equal("common_yellow_btn_light", Sprite("bgm0"));
		Assert.Equal("common_yellow_btn_light", Sprite("se1"));
	}

	[Fact]
	public void NicknameIsChangedFromPlayerInfo()
	{
		Home();
		Menu("OnBtnPlayerInfo", SceneType.MenuPlayerInfo);
		Assert.Equal("Alice", Label("lblPlayerName"));
		Tap("btnName");
		Program.Type("MenuPlayerInfoSceneState.inputName", " Bob ");
		Tap("btnNameOk");
		Assert.Equal("ユーザー情報を変更しますか?\nニックネーム：Bob", Label("lblMessage"));
		Tap("Dialog.OnOkButton");
		Assert.True(Engine.RunUntil(() => Label("lblMessage") == "ユーザー情報を変更しました"));
		Tap("Dialog.OnOkButton");
		Assert.Equal("Bob", Label("lblPlayerName"));
		Assert.Equal("Bob", Label("lblUserName"));
		Assert.Equal("Bob", (string)Ask("player/info")["user"]["nickname"]);
	}

	[Fact]
	public void TransferCodeIsShownThenUsedOnAnotherDevice()
	{
		Home();
		Open("HeaderFooter.OnMenuButton", SceneType.Menu);
		Tap("MenuSceneState.OnBtnCreateCode");
		Assert.Equal("Lv1", Label("lblUserLevel"));
		Tap("AuthenticateEntryWindow.OnBtnEntry");
		Assert.True(Engine.RunUntil(() => Shown<AuthenticateShowWindow>() && !string.IsNullOrEmpty(Label("lblCode"))));
		string code = Label("lblCode");
		Assert.EndsWith(" まで", Label("lblLimitTime"));

		// A new device (its own data folder) takes the player over with the ID and the code.
		Engine.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", System.IO.Path.Combine(dataPath, "device2"));
		Program.Start();
		Engine.Run(10);
		Tap("TitleSceneState.OnBackupButton");
		Program.Type("AuthenticateInputWindow.inputUserId", "100001");
		Program.Type("AuthenticateInputWindow.inputCode", code);
		Tap("AuthenticateInputWindow.OnBtnEntry");
		Assert.True(Engine.RunUntil(() => Label("lblMessage") == "引き継ぎが完了しました。"));
		Tap("Dialog.OnOkButton");
		Tap("OnStartButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MyPage && Label("lblUserName") == "Alice"));
		Assert.Equal(100001u, GameDataManager.Instance.UserId);
	}

	[Fact]
	public void MissionRewardIsReceived()
	{
		Home();
		Open("MyPageSceneState.OnMissionButton", SceneType.Mission);
		Assert.Equal("仲間を3体集めよう", Label(Cell(0), "lblTitle"));
		Assert.Equal("100%", Label(Cell(0), "lblPercentage"));
		Assert.Equal("0/5", Label(Cell(1), "lblCompleteCnt"));
		Tap(Cell(0));
		Assert.True(Engine.RunUntil(() => Label("lblItemInfo") == "スカイゴールド×5"));
		Tap("MissionCompleteDialog.OnOkButton");
		Assert.Equal("クエストを5回クリアしよう", Label(Cell(0), "lblTitle"));
		Assert.Null(Label(Cell(1), "lblTitle"));

		Tap("MissionSceneState.OnCompleteButton");
		Assert.Equal(new[] { "ニックネームを決めよう", "仲間を3体集めよう" }, new[] { Label(Cell(0), "lblTitle"), Label(Cell(1), "lblTitle") }.OrderBy(t => t));
		JObject info = Ask("player/info");
		Assert.Equal(55, (int)info["user"]["free_stone_count"]);
		Assert.Contains("\"mission_id\":1,", ((string)info["mission"]).Replace(" ", ""));
		Assert.Equal(1, (int)JArray.Parse((string)info["mission"])[0]["is_received"]);
	}

	[Fact]
	public void NoticeIsReadFromTheList()
	{
		Home();
		Open("MyPageSceneState.OnInformationButton", SceneType.Information);
		Assert.Equal("開幕記念イベント開催中", Label(Cell(0), "lblTitle"));
		Assert.Equal("サービス開始のお知らせ", Label(Cell(1), "lblTitle"));
		Tap(Cell(1));
		Assert.True(Shown<InfoOriginalWebDialog>());
		Tap("InfoOriginalWebDialog.OnBackButton");
		Assert.Equal(2, GameDataManager.Instance.playerInfo.notification_num_of_info);
		Tap("InformationSceneState.OnOldButton");
		Assert.Equal("メンテナンス終了のお知らせ", Label(Cell(0), "lblTitle"));
		Tap("InformationSceneState.BackButton");
		Tap("InformationSceneState.BackButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MyPage));
		Assert.Contains("1,1", ((string)Ask("info/list")["list"]).Split('@'));
		Assert.Equal(2, (int)Ask("player/info")["notification_num_of_info"]);
	}

	[Fact]
	public void FriendListsAreEmptyAndAnApplicationFindsNobody()
	{
		Home();
		Open("HeaderFooter.OnFriendButton", SceneType.FriendList);
		Assert.Equal("0", Label("lblCountNow"));
		Assert.Equal("20", Label("lblCountAll"));
		Tap("FriendListSceneState.OnApprovalTab");
		Assert.Equal("50", Label("lblCountAll"));
		// A user the search found (status 3) opens in the detail window, whose button applies.
		UnityEngine.Object.FindObjectOfType<FriendListSceneState>().CreateDetailWindow(new FriendData { userId = 999999, name = "Carol", status = 3, unitId = 11, unitLv = 1, unitSphere = new System.Collections.Generic.List<int>(), acceSphere = new System.Collections.Generic.List<int>() });
		Tap("FriendDetail.OnRegistrationButton");
		Assert.Equal("フレンド申請をしますか?", Label("lblMessage"));
		Tap("Dialog.OnOkButton");
		Assert.True(Engine.RunUntil(() => Label("lblMessage") == "ユーザーが見つかりません。"));
		Assert.Single(UnityEngine.Object.FindObjectsOfType<FriendListSceneState>());
	}

	[Fact]
	public void LoginBonusShowsTheBoxesTaken()
	{
		Home();
		Open("HeaderFooter.OnMenuButton", SceneType.Menu);
		Tap("MenuSceneState.OnBtnLoginBonus");
		Assert.True(Engine.RunUntil(Shown<LoginBonusDialog>));
		var dialog = UnityEngine.Object.FindObjectOfType<LoginBonusDialog>();
		Assert.Equal(new[] { true, false, false }, dialog.gotMarks.Select(m => m.activeSelf));
		Assert.Equal(new[] { Color.gray, Color.white, Color.gray }, dialog.boxes.Select(b => b.color));
		Tap("LoginBonusDialog.OnCloseButton");
		Assert.False(Shown<LoginBonusDialog>());
		Tap("MenuSceneState.OnBtnLoginBonus");
		Assert.True(Shown<LoginBonusDialog>());
	}

	[Fact]
	public void LibraryListsWhatThePlayerHasSeen()
	{
		Home();
		UserGuideData guide = GameDataManager.Instance.userGuide;
		Assert.True(guide.IsUnitGuide(121));
		Assert.False(guide.IsUnitGuide(12));
		Assert.Equal(new[] { 1 }, guide.accessoryGuide.Where(g => g.is_taking == 1).Select(g => g.item_id));

		Menu("OnBtnLibraryScenario", SceneType.LibraryScenario);
		var titles = UnityEngine.Object.FindObjectsOfType<ScenarioListItem>().Select(i => i.lblTitle.text).OrderBy(t => t);
		Assert.Equal(new[] { "ストーリー進行で開放", "プロローグ" }, titles);
		Tap("LibraryScenarioSceneState.OnBackButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Menu));
		Open("MenuSceneState.OnBtnLibraryMovie", SceneType.LibraryMovie);
		var movies = UnityEngine.Object.FindObjectsOfType<MovieListItem>().Select(i => i.lblName.text).OrderBy(t => t);
		Assert.Equal(new[] { "オープニング", "ストーリー進行で開放" }, movies);
	}
	#endregion
}
