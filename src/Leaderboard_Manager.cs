/*
 * Drives a leaderboard table of GPGRow children for two boards, the players top and the arena top,
 * filtered by a time span and a friends or global group. The filter buttons store their choice and
 * reload whichever board's title is active. A reload blanks the table and shows the loader. It
 * then subscribes a one-shot handler to GooglePlayManager.ActionScoreRequestReceived and asks for
 * as many top scores as there are rows. The handler unsubscribes itself and hides the loader, then
 * either fills the rows from the cached board or reports the error and logs out.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Leaderboard_Manager : MonoBehaviour {

	public GameObject TopPlayersTitle;
	public GameObject TopArenaTitle;

	public Button Today;
	public Button Week;
	public Button AllTime;

	public Button Friends;
	public Button Global;

	GPLeaderBoard Data;
	GPScore Entry;

	GPCollectionType Group;
	
	const string TAG = "Leaderboard_Manager ";
	
	/// <summary>
	/// Rows holds one entry per child. Colors holds three per row (position, name, score), and
	/// GetComponents fills both together.
	/// </summary>
	List<GPGRow> Rows = new List<GPGRow>();
	List<SetUIColor> Colors = new List<SetUIColor>();

	GPBoardTimeSpan TimeSpan = GPBoardTimeSpan.ALL_TIME;

	void GetComponents() {

		// Each child must carry a GPGRow whose Position, Name and Score are already bound, which
		// GPGRow.Awake does by child name.
		foreach(Transform child in transform )
		{
			var row = child.GetComponent<GPGRow>();
			Rows.Add(row);
			Colors.Add(row.Position.gameObject.GetComponent<SetUIColor>());
			Colors.Add(row.Name.gameObject.GetComponent<SetUIColor>());
			Colors.Add(row.Score.gameObject.GetComponent<SetUIColor>());
		}
	}

	void ResetTable() {

		PlayServices.GetInstance().ShowLoader("Loading...");
		
		// Components are gathered lazily, on the first reset only.
		if(Rows.Count == 0 || Colors.Count == 0) GetComponents();

		for(int i=0; i<Colors.Count; ++i)
			Colors[i].UpdateUIColor();


		// Rows are blanked with their rank label and a score of -1, so old names and scores vanish
		// while loading.
		for(int i=0; i<Rows.Count; ++i)
			Rows[i].SetRow( (i+1).ToString() + ".", string.Empty, -1, false);

	}

	public void UpdatePlayersLeaderboard()
	{
		GameObject.Find("UI").transform.FindChild("GPGInfo").gameObject.SetActive(true);
		GameObject.Find("UI").transform.FindChild("GPGInfo/GPGInfo").gameObject.SetActive(true);

		ResetTable ();

		TopPlayersTitle.SetActive (true);
		TopArenaTitle.SetActive (false);

		GooglePlayManager.ActionScoreRequestReceived += OnPlayersLeaderBoardsLoaded;
		// Requests exactly Rows.Count entries, matching the rows FillTable writes.
		GooglePlayManager.Instance.LoadTopScores(PlayServices.GetInstance().GetLeaderboardId(PlayServices.LeaderboardId.PlayersTop), TimeSpan, Group, Rows.Count);
	}

	public void UpdateArenaLeaderboard()
	{
		GameObject.Find("UI").transform.FindChild("GPGInfo").gameObject.SetActive(true);
		GameObject.Find("UI").transform.FindChild("GPGInfo/GPGInfo").gameObject.SetActive(true);

		ResetTable ();

		TopPlayersTitle.SetActive (false);
		TopArenaTitle.SetActive (true);

		GooglePlayManager.ActionScoreRequestReceived += OnArenaLeaderBoardsLoaded;
		GooglePlayManager.Instance.LoadTopScores(PlayServices.GetInstance().GetLeaderboardId(PlayServices.LeaderboardId.ArenaTop), TimeSpan, Group, Rows.Count);
	}

	void ErrorLoading(string errormessage) {

		Debug.Log (TAG + "Error loading");
		
		if(Application.internetReachability == NetworkReachability.NotReachable)
			AndroidMessage.Create("Network problem", "Internet connection required to use Google Play Services");
		else
			AndroidMessage.Create("Error loading leaderboard", errormessage + "\n\nYou will be disconneted");

		PlayServices.GetInstance().Logout ();
		// After the logout, hides the parent object, closing the whole leaderboard panel.
		transform.parent.gameObject.SetActive (false);
	}

	void FillTable(PlayServices.LeaderboardId id)
	{
		Data = GooglePlayManager.Instance.GetLeaderBoard(PlayServices.GetInstance().GetLeaderboardId(id));
		
		// This is the player's own rank for the same span and group. It stays 0 when the player
		// has no entry, and no row position matches 0.
		Entry = Data.GetCurrentPlayerScore(TimeSpan, Group);
		
		int local_rank = 0;
		long score = 0;
		if(Entry != null)
		{
			local_rank = Entry.rank;
			score = Entry.score;
		}
		
		for(int i=0; i<Rows.Count; ++i)
		{
			// Ranks are 1-based, so row i shows rank i+1. Rows with no entry keep the blank text
			// from ResetTable.
			Entry = Data.GetScore(i+1, TimeSpan, Group);
			
			if(Entry != null)
			{
				// The player's own row is drawn in white.
				if(i+1 == local_rank)
				{
					Rows[i].Name.color = Color.white;
					Rows[i].Score.color = Color.white;
					Rows[i].Position.color = Color.white;
				}
				
				// Only the players board shows a rank icon, since its score is read as XP.
				Rows[i].SetRow( (i+1).ToString() + ".", GooglePlayManager.Instance.GetPlayerById(Entry.playerId).name,
				               (int)Entry.score, id == PlayServices.LeaderboardId.PlayersTop);
			
			
			}
		}
		
		// When the player ranks below the table, the last row is replaced by the player's own
		// entry. For example, with 10 rows and rank 25, row ten reads "25." with the player's name
		// and score.
		if(local_rank > Rows.Count && local_rank != 0) 
		{
			Rows[Rows.Count-1].Name.color = Color.white;
			Rows[Rows.Count-1].Score.color = Color.white;
			Rows[Rows.Count-1].Position.color = Color.white;
			
			Rows[Rows.Count-1].SetRow(local_rank.ToString() + ".", GooglePlayManager.Instance.player.name, 
			                          (int)score, id == PlayServices.LeaderboardId.PlayersTop);
		}

	}

	#region On Loaded Callbacks

	void OnArenaLeaderBoardsLoaded(GooglePlayResult result)
	{
		Debug.Log (TAG + "Arena Top loaded");
		
		// Unsubscribing first keeps this handler from also running on a later request for the
		// other board.
		GooglePlayManager.ActionScoreRequestReceived -= OnArenaLeaderBoardsLoaded;
		PlayServices.GetInstance().HideLoader();

		if(result.isSuccess) 
		{
			FillTable(PlayServices.LeaderboardId.ArenaTop);
			
		} 
		else 
		{
			ErrorLoading(result.message);
					
		}
	}

	void OnPlayersLeaderBoardsLoaded(GooglePlayResult result)
	{
		Debug.Log (TAG + "Players Top loaded");
		
		GooglePlayManager.ActionScoreRequestReceived -= OnPlayersLeaderBoardsLoaded;
		PlayServices.GetInstance().HideLoader();
		
		if(result.isSuccess)
		{

			FillTable(PlayServices.LeaderboardId.PlayersTop);

		}
		else
		{
			ErrorLoading(result.message);
		}
	}

	#endregion


	public void SetToday()
	{
		TimeSpan = GPBoardTimeSpan.TODAY;

		Today.interactable = false;
		Week.interactable = true;
		AllTime.interactable = true;
		
		UpdateCurrentLeaderboard ();
	}

	public void SetWeek()
	{
		TimeSpan = GPBoardTimeSpan.WEEK;

		UpdateCurrentLeaderboard ();

		Today.interactable = true;
		Week.interactable = false;
		AllTime.interactable = true;

	}

	public void SetAllTime()
	{
		TimeSpan = GPBoardTimeSpan.ALL_TIME;
		
		Today.interactable = true;
		Week.interactable = true;
		AllTime.interactable = false;
		
		UpdateCurrentLeaderboard ();

	}

	public void SetFriends()
	{
		Group = GPCollectionType.FRIENDS;

		Friends.interactable = false;
		Global.interactable = true;

		UpdateCurrentLeaderboard ();
	}

	public void SetAllUsers()
	{
		Group = GPCollectionType.GLOBAL;
		
		Friends.interactable = true;
		Global.interactable = false;
		
		UpdateCurrentLeaderboard ();
	}

	void UpdateCurrentLeaderboard()
	{
		// Only the board whose title is active reloads; with neither active, a filter change just
		// stores the choice.
		if(TopPlayersTitle.activeSelf) UpdatePlayersLeaderboard ();
		if(TopArenaTitle.activeSelf) UpdateArenaLeaderboard ();
	}
}
