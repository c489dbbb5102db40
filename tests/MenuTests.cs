/*
 * Drives the main menu's sign-in panel and leaderboards against the stub play services. The
 * constructor builds the menu and runs one frame for every test. Each test then sets reachability
 * with Online and saved data through PlayerDataManager, and calls LoginLogout, which signs in when
 * signed out and out when signed in, followed by a frame for the result to settle. Board reads a
 * leaderboard back from GooglePlayManager, using the ID that PlayServices gives for an enum value.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
	readonly Scenes.Menu Menu;
	/// <summary>
	/// This is the ID the signed-in account gets in these tests. Saving it as PlayerName marks the
	/// saved data as that player's; without it, sign-in starts the player over, as
	/// AnotherPlayerStartsFromNothing checks.
	/// </summary>
	static readonly string PlayerId = "local-" + System.Environment.UserName;

	public MenuTests()
	{
		Menu = Scenes.BuildMenu();
		Engine.Frame(Frame);
	}

	static GPLeaderBoard Board(PlayServices.LeaderboardId id)
	{
		return GooglePlayManager.Instance.GetLeaderBoard(PlayServices.GetInstance().GetLeaderboardId(id));
	}

	[Fact]
	public void SigningInShowsThePlayerAndSyncsTheScores()
	{
		Online();
		PlayerDataManager.PlayerName = PlayerId;
		PlayerDataManager.XP = 2500;
		// Before sign-in, the logout tip, the achievements button and both leaderboard buttons are
		// hidden.
		Assert.False(Menu.Login.LogoutTip.activeSelf || Menu.Login.AchievementsButton.activeSelf || Menu.Login.ArenaTop.activeSelf || Menu.Login.PlayersTop.activeSelf);

		Menu.Login.LoginLogout();
		Engine.Frame(Frame);

		Assert.Equal(System.Environment.UserName, Menu.Login.PlayerName.text);
		Assert.True(Menu.Login.UserInfo.activeSelf && Menu.Login.AchievementsButton.activeSelf && Menu.Login.LogoutTip.activeSelf);
		Assert.False(Menu.Login.LoginTip.activeSelf);
		// Sign-in pushes the local 2500 XP to the PlayersTop board and sets the rank icon to 3,
		// which shows the Rank2 sprite.
		Assert.Equal(2500, Board(PlayServices.LeaderboardId.PlayersTop).GetScore(1, GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).score);
		Assert.Equal(3, Menu.Login.Icon.Value);
		Assert.Equal("Rank2", Menu.Login.Icon.GetComponent<UnityEngine.UI.Image>().sprite.name);
		Assert.False(Menu.Loader.activeSelf);

		// A better score on the board comes back down.
		GooglePlayManager.Instance.SubmitScoreById(PlayServices.GetInstance().GetLeaderboardId(PlayServices.LeaderboardId.ArenaTop), 40);
		// The first call signs out and the second signs in again. On that sign-in the board's 40
		// replaces the local arena score, while XP stays at 2500.
		Menu.Login.LoginLogout();
		Engine.Frame(Frame);
		Assert.False(Menu.Login.UserInfo.activeSelf);
		Assert.True(Menu.Login.LoginTip.activeSelf);
		Menu.Login.LoginLogout();
		Engine.Frame(Frame);
		Assert.Equal(40, PlayerDataManager.Arena);
		Assert.Equal(2500, PlayerDataManager.XP);

		// A better local XP goes up while the better arena score on the board still comes down.
		Menu.Login.LoginLogout();
		Engine.Frame(Frame);
		// XP is raised while signed out, so the next sign-in weighs the local 3000 against the
		// board's 2500, and the board's 60 against the local 40.
		PlayerDataManager.XP = 3000;
		GooglePlayManager.Instance.SubmitScoreById(PlayServices.GetInstance().GetLeaderboardId(PlayServices.LeaderboardId.ArenaTop), 60);
		Menu.Login.LoginLogout();
		Engine.Frame(Frame);
		Assert.Equal(3000, Board(PlayServices.LeaderboardId.PlayersTop).GetScore(1, GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).score);
		Assert.Equal(60, PlayerDataManager.Arena);
	}

	[Fact]
	public void AnotherPlayerStartsFromNothing()
	{
		Online();
		// No PlayerName is saved, so the saved data does not belong to the signed-in ID. XP is
		// reset to 0, the name becomes PlayerId and the icon value is 1.
		PlayerDataManager.XP = 2500;

		Menu.Login.LoginLogout();
		Engine.Frame(Frame);

		Assert.Equal(0, PlayerDataManager.XP);
		Assert.Equal(PlayerId, PlayerDataManager.PlayerName);
		Assert.Equal(1, Menu.Login.Icon.Value);
	}

	[Fact]
	public void SigningInOfflineFailsWithAMessage()
	{
		// Online is not called, so sign-in fails with a "Connection required!" message and the
		// connection stays disconnected.
		Menu.Login.LoginLogout();
		Engine.Frame(Frame);

		Assert.Contains(AndroidMessage.Shown, m => m.title == "Connection required!");
		Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.state);
		Assert.False(Menu.Login.UserInfo.activeSelf);
	}

	[Fact]
	public void SavedDataAlteredByHandIsWiped()
	{
		PlayerDataManager.PlayerName = PlayerId;
		PlayerDataManager.XP = 2500;
		string prefs = Path.Combine(Application.persistentDataPath, "prefs.txt");
		// prefs.txt keeps values between tabs. Swapping 2500 for 999999 changes the saved XP on
		// disk without going through PlayerDataManager.
		File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("\t2500\t", "\t999999\t"));
		Online();
		// The menu is hidden and shown again, as the shop does, before the check.
		Menu.Login.gameObject.SetActive(false);
		Menu.Login.gameObject.SetActive(true);

		Menu.Login.LoginLogout();
		Engine.Frame(Frame);

		// The check shows this message in the box, logs exactly one Cheating analytics event and
		// wipes XP to 0.
		Assert.Equal("Cheating detected! Have fun!", Menu.MessageBox.Message.text);
		Assert.Single(Log, l => l.StartsWith("Analytics event Misc Cheating"));
		Assert.True(Menu.MessageBox.Box.activeSelf);
		Assert.Equal(0, PlayerDataManager.XP);
	}

	[Fact]
	public void AchievementsAreShownToTheSignedInPlayer()
	{
		Online();
		Menu.Login.LoginLogout();
		Engine.Frame(Frame);
		// An unlock made while signed in is then listed in the log by ShowAchievements.
		Achievement_Unlocker.GetInstance().UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_break_it);

		Menu.Login.ShowAchievements();

		Assert.Contains("Google Play achievements: CgkIzd2EAIQAQ", Log);
	}

	[Fact]
	public void LeaderboardsListTheTopScores()
	{
		Online();
		PlayerDataManager.PlayerName = PlayerId;
		PlayerDataManager.XP = 2500;
		Menu.Login.LoginLogout();
		Engine.Frame(Frame);

		Menu.Leaderboard.UpdatePlayersLeaderboard();
		Engine.Frame(Frame);

		// Each row is a child of the leaderboard object carrying a GPGRow. The first holds the
		// player at place 1 with 2500 and rank icon 3; the second is a placeholder with only its
		// position filled.
		GPGRow first = Menu.Leaderboard.transform.GetChild(0).GetComponent<GPGRow>();
		GPGRow second = Menu.Leaderboard.transform.GetChild(1).GetComponent<GPGRow>();
		// In the stub, GameObject.Find matches only active objects, here by a path from the root
		// UI object.
		Assert.True(GameObject.Find("UI/GPGInfo/GPGInfo").activeInHierarchy);
		Assert.True(Menu.Leaderboard.TopPlayersTitle.activeSelf);
		Assert.Equal(new[] { "1.", System.Environment.UserName, "2500" }, new[] { first.Position.text, first.Name.text, first.Score.text });
		Assert.Equal(3, first.Rank.Value);
		Assert.Equal(Color.white, first.Name.color);
		Assert.Equal(new[] { "2.", string.Empty, string.Empty }, new[] { second.Position.text, second.Name.text, second.Score.text });

		// The arena table shows no ranks; the time span and group buttons reload it.
		Menu.Leaderboard.UpdateArenaLeaderboard();
		Engine.Frame(Frame);
		// The same row objects are reused: the arena table sets the rank icon to 0, and the score
		// shows 0.
		Assert.Equal(0, first.Rank.Value);
		Assert.Equal("0", first.Score.text);
		// Choosing week and friends makes those two buttons non-interactable while Today and
		// Global stay clickable, and the next frame reloads the table.
		Menu.Leaderboard.SetWeek();
		Menu.Leaderboard.SetFriends();
		Engine.Frame(Frame);
		Assert.False(Menu.Leaderboard.Week.interactable || Menu.Leaderboard.Friends.interactable);
		Assert.True(Menu.Leaderboard.Today.interactable && Menu.Leaderboard.Global.interactable);
		Assert.True(Menu.Leaderboard.TopArenaTitle.activeSelf);
		Assert.False(Menu.Loader.activeSelf);
	}

	[Fact]
	public void LeaderboardsOfflineDisconnect()
	{
		Online();
		Menu.Login.LoginLogout();
		Engine.Frame(Frame);
		// Connectivity drops after a successful sign-in, so the next update fails with a "Network
		// problem" message and a disconnect.
		Application.internetReachability = NetworkReachability.NotReachable;

		Menu.Leaderboard.UpdatePlayersLeaderboard();
		Engine.Frame(Frame);

		Assert.Equal("Network problem", AndroidMessage.Shown[AndroidMessage.Shown.Count - 1].title);
		Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.state);
		// GameObject.Find skips inactive objects, so the hidden panel is reached through
		// Transform.FindChild, which finds inactive children too.
		Assert.False(GameObject.Find("UI").transform.FindChild("GPGInfo/GPGInfo").gameObject.activeSelf);
	}
}
