using UnityEngine;

public class StatisticsManager : Singleton<StatisticsManager>
{
	public int Shots;
	public int Hits;
	public int Kills;
	public int HeadShots;
	public int ArmShots;
	public int LegShots;

	public float time;

	public int PlayerLevel
	{
		get
		{
			return GetLevelByXP(PlayerDataManager.XP);
		}
	}

	/// <summary>
	/// One level for every 1000 XP, starting at level 1.
	/// </summary>
	public int GetLevelByXP(int xp)
	{
		return xp / 1000 + 1;
	}

	void Update()
	{
		time += Time.deltaTime;
	}
}
