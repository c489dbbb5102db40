// Stand-in for the Google Play Games sign-in service (through the Android Native plug-in). Signing in
// gives one local player named after this machine's user; boards keep the scores submitted to them,
// ranked; achievements are kept and shown. Loading fails while the device is offline.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GPConnectionState
{
    STATE_UNCONFIGURED,
    STATE_DISCONNECTED,
    STATE_CONNECTING,
    STATE_CONNECTED
}

public enum GPBoardTimeSpan
{
    TODAY,
    WEEK,
    ALL_TIME
}

public enum GPCollectionType
{
    GLOBAL,
    FRIENDS
}

public class GooglePlayResult
{
    public bool isSuccess;
    public string message;

    public GooglePlayResult(bool success, string message)
    {
        isSuccess = success;
        this.message = message;
    }
}

public class GooglePlayerTemplate
{
    public string name;
    public string playerId;
}

public class GPScore
{
    public long score;
    public int rank;
    public string playerId;
}

public class GPLeaderBoard
{
    public string id;
    internal readonly List<GPScore> Scores = new List<GPScore>();

    /// <summary>The scores of a span and collection ranked from 1; the only player here is the local one,
    /// so each collection holds the same scores.</summary>
    public GPScore GetScore(int rank, GPBoardTimeSpan span, GPCollectionType collection)
    {
        Scores.Sort((a, b) => b.score.CompareTo(a.score));
        for (int i = 0; i < Scores.Count; i++) Scores[i].rank = i + 1;
        return rank >= 1 && rank <= Scores.Count ? Scores[rank - 1] : null;
    }

    public GPScore GetCurrentPlayerScore(GPBoardTimeSpan span, GPCollectionType collection)
    {
        GetScore(0, span, collection);
        return Scores.Find(s => s.playerId == GooglePlayManager.Instance.player.playerId);
    }
}

public class GooglePlayConnection
{
    public static readonly GooglePlayConnection Instance = new GooglePlayConnection();
    public static GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;

    public static event Action ActionPlayerConnected;
    public static event Action ActionPlayerDisconnected;

    static GooglePlayConnection()
    {
        Engine.Cleared += () =>
        {
            state = GPConnectionState.STATE_DISCONNECTED;
            ActionPlayerConnected = null;
            ActionPlayerDisconnected = null;
        };
    }

    /// <summary>
    /// Signs in at once and raises ActionPlayerConnected before returning, with no sign-in screen
    /// and no STATE_CONNECTING step; the real service connects asynchronously and may fail.
    /// </summary>
    public void connect()
    {
        state = GPConnectionState.STATE_CONNECTED;
        GooglePlayManager.Instance.player = new GooglePlayerTemplate { name = Environment.UserName, playerId = "local-" + Environment.UserName };
        Debug.Log("Google Play: signed in as " + GooglePlayManager.Instance.player.name);
        if (ActionPlayerConnected != null) ActionPlayerConnected();
    }

    public void disconnect()
    {
        state = GPConnectionState.STATE_DISCONNECTED;
        Debug.Log("Google Play: signed out");
        if (ActionPlayerDisconnected != null) ActionPlayerDisconnected();
    }
}

public class GooglePlayManager
{
    public static GooglePlayManager Instance = new GooglePlayManager();

    public static event Action<GooglePlayResult> ActionLeaderboardsLoaded;
    public static event Action<GooglePlayResult> ActionScoreRequestReceived;

    public GooglePlayerTemplate player;
    public readonly HashSet<string> UnlockedAchievements = new HashSet<string>();
    public readonly Dictionary<string, int> AchievementSteps = new Dictionary<string, int>();
    readonly Dictionary<string, GPLeaderBoard> Boards = new Dictionary<string, GPLeaderBoard>();

    static GooglePlayManager()
    {
        Engine.Cleared += () =>
        {
            Instance = new GooglePlayManager();
            ActionLeaderboardsLoaded = null;
            ActionScoreRequestReceived = null;
        };
    }

    static GooglePlayResult Answer()
    {
        return Application.internetReachability == NetworkReachability.NotReachable
            ? new GooglePlayResult(false, "Network error: no connection")
            : new GooglePlayResult(true, "Success");
    }

    public void UnlockAchievementById(string id)
    {
        UnlockedAchievements.Add(id);
        Debug.Log("Google Play: achievement unlocked " + id);
    }

    public void IncrementAchievementById(string id, int steps)
    {
        // Steps only add up: with no totals known here, reaching an incremental achievement's
        // total never unlocks it as the service would.
        AchievementSteps.TryGetValue(id, out int done);
        AchievementSteps[id] = done + steps;
    }

    /// <summary>
    /// Writes a log line where the service opens its achievements screen.
    /// </summary>
    public void ShowAchievementsUI()
    {
        Debug.Log("Google Play achievements: " + (UnlockedAchievements.Count == 0 ? "none unlocked" : string.Join(", ", UnlockedAchievements)));
    }

    /// <summary>A board keeps each player's best score.</summary>
    public void SubmitScoreById(string leaderboardId, long score)
    {
        GPScore entry = GetLeaderBoard(leaderboardId).GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
        if (entry != null) entry.score = Math.Max(entry.score, score);
    }

    /// <summary>The board, with an entry (0 until a score comes) for the signed-in player.</summary>
    public GPLeaderBoard GetLeaderBoard(string leaderboardId)
    {
        if (!Boards.TryGetValue(leaderboardId, out GPLeaderBoard board)) Boards[leaderboardId] = board = new GPLeaderBoard { id = leaderboardId };
        if (player != null && !board.Scores.Exists(s => s.playerId == player.playerId)) board.Scores.Add(new GPScore { playerId = player.playerId });
        return board;
    }

    public GooglePlayerTemplate GetPlayerById(string playerId)
    {
        return player != null && player.playerId == playerId ? player : null;
    }

    /// <summary>The service answers on the next frame.</summary>
    public void LoadLeaderBoards()
    {
        World.Answers.Add(() => { if (ActionLeaderboardsLoaded != null) ActionLeaderboardsLoaded(Answer()); });
    }

    public void LoadTopScores(string leaderboardId, GPBoardTimeSpan span, GPCollectionType collection, int maxResults)
    {
        // The board, span, collection and maxResults are ignored and no scores are fetched: the
        // answer depends only on network reachability when it is delivered.
        World.Answers.Add(() => { if (ActionScoreRequestReceived != null) ActionScoreRequestReceived(Answer()); });
    }
}
