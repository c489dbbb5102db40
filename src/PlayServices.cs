using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Google Play Games: the ids of the achievements and leaderboards, sign-in, scores, and the loader shown
/// while the service works.
/// </summary>
public class PlayServices : Singleton<PlayServices>
{
	public enum LeaderboardId
	{
		PlayersTop,
		ArenaTop
	}

	public GameObject Loader;
	public Text LoaderText;

	public List<XmlNode> resources = new List<XmlNode>();

	protected override void InitOnAwake()
	{
		XmlDocument ids = new XmlDocument();
		ids.LoadXml((Resources.Load("GooglePlayIds") as TextAsset).text);

		resources.Clear();
		foreach (XmlNode node in ids.DocumentElement.SelectNodes("string"))
		{
			resources.Add(node);
		}
	}

	public string GetLeaderboardId(LeaderboardId id)
	{
		XmlNode Parser = resources.Find(delegate(XmlNode query) { return query.Attributes["name"].Value.Contains(id.ToString()); });

		return Parser == null ? null : Parser.InnerText;
	}

	public void ShowLoader(string text)
	{
		LoaderText.text = text;
		Loader.SetActive(true);
	}

	public void HideLoader()
	{
		Loader.SetActive(false);
	}

	public void LoginLogout()
	{
		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{
			Logout();
		}
		else
		{
			GooglePlayConnection.Instance.connect();
		}
	}

	public void Logout()
	{
		GooglePlayConnection.Instance.disconnect();
	}

	public void ShowAchievements()
	{
		GooglePlayManager.Instance.ShowAchievementsUI();
	}

	public void PostScore(int score, LeaderboardId id)
	{
		GooglePlayManager.Instance.SubmitScoreById(GetLeaderboardId(id), score);
	}

	// No analytics service is part of the game, so views and events go to the log.
	public void AnalyticsSendView(string view)
	{
		Debug.Log("Analytics view " + view);
	}

	public void AnalyticsSendEvent(string category, string action, string label = "")
	{
		Debug.Log("Analytics event " + category + " " + action + " " + label);
	}
}
