/*
 * Binds one leaderboard row to its child Text and RankIcon components by child name, and fills
 * them from a position, a player name and a score.
 */
using UnityEngine;
using UnityEngine.UI;

public class GPGRow : MonoBehaviour {

	public Text			Position;
	public RankIcon		Rank;
	public Text			Name;
	public Text 		Score;

	// Use this for initialization
	void Awake () {
	
		// Children are matched by exact name. A field whose child is absent keeps whatever it
		// already held.
		foreach(Transform child in transform )
		{
			if(child.name == "Position") Position = child.gameObject.GetComponent<Text>();
			if(child.name == "Rank") Rank = child.gameObject.GetComponent<RankIcon>();
			if(child.name == "Name") Name = child.gameObject.GetComponent<Text>();
			if(child.name == "Score") Score = child.gameObject.GetComponent<Text>();
		}
	}

	public void SetRow(string position, string name, int score, bool showrank)
	{
		Position.text = position;
		Name.text = name;

		// A negative score, as ResetTable passes, shows an empty score. With showrank, the icon
		// level is derived from the score read as XP; otherwise it is 0.
		Score.text = score < 0? string.Empty : score.ToString();
		Rank.Value = showrank? StatisticsManager.GetInstance().GetLevelByXP(score) : 0;
	}
}
