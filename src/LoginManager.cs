/*
 * Keeps the Google Play panel in step with the connection and reconciles locally saved progress
 * with the leaderboards. On enable it hooks the anti-cheat alteration event, the connection events
 * and PlayerDataManager.UpdatePlayer, and OnDisable removes the same handlers. If the player is
 * already connected and online, OnEnable runs Connected directly. Connected shows the signed-in
 * controls, resets local data when the account differs from the stored one, and loads the
 * leaderboards. OnLeaderBoardsLoaded then compares remote and local scores, posts the higher ones
 * and writes them back to PlayerDataManager. A failed load logs out, and a disconnect hides the
 * signed-in controls.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class LoginManager : MonoBehaviour {

	public GameObject AchievementsButton;
	public GameObject ArenaTop;
	public GameObject PlayersTop;
	public GameObject UserInfo;
	public GameObject Leaderboard;

	[Space(10f)]
	public GameObject LoginTip;
	public GameObject LogoutTip;

	public RankIcon Icon;

	public Text PlayerName;

	public UpdatePanelSize SizeUpdater;

	/// <summary>
	/// Remote all-time global scores read in OnLeaderBoardsLoaded, then raised to the local values
	/// when those are higher.
	/// </summary>
	int PlayerScore;
	int ArenaScore;

	#region Unity

	void OnEnable() {

		ObscuredPrefs.onAlterationDetected += Cheater;

		UserInfo.SetActive (false);

		StatisticsManager.GetInstance().time = 0;
		
		
		PlayServices.GetInstance().HideLoader();
	
		
		GooglePlayConnection.ActionPlayerConnected += Connected;
		GooglePlayConnection.ActionPlayerDisconnected += Disconnected;

		PlayerDataManager.UpdatePlayer += UpdatePlayer;

		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED && Application.internetReachability != NetworkReachability.NotReachable ) Connected ();
	}

	void Cheater() {

		PlayServices.GetInstance().AnalyticsSendEvent("Misc", "Cheating");
		MessageBox.GetInstance().ShowMessage ("Cheating detected! Have fun!");
		PlayerDataManager.Exterminatus ();
	}

	void OnDisable() {


		GooglePlayConnection.ActionPlayerConnected -= Connected;
		GooglePlayConnection.ActionPlayerDisconnected -= Disconnected;
		// Also drops the leaderboard handler in case Connected added it and the load has not
		// answered yet.
		GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded;
		
		PlayerDataManager.UpdatePlayer -= UpdatePlayer;

		ObscuredPrefs.onAlterationDetected -= Cheater;
	}

	#endregion

	void UpdatePlayer() {
	}
	
	#region UI calls

	public void LoginLogout() {
		PlayServices.GetInstance().LoginLogout ();
	}

	public void ShowAchievements() {
		PlayServices.GetInstance().ShowAchievements();
	}

	#endregion

	#region GPGS Callbacks

	void Connected() {

		if(LoginTip != null) LoginTip.SetActive (false);
		if(LogoutTip != null) LogoutTip.SetActive (true);
		if(PlayerName != null) PlayerName.text = GooglePlayManager.Instance.player.name;

		// PlayerName is compared with the Google player id. On a mismatch, Exterminatus runs
		// before the new id is stored, so the stored id ends up being the current account's.
		if(PlayerDataManager.PlayerName != GooglePlayManager.Instance.player.playerId)
		{
			PlayerDataManager.Exterminatus();
			PlayerDataManager.PlayerName = GooglePlayManager.Instance.player.playerId;
		}
		
		
		PlayServices.GetInstance().ShowLoader("Receiving player data...");

		// Subscribed before LoadLeaderBoards, so a reply raised during that call is still handled;
		// the handler removes itself.
		GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;
		
		GooglePlayManager.Instance.LoadLeaderBoards ();


		if(AchievementsButton != null) AchievementsButton.SetActive (true);
		if(ArenaTop != null) ArenaTop.SetActive (true);
		if(PlayersTop != null) PlayersTop.SetActive (true);
		if(UserInfo != null) UserInfo.SetActive (true);
		if(SizeUpdater != null) SizeUpdater.SetTransform ();
		

	}

	void Disconnected() {

		if(AchievementsButton != null) AchievementsButton.SetActive (false);
		if(ArenaTop != null) ArenaTop.SetActive (false);
		if(PlayersTop != null) PlayersTop.SetActive (false);
		if(UserInfo != null) UserInfo.SetActive (false);
		if(Leaderboard != null) Leaderboard.SetActive (false);
		if(LoginTip != null) LoginTip.SetActive (true);
		if(LogoutTip != null) LogoutTip.SetActive (false);


	}

	void OnLeaderBoardsLoaded(GooglePlayResult result) {

		PlayServices.GetInstance().HideLoader();
		GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded;

		if(result.isSuccess)
		{

			GPLeaderBoard Players = GooglePlayManager.Instance.GetLeaderBoard(PlayServices.GetInstance().GetLeaderboardId(PlayServices.LeaderboardId.PlayersTop));
			GPLeaderBoard Arena = GooglePlayManager.Instance.GetLeaderBoard(PlayServices.GetInstance().GetLeaderboardId(PlayServices.LeaderboardId.ArenaTop));

			PlayerScore = 0;
			ArenaScore = 0;

			// The all-time global score is used whatever filters the leaderboard view has chosen.
			PlayerScore = (int)Players.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).score;
			ArenaScore = (int)Arena.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).score;

			//Post a dummy score of 0 to both boards so a new user does not get a 'dash' as his score.
			PlayServices.GetInstance().PostScore(0, PlayServices.LeaderboardId.PlayersTop);
			PlayServices.GetInstance().PostScore(0, PlayServices.LeaderboardId.ArenaTop);

			Debug.Log(PlayerDataManager.XP);
			Debug.Log(PlayerScore);

			// If either local value is higher, both boards get the per-board maximum. For example,
			// local XP 500 over remote 300 and local arena 2 under remote 5 posts 500 and 5 and
			// stores both locally. Otherwise the remote values overwrite the local data.
			if(PlayerDataManager.XP > PlayerScore || PlayerDataManager.Arena > ArenaScore)
			{
				PlayerScore = Mathf.Max(PlayerDataManager.XP, PlayerScore);
				ArenaScore = Mathf.Max(PlayerDataManager.Arena, ArenaScore);

				PlayServices.GetInstance().PostScore(PlayerScore, PlayServices.LeaderboardId.PlayersTop);
				PlayServices.GetInstance().PostScore(ArenaScore, PlayServices.LeaderboardId.ArenaTop);
				if(Icon != null) Icon.Value = StatisticsManager.GetInstance().GetLevelByXP(PlayerScore);

				PlayerDataManager.XP = PlayerScore;
				PlayerDataManager.Arena = ArenaScore;
			}
			else
			{
				if(Icon != null) Icon.Value = StatisticsManager.GetInstance().GetLevelByXP(PlayerScore);

				PlayerDataManager.XP = PlayerScore;
				PlayerDataManager.Arena = ArenaScore;
			}
		}
		else
		{
			// Any failed load is reported as a network problem and ends the session through
			// Logout.
			AndroidMessage.Create ("Connection required!", "Network connection required to use Google Play Games service in this game.");
			PlayServices.GetInstance().Logout();
		}
	}

	#endregion
}
