/*
 * Maps each AchievementList value to a Google Play achievement id and forwards unlock or increment
 * requests to GooglePlayManager. Start builds AllAchievement once by matching enum names against
 * the XML resources held by PlayServices. Every later request looks an entry up there by enum
 * value, so values with no resource are silently ignored. Requests are dropped, not queued, while
 * Google Play is not connected. CheckAllAchievements feeds the current kill total to the three
 * incremental entries.
 */
using UnityEngine;
using System.Xml;
using System;
using System.Collections.Generic;

public class Achievement_Unlocker : Singleton<Achievement_Unlocker> {

	/// <summary>
	/// Filled only by LoadAchievements, with one entry per enum value whose resource was found, in
	/// enum order.
	/// </summary>
	public List<Achievement> AllAchievement = new List<Achievement> ();

	const String TAG = "Achievement_Unlocker ";



	#region internal

	[Serializable]
	public class Achievement {
		
		public AchievementList Name;
		public String ID;	
		public bool Incremental;
		
		
		public Achievement(AchievementList _name, String _id, bool _increment) {
			Name = _name;
			ID = _id;
			Incremental = _increment;
		}
		
		
	}

	#endregion

	public enum AchievementList {

		achievement_headshot = 0,
		achievement_break_it = 1,
		achievement_stay_away = 2,
		achievement_clear_hands = 3,
		
		achievement_speed_run = 4,
		achievement_early_bird = 5,
		
		achievement_killer = 6, 
		achievement_assassin = 7,
		achievement_ironhanded = 8,
		
		achievement_arena_monster = 9,
		achievement_arena_hero = 10,
		achievement_arena_legend = 11,
		
		achievement_arena_survivor = 12,
		achievement_arena_dodger = 13,
		achievement_arena_immortal = 14
	
	}

	/// <summary>
	/// List.Find returns null when no entry has this Name, and UnlockAchievement then does nothing.
	/// </summary>
	Achievement GetAchievement(AchievementList id)
	{
		return AllAchievement.Find( delegate(Achievement query) { return query.Name == id;});
	}

	#region Unity
	
	void Start(){

		LoadAchievements ();
	}

	#endregion



	void LoadAchievements () {
		
		foreach (AchievementList Name in System.Enum.GetValues(typeof (AchievementList))) 
		{
			// The first resource whose name attribute contains the enum name wins, and its inner
			// text becomes the achievement id. For example, any resource with
			// achievement_arena_hero inside its name matches that value.
			XmlNode Resource = PlayServices.GetInstance().resources.Find (delegate(XmlNode query) { return query.Attributes["name"].Value.Contains(Name.ToString());});
			
			if(Resource == null)
			{
				Debug.Log("Unable to find " + Name + " id");
				continue;
			}
			// The kill achievements count kills, so they take steps instead of unlocking at once.
			AllAchievement.Add(new Achievement(Name, Resource.InnerText, Name >= AchievementList.achievement_killer && Name <= AchievementList.achievement_ironhanded));
		}
	}

	public void UnlockAchievement(AchievementList id) {
		Debug.Log (TAG + "Try to unlock" +  id.ToString());

		// Routes to the shared overload with a value of 0, which non-incremental entries do not
		// use.
		UnlockAchievement (id, 0);
	}

	public void UnlockAchievement(AchievementList id, int value) {
		
		if(value != 0) Debug.Log (TAG + "Try to increment" +  id.ToString());

		// Checked before the lookup, so nothing is sent or remembered while disconnected.
		if(GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED) return;
		

		Achievement answer = GetAchievement(id);

		
		if(answer != null)	
		{
			if(answer.Incremental) {

				GooglePlayManager.Instance.IncrementAchievementById(answer.ID, value );
			}
			else 
			{
				GooglePlayManager.Instance.UnlockAchievementById(answer.ID);
			}
		}
	}

	public void CheckAllAchievements() {

		// Each call passes the whole Kills total as the step value for its incremental
		// achievement.
		UnlockAchievement (AchievementList.achievement_killer,StatisticsManager.GetInstance().Kills);
		UnlockAchievement (AchievementList.achievement_assassin,StatisticsManager.GetInstance().Kills);
		UnlockAchievement (AchievementList.achievement_ironhanded,StatisticsManager.GetInstance().Kills);
	}
}
