/*
 * Drives the game client through its menu, friend, mission, present, notice, library and
 * account-transfer screens, then checks labels, sprites and in-memory game data against what the
 * server returns. Each test taps handlers by name and waits on scene changes or label text. Most
 * tests start from the home screen. Small helpers find NGUI objects by name, and Open always waits
 * for the target scene and then 30 more frames. Tests in the jobs region follow a whole task
 * across screens, while the rules region checks validation messages and the parsing of server
 * data. Several tests read server state through Ask, or post as a second player with its own
 * token, and compare the result with what the client shows.
 */
using System;
using System.Linq;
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
	JObject Ask(string path) { return Post(server, path); }

	/// <summary>
	/// Returns the sprite name of the first UISprite whose object has the given name, or null when
	/// none exists; if several sprites share a name, whichever FindObjectsOfType yields first wins.
	/// </summary>
	static string Sprite(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<UISprite>().Where(s => s.name == name).Select(s => s.spriteName).FirstOrDefault();
	}

	/// <summary>The text of a label inside the object of that name (a list cell).</summary>
	static string Label(string under, string name)
	{
		// Matches both the label's own name and its parent's name, so the same field in different
		// list rows is told apart; a label without a parent is skipped through the
		// null-conditional, and null comes back when nothing matches.
		return UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.name == name && l.transform.parent?.name == under).Select(l => l.text).FirstOrDefault();
	}

	/// <summary>
	/// List rows are named with the prefix and their index, so Cell(0) names the first row.
	/// </summary>
	static string Cell(int i) { return "listItem(Clone): " + i; }

	/// <summary>
	/// Reads lblTitle from rows 0 to n-1; a row that is not there yields null, so Titles(3) on a
	/// two-row list ends in null, as the mission and notice tests expect.
	/// </summary>
	static string[] Titles(int n) { return Enumerable.Range(0, n).Select(i => Label(Cell(i), "lblTitle")).ToArray(); }

	/// <summary>
	/// Fails the test if the scene never becomes the one given; the 30 extra frames let the new
	/// scene build its lists before any label is read.
	/// </summary>
	static void Open(string handler, SceneType scene)
	{
		Tap(handler);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == scene));
		Engine.Run(30);
	}

	/// <summary>
	/// Every menu page is reached through the same two scene changes: the header's menu button
	/// first, then the named button of the menu scene.
	/// </summary>
	static void Menu(string handler, SceneType scene)
	{
		Open("HeaderFooter.OnMenuButton", SceneType.Menu);
		Open("MenuSceneState." + handler, scene);
	}

	/// <summary>Home, once its screen has started.</summary>
	static void Home()
	{
		// Five frames more after arriving let the home screen's start-up work run before the test
		// taps anything.
		ReachHome();
		Engine.Run(5);
	}

	/// <summary>The game started again on this device, back home.</summary>
	static void RestartHome()
	{
		// Resetting the engine and starting again keeps only what this device or the server
		// stored, so anything checked afterwards cannot come from memory. The wait ends only when
		// both the scene and the name label hold.
		Engine.Reset();
		Program.Start();
		Engine.Run(10);
		Tap("OnStartButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MyPage && Label("lblUserName") == "Alice"));
		Engine.Run(5);
	}

	/// <summary>Another player's detail window, as the friend lists and the search open it.</summary>
	static void Detail(uint userId, byte status)
	{
		// Builds a friend record by hand and asks the friend list scene for its detail window,
		// without a search; the tests vary the status byte to reach the registration (3) or
		// approval (1) button, and the empty sphere lists give the window non-null collections.
		UnityEngine.Object.FindObjectOfType<FriendListSceneState>().CreateDetailWindow(new FriendData { userId = userId, name = "Carol", status = status,
			unitId = 11, unitLv = 1, unitSphere = new System.Collections.Generic.List<int>(), acceSphere = new System.Collections.Generic.List<int>() });
	}

	#region jobs
	[Fact]
	public void VolumeChosenInOptionsIsKeptAfterRestart()
	{
		Home();
		Menu("OnBtnOption", SceneType.Option);
		// At the start bgm1 is lit. Tapping bgm0 lights it, turns bgm1 green and sets the BGM
		// level to 0.
		Assert.Equal("common_yellow_btn_light", Sprite("bgm1"));
		Tap("bgm0");
		Assert.Equal("common_yellow_btn_light", Sprite("bgm0"));
		Assert.Equal("common_green_btn_lignt", Sprite("bgm1"));
		Assert.Equal(0f, SoundManager.Instance.BgmLevelValue);

		// After the restart a BGM level of 0 can only come from saved settings, and the untouched
		// SE level comes back as 1; the option screen lights the buttons that match both levels.
		RestartHome();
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
		// The typed name has a space at each end, and both the confirmation and the saved name
		// lack them, so the input is trimmed before it is sent.
		Program.Type("MenuPlayerInfoSceneState.inputName", " Bob ");
		Tap("btnNameOk");
		Assert.Equal("ユーザー情報を変更しますか?\nニックネーム：Bob", Label("lblMessage"));
		Tap("Dialog.OnOkButton");
		Assert.True(Engine.RunUntil(() => Label("lblMessage") == "ユーザー情報を変更しました"));
		Tap("Dialog.OnOkButton");
		// The page label, the header's user name and the server's player/info all carry the new
		// nickname.
		Assert.Equal("Bob", Label("lblPlayerName"));
		Assert.Equal("Bob", Label("lblUserName"));
		Assert.Equal("Bob", (string)Ask("player/info")["user"]["nickname"]);
	}

	[Fact]
	public void TransferCodeIsShownThenUsedOnAnotherDevice()
	{
		Home();
		Open("HeaderFooter.OnMenuButton", SceneType.Menu);
		// The code button opens a window inside the menu scene rather than a new scene, so it is
		// tapped rather than opened.
		Tap("MenuSceneState.OnBtnCreateCode");
		Assert.Equal("Lv1", Label("lblUserLevel"));
		Tap("AuthenticateEntryWindow.OnBtnEntry");
		// The wait also needs a non-empty code, because the code is filled in only after the
		// server answers.
		Assert.True(Engine.RunUntil(() => Shown<AuthenticateShowWindow>() && !string.IsNullOrEmpty(Label("lblCode"))));
		string code = Label("lblCode");
		Assert.EndsWith(" まで", Label("lblLimitTime"));

		// A new device (its own data folder) takes the player over with the ID and the code.
		Engine.Reset();
		// Pointing GAME_DATA_PATH at a subfolder before Program.Start gives this start empty local
		// data, so the player can only come back through the typed ID and code.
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
		// Reached missions first, then the others by progress.
		Assert.Equal(new[] { "仲間を3体集めよう", "仲間を5体集めよう", "クエストを5回クリアしよう" }, Titles(3));
		// The first row is fully reached; the second shows progress as count over goal, 3 of 5.
		Assert.Equal("100%", Label(Cell(0), "lblPercentage"));
		Assert.Equal("3/5", Label(Cell(1), "lblCompleteCnt"));
		Tap(Cell(0));
		// Tapping a reached row receives its reward and names the item in a dialog.
		Assert.True(Engine.RunUntil(() => Label("lblItemInfo") == "スカイゴールド×5"));
		Tap("MissionCompleteDialog.OnOkButton");
		// Once the dialog closes, the received mission leaves the list and the others move up, so
		// the third row is empty.
		Assert.Equal(new[] { "仲間を5体集めよう", "クエストを5回クリアしよう", null }, Titles(3));

		// The complete tab lists received missions, including one not shown in the open list.
		Tap("MissionSceneState.OnCompleteButton");
		Assert.Equal(new[] { "仲間を3体集めよう", "ニックネームを決めよう", null }, Titles(3));
		JObject info = Ask("player/info");
		Assert.Equal(155, (int)info["user"]["free_stone_count"]);
		// The mission field is a JSON string inside the answer, hence the second parse; its first
		// entry is now marked received.
		Assert.Equal(1, (int)JArray.Parse((string)info["mission"])[0]["is_received"]);
	}

	[Fact]
	public void PresentsAreReceivedOneThenAllAndAreThenThePlayers()
	{
		Home();
		Open("MyPageSceneState.OnPresentButton", SceneType.Present);
		Assert.Equal(new[] { "新しい仲間", "サービス開始記念", "サービス開始記念" }, Titles(3));
		Assert.Equal("サービス開始を記念してスカイゴールドを50個お届けします。", Label(Cell(1), "lblDescription"));
		Assert.Equal(("x2", "受け取り期限:無期限"), (Label(Cell(2), "lblCount"), Label(Cell(2), "lblTime")));
		// Joins each received-item row's name and count, so an empty string means the dialog
		// listed nothing.
		Func<string> received = () => string.Join(",", UnityEngine.Object.FindObjectsOfType<PresentGetListItem>().Select(i => i.lblName.text + i.lblCnt.text));
		Tap(Cell(0));
		Assert.True(Engine.RunUntil(() => received() == "アルト・ブレイブx1"));
		// A received row stays in the list, and its time label now shows a keep period instead of
		// the receive deadline.
		Assert.StartsWith("保存期限:あと", Label(Cell(0), "lblTime"));
		Tap("DialogPresentAllGet.OnOkButton");
		// A received row's button does nothing.
		Tap(Cell(0));
		Assert.False(Shown<DialogPresentAllGet>());

		// Receiving all takes the two remaining rows: 50 gold and both crystals of the x2 row. The
		// label for nothing received stays hidden.
		Tap("PresentSceneState.OnAllGetButton");
		Assert.True(Engine.RunUntil(() => received() == "スカイゴールドx50,進化の結晶x2"));
		Assert.False(UnityEngine.Object.FindObjectOfType<DialogPresentAllGet>().lblNonGetItem.gameObject.activeSelf);
		Tap("DialogPresentAllGet.OnOkButton");
		// A second receive-all with nothing left shows the nothing-to-receive message and lists no
		// items.
		Tap("PresentSceneState.OnAllGetButton");
		Assert.True(Engine.RunUntil(() => Label("lblNonGetItem") == "受け取れるプレゼントはありません。" && received() == ""));
		Tap("DialogPresentAllGet.OnOkButton");
		// Client data now holds unit 12 and an evolution material count of 5.
		Assert.Contains(GameDataManager.Instance.userUnit.units, u => u.unitId == 12);
		Assert.Equal(5, GameDataManager.Instance.itemBox.GetEvoMaterial(3, 1).count);
		Open("PresentSceneState.BackButton", SceneType.MyPage);
		// Back home, the gold label shows the new stone total of 200.
		Assert.Equal("200", Label("lblGold"));

		// On the server the stones are 200 and no presents wait. user_unit contains unit 12,
		// item_box_info splits on '@' into records with this one among them, and every present has
		// getFlag 1.
		JObject info = Ask("player/info");
		Assert.Equal(200, (int)info["user"]["free_stone_count"]);
		Assert.Equal(0, (int)info["notification_num_of_present"]);
		Assert.Contains(",12,1,", (string)info["user_unit"]);
		Assert.Contains("10,100001,3,1,5", ((string)info["item_box_info"]).Split('@'));
		Assert.All(Ask("present/list")["presents"], p => Assert.Equal(1, (int)p["getFlag"]));
	}

	[Fact]
	public void NoticeIsReadFromTheList()
	{
		Home();
		Open("MyPageSceneState.OnInformationButton", SceneType.Information);
		// The event notice lists first, the service-start notice second.
		Assert.Equal("開幕記念イベント開催中", Label(Cell(0), "lblTitle"));
		Assert.Equal("サービス開始のお知らせ", Label(Cell(1), "lblTitle"));
		Tap(Cell(1));
		Assert.True(Shown<InfoOriginalWebDialog>());
		Tap("InfoOriginalWebDialog.OnBackButton");
		// Opening and closing a notice leaves the client's notice count at 2.
		Assert.Equal(2, GameDataManager.Instance.playerInfo.notification_num_of_info);
		// The old tab and the event tab each show a single row, so Titles(2) ends in null.
		Tap("InformationSceneState.OnOldButton");
		Assert.Equal(new[] { "メンテナンス終了のお知らせ", null }, Titles(2));
		Tap("InformationSceneState.OnEventButton");
		Assert.Equal(new[] { "開幕記念イベント開催中", null }, Titles(2));
		// The scene reaches MyPage only after two back taps.
		Tap("InformationSceneState.BackButton");
		Tap("InformationSceneState.BackButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MyPage));
		// info/list returns an '@'-separated list, and after the notice was read one record reads
		// "1,1".
		Assert.Contains("1,1", ((string)Ask("info/list")["list"]).Split('@'));
		Assert.Equal(2, (int)Ask("player/info")["notification_num_of_info"]);
	}

	[Fact]
	public void FriendListsAreEmptyAndAnApplicationFindsNobody()
	{
		Home();
		Open("HeaderFooter.OnFriendButton", SceneType.FriendList);
		// The friend tab shows 0 friends out of 20; the approval tab's limit is 50.
		Assert.Equal("0", Label("lblCountNow"));
		Assert.Equal("20", Label("lblCountAll"));
		Tap("FriendListSceneState.OnApprovalTab");
		Assert.Equal("50", Label("lblCountAll"));
		// A user the search found (status 3) opens in the detail window, whose button applies.
		Detail(999999, 3);
		Tap("FriendDetail.OnRegistrationButton");
		Assert.Equal("フレンド申請をしますか?", Label("lblMessage"));
		Tap("Dialog.OnOkButton");
		// No player has ID 999999, so the application ends in the not-found message, and the scene
		// is still a single instance afterwards.
		Assert.True(Engine.RunUntil(() => Label("lblMessage") == "ユーザーが見つかりません。"));
		Assert.Single(UnityEngine.Object.FindObjectsOfType<FriendListSceneState>());
	}

	/// <summary>A tap that asks first, its confirmation, and the message the answer shows.</summary>
	static void Confirm(string handler, string message)
	{
		// Taps the button, confirms the question, waits for the server's answer message and closes
		// it; the wait is needed because the answer comes after a round trip.
		Tap(handler);
		Tap("Dialog.OnOkButton");
		Assert.True(Engine.RunUntil(() => Label("lblMessage") == message));
		Tap("Dialog.OnOkButton");
	}

	/// <summary>The names in the rows the friend list shows.</summary>
	static string Rows() { return string.Join(",", UnityEngine.Object.FindObjectsOfType<FriendListItem>().Select(i => i.lblName.text)); }

	[Fact]
	public void AnotherPlayerIsAHelperAndARequestAcceptedMakesFriendsUntilReleasedAndADeniedOneLeavesNone()
	{
		Home();
		// The second player's own requests go to the server directly, with its token.
		string bob = (string)Post(server, "authenticate/create", "{}", "")["token"];
		Post(server, "regist/user", "{\"nickname\":\"Bob\"}", bob);
		// Posts as the second player with friend_id 100001, the client's player, and returns
		// compact JSON so the tests can match substrings such as "code":174.
		string Bob(string path) { return Post(server, path, "{\"friend_id\":100001}", bob).ToString(Newtonsoft.Json.Formatting.None); }
		Tap("MyPageSceneState.OnQuestButton");
		Assert.True(Engine.RunUntil(Shown<DungeonButton>));
		Tap("DungeonButton.OnButton");
		Tap("quest1-1");
		Tap("friendListItem(Clone)0");
		// Quest 1-1's first helper row is the second player, 100002, even though the two are not
		// friends.
		Assert.Equal(100002u, GameDataManager.Instance.battleFriend.userId);

		// The first application succeeds; repeating it returns code 174.
		Bob("friend/apply");
		Assert.Contains("\"code\":174", Bob("friend/apply"));
		Open("HeaderFooter.OnFriendButton", SceneType.FriendList);
		Tap("FriendListSceneState.OnApprovalTab");
		Assert.Equal("Bob", Rows());
		// After approval the friend tab counts 1 and shows the row. The other side's friend/index
		// names the client player, and applying again returns code 173.
		Confirm("FriendListItem.OnApprovalButton", "フレンド申請を承認しました。");
		Tap("FriendListSceneState.OnFriendTab");
		Assert.Equal(("1", "Bob"), (Label("lblCountNow"), Rows()));
		Assert.Contains("\"names\":[\"Alice\"]", Bob("friend/index"));
		Assert.Contains("\"code\":173", Bob("friend/apply"));
		// Releasing empties the other side's list too.
		Confirm("FriendListItem.OnReleaseButton", "フレンドを解除しました。");
		Assert.Contains("\"names\":[]", Bob("friend/index"));

		Bob("friend/apply");
		// Going home and back reloads the friend scene, so the approval tab shows the new
		// application.
		Open("HeaderFooter.OnHomeButton", SceneType.MyPage);
		Open("HeaderFooter.OnFriendButton", SceneType.FriendList);
		Tap("FriendListSceneState.OnApprovalTab");
		// A denial leaves 0 friends and no rows on both sides.
		Confirm("FriendListItem.OnDenialButton", "フレンド申請を拒否しました。");
		Tap("FriendListSceneState.OnFriendTab");
		Assert.Equal(("0", ""), (Label("lblCountNow"), Rows()));
		Assert.Contains("\"names\":[]", Bob("friend/index"));

		// The search tab: an ID of no player, an empty field and her own ID are refused; Bob's opens his
		// detail, whose button applies; found again, his detail cancels her request, and released once he
		// has accepted it.
		Tap("FriendListSceneState.OnSearchTab");
		// Each refused search shows its message, which is closed before the next ID is typed.
		foreach (var (id, message) in new[] { ("999999", "ユーザーが見つかりません。"), ("", "ユーザーが見つかりません。"), ("100001", "自分自身には申請できません。") }) {
			Search(id);
			Assert.True(Engine.RunUntil(() => Label("lblMessage") == message));
			Tap("Dialog.OnOkButton");
		}
		FriendDetail detail = Found("100002");
		// The found player's detail shows name, level and ID, has a unit name, and offers the
		// registration button.
		Assert.Equal(("Bob", "Lv.1", "ID : 100002"), (detail.lblName.text, detail.lblLv.text, detail.lblId.text));
		Assert.False(string.IsNullOrEmpty(detail.lblUnitName.text));
		Assert.True(detail.registrationBtn.activeSelf);
		Confirm("FriendDetail.OnRegistrationButton", "フレンド申請をしました。");
		Tap("FriendListSceneState.OnApplyingTab");
		// The applying tab lists the sent request, and the other side's friend/index now names the
		// client player.
		Assert.Equal(("1", "Bob"), (Label("lblCountNow"), Rows()));
		Assert.Contains("\"names\":[\"Alice\"]", Bob("friend/index"));
		Tap("FriendListSceneState.OnSearchTab");
		// Searching the same ID again offers cancel for the pending request.
		Assert.True(Found("100002").cancelBtn.activeSelf);
		Tap("FriendDetail.BackButton");
		// Accepting on the server as the second player changes what the next search shows: release
		// instead of cancel.
		Post(server, "friend/accept", "{\"accepts\":[100001]}", bob);
		Assert.True(Found("100002").releaseBtn.activeSelf);
	}

	/// <summary>An ID typed in the search tab and searched.</summary>
	static void Search(string id)
	{
		Program.Type("FriendSearchGroup.inputUserId", id);
		Tap("btnSearch");
	}

	/// <summary>The detail window that a search opens (beside the scene's origin of it).</summary>
	static FriendDetail Found(string id)
	{
		Search(id);
		// The scene already holds one FriendDetail, so a search is done once a second exists, and
		// the last one found is returned.
		Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectsOfType<FriendDetail>().Length == 2));
		return UnityEngine.Object.FindObjectsOfType<FriendDetail>().Last();
	}

	[Fact]
	public void AnAccountMovedToAnotherDeviceIsClearedHereAtItsNextRequest()
	{
		Home();
		// Gets a code through Ask and runs the transfer straight on the server under another guid;
		// the client only learns of it at its next request, here the friend button.
		string code = (string)Ask("authenticate/change/show")["code"];
		Post(server, "authenticate/change/execute", "{\"user_id\":100001,\"code\":\"" + code + "\",\"guid\":\"other\"}", "");
		Tap("HeaderFooter.OnFriendButton");
		Assert.True(Engine.RunUntil(() => Label("lblMessage") == "別の端末に引き継がれています。\nデータを初期化してタイトルに戻ります"));
		Tap("Dialog.OnOkButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Title && Shown<TitleSceneState>()));
		// After the message the client returns to the title and its user ID is 0.
		Assert.Equal(0u, GameDataManager.Instance.UserId);
	}

	[Fact]
	public void LoginBonusShowsTheBoxesTaken()
	{
		Home();
		Open("HeaderFooter.OnMenuButton", SceneType.Menu);
		Tap("MenuSceneState.OnBtnLoginBonus");
		Assert.True(Engine.RunUntil(Shown<LoginBonusDialog>));
		var dialog = UnityEngine.Object.FindObjectOfType<LoginBonusDialog>();
		// Only the first box has its taken mark; the boxes are colored gray, white and gray.
		Assert.Equal(new[] { true, false, false }, dialog.gotMarks.Select(m => m.activeSelf));
		Assert.Equal(new[] { Color.gray, Color.white, Color.gray }, dialog.boxes.Select(b => b.color));
		Tap("LoginBonusDialog.OnCloseButton");
		Assert.False(Shown<LoginBonusDialog>());
		// Reopening from the menu shows the dialog at once, with no wait.
		Tap("MenuSceneState.OnBtnLoginBonus");
		Assert.True(Shown<LoginBonusDialog>());
	}

	[Fact]
	public void LibraryListsWhatThePlayerHasSeen()
	{
		Home();
		UserGuideData guide = GameDataManager.Instance.userGuide;
		// Unit 121 is in the guide and unit 12 is not; accessory 1 is the only one with is_taking
		// set.
		Assert.True(guide.IsUnitGuide(121));
		Assert.False(guide.IsUnitGuide(12));
		Assert.Equal(new[] { 1 }, guide.accessoryGuide.Where(g => g.is_taking == 1).Select(g => g.item_id));

		Menu("OnBtnLibraryScenario", SceneType.LibraryScenario);
		// Titles are sorted because FindObjectsOfType gives no fixed order.
		var titles = UnityEngine.Object.FindObjectsOfType<ScenarioListItem>().Select(i => i.lblTitle.text).OrderBy(t => t);
		Assert.Equal(new[] { "ストーリー進行で開放", "プロローグ" }, titles);
		Tap("LibraryScenarioSceneState.OnBackButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Menu));
		Open("MenuSceneState.OnBtnLibraryMovie", SceneType.LibraryMovie);
		var movies = UnityEngine.Object.FindObjectsOfType<MovieListItem>().Select(i => i.lblName.text).OrderBy(t => t);
		Assert.Equal(new[] { "オープニング", "ストーリー進行で開放" }, movies);
		// The open movie plays and ends; the locked one does not start.
		var scene = UnityEngine.Object.FindObjectOfType<LibraryMovieSceneState>();
		// The player is read once, so every status check afterwards reads the same object.
		CriMana.Player player = scene.movieTexture.player;
		UnityEngine.Object.FindObjectsOfType<MovieListItem>().Single(i => i.lblName.text == "ストーリー進行で開放").GetComponent<UIButton>().OnClick();
		Engine.Run(5);
		// The locked movie's click leaves the player stopped after five frames.
		Assert.Equal(CriMana.Player.Status.Stop, player.status);
		UnityEngine.Object.FindObjectsOfType<MovieListItem>().Single(i => i.lblName.text == "オープニング").GetComponent<UIButton>().OnClick();
		Assert.True(Engine.RunUntil(() => player.status == CriMana.Player.Status.Playing));
		// The open movie plays, then stops, and its texture ends with alpha 0.
		Assert.True(Engine.RunUntil(() => player.status == CriMana.Player.Status.Stop));
		Assert.Equal(0f, scene.movieTexture.GetComponent<UITexture>().alpha);
	}

	[Fact]
	public void EachLibraryListShowsThePlayersGuideAndOpensAndClosesADetail()
	{
		Home();
		Menu("OnBtnLibraryUnit", SceneType.LibraryList);
		// Three of the nine units have been seen; the first is opened.
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<UILabel>().Count(l => l.name == "lblNo" && l.text != ""));
		Tap("listItem(Clone): 0");
		Assert.Equal("アルト", Label("lblName"));
		// Its evolution root: the three forms of its group.
		Assert.Equal(new[] { "11", "12", "13" }, UnityEngine.Object.FindObjectOfType<LibraryUnitDetail>().rootUnits.Select(r => r.imgUnit.spriteName));
		Tap("LibraryUnitDetail.OnBackButton");
		// With the detail closed no lblName exists, so Label returns null.
		Assert.Null(Label("lblName"));
		Open("HeaderFooter.OnBackButton", SceneType.Menu);
		Open("MenuSceneState.OnBtnLibrary", SceneType.Library);
		foreach (var (section, name, close) in new[] { ("Monster", "ガルム", "LibraryMonsterDetail.OnBackButton"), ("Acce", "見習いの指輪", "LibraryItemDetail.OnBackButton"),
			("Item", "キュアエイド", "DialogLibraryPopup.OnOkButton"), ("Skill", "スキル1", "LibrarySkillDetail.OnBackButton") }) {
			// Each section opens its list, shows its first row's name, closes with its own handler
			// (the item section uses a popup's OK) and goes back to the library.
			Open("LibrarySceneState.On" + section + "Button", SceneType.LibraryList);
			Tap("listItem(Clone): 0");
			Assert.Equal(name, Label("lblName"));
			Tap(close);
			Assert.Null(Label("lblName"));
			Open("HeaderFooter.OnBackButton", SceneType.Library);
		}
	}

	[Fact]
	public void MenuPagesOpenOneAtATimeAndContactWritesAMail()
	{
		Home();
		Open("HeaderFooter.OnMenuButton", SceneType.Menu);
		Tap("MenuSceneState.OnBtnHelp");
		// The help page opens as a web dialog in the menu scene, with its title label set.
		Assert.Equal("ヘルプ_", Label("lblTitle"));
		// The help page holds the menu's buttons until it is closed.
		Tap("MenuSceneState.OnBtnTerms");
		// Terms tapped while help is open makes no second dialog.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<InfomationWebDialog>());
		Tap("InfomationWebDialog.OnBackButton");
		Tap("MenuSceneState.OnBtnTerms");
		Assert.Equal("利用規約_", Label("lblTitle"));
		// The terms dialog's WebView loads a fixed terms page.
		Assert.Equal("http://studio.example/games/info/terms", UnityEngine.Object.FindObjectOfType<WebView>().Url);
		Tap("InfomationWebDialog.OnBackButton");

		Open("MenuSceneState.OnBtnContact", SceneType.MenuContact);
		Tap("btnContact3");
		// Contact button 3 opens a single mailto URL whose subject and body are escaped with
		// Uri.EscapeDataString, and the body carries the user ID.
		Assert.StartsWith("mailto:support@studio.example?subject=" + Uri.EscapeDataString("引き継ぎに関して") + "&body=", Application.OpenedURLs.Single());
		Assert.Contains(Uri.EscapeDataString("ユーザーID :100001"), Application.OpenedURLs.Single());
		Tap("MenuContactSceneState.BackButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Menu));
		Open("MenuSceneState.OnBtnAdministration", SceneType.Administration);
		// The administration page fills lblValue1 to lblValue3 with level and day values.
		Assert.Equal(new[] { "Lv.1", "1日", "1日" }, Enumerable.Range(1, 3).Select(i => Label("lblValue" + i)));
	}
	#endregion

	#region rules
	[Fact]
	public void BadNicknamesAreRefusedWithTheirMessage()
	{
		Home();
		Menu("OnBtnPlayerInfo", SceneType.MenuPlayerInfo);
		Tap("btnName");
		// Too long a name (11 letters), an emoji, a bracket or angle tag, and two names with
		// reserved words each get their message; a name of only ideographic spaces is refused as
		// empty.
		foreach (var (name, message) in new[] {
			("ABCDEFGHIJK", "10文字以上入力されています。10文字以下で入力してください。"),
			("Bob😀", GameUtility.invalidMes),
			("[b]Bob", GameUtility.invalidMes),
			("<b>Bob", GameUtility.invalidMes),
			("\u3000\u3000", GameUtility.voidMes),
			("運営のBob", GameUtility.invalidMes),
			("ADMIN", GameUtility.invalidMes),
		}) {
			Program.Type("MenuPlayerInfoSceneState.inputName", name);
			Tap("btnNameOk");
			Assert.Equal(message, Label("lblMessage"));
			Tap("Dialog.OnOkButton");
		}
		// The name window closes, and a comment change alone is accepted, so the nickname stays
		// the same on the client and the server.
		Tap("btnNameClose");
		Tap("btnComment");
		Program.Type("MenuPlayerInfoSceneState.inputComment", "Hello");
		Tap("btnCommentOk");
		Tap("Dialog.OnOkButton");
		Assert.True(Engine.RunUntil(() => Label("lblMessage") == "ユーザー情報を変更しました"));
		Tap("Dialog.OnOkButton");
		Assert.Equal("Alice", Label("lblPlayerName"));
		Assert.Equal("Alice", (string)Ask("player/info")["user"]["nickname"]);
	}

	[Fact]
	public void TransferInputIsCheckedAndACodeWorksOnce()
	{
		// Creates an account straight on the server for a valid code, without reaching home; the
		// cases expect that account to be 100001.
		string token = (string)Post(server, "authenticate/create", "{}", "")["token"];
		string code = (string)Post(server, "authenticate/change/show", "{}", token)["code"];
		Tap("TitleSceneState.OnBackupButton");
		// 9999999999 is larger than uint.MaxValue (4294967295), so it fails like a non-digit ID.
		// The last two rows repeat the right ID and code, and the second try fails, so a code
		// works only once.
		foreach (var (id, typed, message) in new[] {
			("", code, "IDが入力されていません。"),
			("100001", "", "引き継ぎコードが入力されていません。"),
			("10000a", code, "IDは数字で入力してください"),
			("9999999999", code, "IDは数字で入力してください"),
			("100001", "ab-12", GameUtility.invalidMes),
			("100002", code, "引き継ぎに失敗しました。\n正しいIDとコードを入力してください。"),
			("100001", code, "引き継ぎが完了しました。"),
			("100001", code, "引き継ぎに失敗しました。\n正しいIDとコードを入力してください。"),
		}) {
			// A completed transfer closes the input window, so it is reopened when it is not
			// shown.
			if (!Shown<AuthenticateInputWindow>()) Tap("TitleSceneState.OnBackupButton");
			Program.Type("AuthenticateInputWindow.inputUserId", id);
			Program.Type("AuthenticateInputWindow.inputCode", typed);
			Tap("AuthenticateInputWindow.OnBtnEntry");
			// Waits for any message, then compares it, so a wrong message fails on the compare
			// rather than the wait.
			Assert.True(Engine.RunUntil(() => Label("lblMessage") != null));
			Assert.Equal(message, Label("lblMessage"));
			Tap("Dialog.OnOkButton");
		}
	}

	[Fact]
	public void FriendRequestsAnswerTheServersFriendErrors()
	{
		Home();
		Open("HeaderFooter.OnFriendButton", SceneType.FriendList);
		foreach (var (status, button, message) in new[] {
			(3, "FriendDetail.OnRegistrationButton", "自分自身には申請できません。"),
			(1, "FriendDetail.OnApprovalButton", "申請情報がありません。"),
		}) {
			// Status 3 with the player's own ID makes an application to oneself; status 1 with
			// 100002 approves a request that does not exist.
			Detail(status == 3 ? 100001u : 100002u, (byte)status);
			Tap(button);
			Tap("Dialog.OnOkButton");
			Assert.True(Engine.RunUntil(() => Label("lblMessage") == message));
			Tap("Dialog.OnOkButton");
		}
		// An unlisted friend error code, here 190, becomes the general failure text with the code
		// appended.
		Assert.Equal("フレンドの処理に失敗しました。\nエラーコード : 190", NetworkErrorCheck.CheckFriendErrorCode(190));
	}

	[Fact]
	public void ResponseStatusBitsAndHeadersAreRead()
	{
		// With bits 28 and 30 both set the result is Maintenance, while bit 30 alone is
		// AppVersionUpdate, so the maintenance bit takes precedence.
		Assert.Equal(NetworkErrorCheck.ErrorType.Maintenance, NetworkErrorCheck.CheckStatusCode("{\"status\":" + ((1 << 28) | (1 << 30)) + "}"));
		Assert.Equal(NetworkErrorCheck.ErrorType.AppVersionUpdate, NetworkErrorCheck.CheckStatusCode("{\"status\":" + (1 << 30) + "}"));
		// Bit 15 with a null error counts as no error. A status of 0 with an error object counts
		// as Error, and so does a body that is not JSON.
		Assert.Equal(NetworkErrorCheck.ErrorType.None, NetworkErrorCheck.CheckStatusCode("{\"status\":" + (1 << 15) + ",\"error\":null}"));
		Assert.Equal(NetworkErrorCheck.ErrorType.Error, NetworkErrorCheck.CheckStatusCode("{\"status\":0,\"error\":{\"code\":102,\"message\":\"\"}}"));
		Assert.Equal(NetworkErrorCheck.ErrorType.Error, NetworkErrorCheck.CheckStatusCode("Bad Gateway"));
		// The status line's code is read from the header, giving 404; with no status key the
		// result is 0.
		Assert.Equal(404, NetworkErrorCheck.CheckHeaderStatus(new System.Collections.Generic.Dictionary<string, string> { ["status"] = "HTTP/1.1 404 Not Found" }));
		Assert.Equal(0, NetworkErrorCheck.CheckHeaderStatus(new System.Collections.Generic.Dictionary<string, string> { ["Content-Type"] = "text/html" }));
	}

	[Fact]
	public void MissionsSplitIntoReachedOngoingAndReceived()
	{
		var m = new UserMission();
		// Mission 1 at 3 of 3 and mission 3 at 0 of 0 count as reached. Mission 2 at 4 of 5 is
		// ongoing with progress 4/5 = 0.8, and mission 4 is already received.
		m.Construct("[{\"mission_id\":1,\"value\":3,\"complete_value\":3},{\"mission_id\":2,\"value\":4,\"complete_value\":5},"
			+ "{\"mission_id\":3,\"value\":0,\"complete_value\":0},{\"mission_id\":4,\"value\":9,\"complete_value\":9,\"is_received\":1}]");
		Func<System.Collections.Generic.List<UserMission.Param>, int[]> ids = l => l.Select(p => p.mission_id).ToArray();
		Assert.Equal(new[] { 1, 3 }, ids(m.GetMissionListWithClear()));
		Assert.Equal(new[] { 2 }, ids(m.GetMissionListWithCharenge()));
		Assert.Equal(0.8f, m.GetMissionListWithCharenge()[0].complete_progress);
		// Mission 2 reaches 5, missions 1 and 3 are received and mission 5 is added at 0 of 1, so
		// reached is [2], ongoing [5] and complete [1, 3, 4].
		m.UpdateMission("[{\"mission_id\":2,\"value\":5}]");
		m.ReceivedRewardMission("[1,3]");
		m.AddNewMission("[{\"mission_id\":5,\"value\":0,\"complete_value\":1}]");
		Assert.Equal(new[] { 2 }, ids(m.GetMissionListWithClear()));
		Assert.Equal(new[] { 5 }, ids(m.GetMissionListWithCharenge()));
		Assert.Equal(new[] { 1, 3, 4 }, ids(m.GetMissionListWithComplete()));
	}

	[Fact]
	public void AMissionOpenedOnceIsNoLongerNewAfterRestart()
	{
		Home();
		Open("MyPageSceneState.OnMissionButton", SceneType.Mission);
		// Reads whether the named row's new icon is shown.
		Func<string, bool> isNew = cell => UnityEngine.Object.FindObjectsOfType<MissionListItem>().Single(i => i.name == cell).newIcon.activeSelf;
		Assert.True(isNew(Cell(1)));
		// Tapping an ongoing row opens its info dialog with the condition text; 20 frames run
		// before it is closed.
		Tap(Cell(1));
		Assert.Equal("ユニットを5体所持する", Label("lblConfirmation"));
		Engine.Run(20);
		Tap("MissionInfoDialog.OnOkButton");
		// Only the opened row loses its new mark; the next row keeps it.
		Assert.False(isNew(Cell(1)));
		Assert.True(isNew(Cell(2)));

		RestartHome();
		Open("MyPageSceneState.OnMissionButton", SceneType.Mission);
		Assert.Equal("仲間を5体集めよう", Label(Cell(1), "lblTitle"));
		// After a restart the same mission is in the same row and is still not marked new, so the
		// opened state outlives the restart.
		Assert.False(isNew(Cell(1)));
	}
	#endregion
}
