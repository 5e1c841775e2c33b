// Stand-in for the Android Native plugin's Google Play games services (not its code): the device's player is signed
// in as a local player (id "me", name "Me"); achievements and leaderboards are kept in memory; the leaderboard ids
// (the plugin's settings) and friends' scores come only from the host. Boards hold the local player and the friends
// only, so every collection and time span reads the same scores.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum GPBoardTimeSpan { ALL_TIME, WEEK, TODAY }
public enum GPCollectionType { GLOBAL, FRIENDS }
public enum GPAchievementState { STATE_UNLOCKED, STATE_REVEALED, STATE_HIDDEN }

public class GooglePlayConnectionResult
{
    public readonly bool IsSuccess;
    public readonly int code; // 0: SUCCESS
    public GooglePlayConnectionResult(bool isSuccess, int code) { IsSuccess = isSuccess; this.code = code; }
}

public class GooglePlayResult
{
    public readonly bool isSuccess;
    public readonly int response; // 0: STATUS_OK, 1: STATUS_INTERNAL_ERROR
    public readonly string message;
    public GooglePlayResult(bool isSuccess, string message) { this.isSuccess = isSuccess; response = isSuccess ? 0 : 1; this.message = message; }
}

public class GP_AchievementResult : GooglePlayResult
{
    public readonly string achievementId;
    public GP_AchievementResult(string achievementId, bool isSuccess, string message) : base(isSuccess, message) { this.achievementId = achievementId; }
}

public class GP_LeaderboardResult : GooglePlayResult
{
    public readonly GPLeaderBoard Leaderboard;
    public GP_LeaderboardResult(GPLeaderBoard leaderboard, bool isSuccess, string message) : base(isSuccess, message) { Leaderboard = leaderboard; }
}

public class GooglePlayerTemplate
{
    public readonly string playerId;
    public readonly string name;
    public GooglePlayerTemplate(string playerId, string name) { this.playerId = playerId; this.name = name; }
}

public class GPAchievement
{
    public readonly string Id;
    public readonly string Name;
    public GPAchievementState State = GPAchievementState.STATE_REVEALED;
    public GPAchievement(string id, string name) { Id = id; Name = name; }
}

public class GPScore
{
    public readonly long LongScore;
    public readonly int rank; // from 1
    public readonly string playerId;
    public string PlayerId => playerId;
    public GPScore(string playerId, long score, int rank) { this.playerId = playerId; LongScore = score; this.rank = rank; }
}

public class GPLeaderBoard
{
    public readonly string Id;
    public GPLeaderBoard(string id) { Id = id; }

    public GPScore GetCurrentPlayerScore(GPBoardTimeSpan timeSpan, GPCollectionType collection) =>
        GooglePlayManager.RankedScores(Id).First(s => s.playerId == GooglePlayManager.LocalPlayerId);

    public GPScore GetScore(int rank, GPBoardTimeSpan timeSpan, GPCollectionType collection)
    {
        List<GPScore> ranked = GooglePlayManager.RankedScores(Id);
        return rank >= 1 && rank <= ranked.Count ? ranked[rank - 1] : null;
    }
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;
    public static event Action ActionPlayerDisconnected;

    private bool connecting;
    public bool IsConnected { get; private set; }

    public void connect()
    {
        if (IsConnected || connecting)
            return;
        connecting = true;
        AnswerNextFrame(() =>
        {
            connecting = false;
            IsConnected = true;
            Debug.Log("Google Play: signed in as " + GooglePlayManager.LocalPlayerName);
            ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult(true, 0));
        });
    }

    internal void SignOut()
    {
        if (!IsConnected)
            return;
        IsConnected = false;
        Debug.Log("Google Play: signed out");
        ActionPlayerDisconnected?.Invoke();
    }

    internal static void ResetState()
    {
        ActionConnectionResultReceived = null;
        ActionPlayerDisconnected = null;
        ForgetInstance();
    }
}

public class GooglePlusAPI : SA_Singleton<GooglePlusAPI>
{
    public void ClearDefaultAccount() => GooglePlayConnection.Instance.SignOut();
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    // host-side: the local player
    public const string LocalPlayerId = "me";
    public const string LocalPlayerName = "Me";

    // host-side: the leaderboard ids, given by the host as the plugin's settings would be
    public static readonly List<string> LeaderboardIds = new List<string>();

    // The service's side: each board's best score per player id, and the friends known by id.
    private static readonly Dictionary<string, Dictionary<string, long>> bestScores = new Dictionary<string, Dictionary<string, long>>();
    private static readonly Dictionary<string, GooglePlayerTemplate> friends = new Dictionary<string, GooglePlayerTemplate>();
    private static readonly GooglePlayerTemplate localPlayer = new GooglePlayerTemplate(LocalPlayerId, LocalPlayerName);
    private static readonly List<string> shownUI = new List<string>();

    // host-side: the Google Play screens shown ("achievements", "leaderboards"), in order
    public static IReadOnlyList<string> ShownUI => shownUI;

    public static event Action<GP_LeaderboardResult> ActionScoreSubmited;
    public static event Action<GooglePlayResult> ActionLeaderboardsLoaded;
    public static event Action<GooglePlayResult> ActionAchievementsLoaded;
    public static event Action<GooglePlayResult> ActionScoresListLoaded;
    public static event Action<GP_AchievementResult> ActionAchievementUpdated;

    public readonly Dictionary<string, GPLeaderBoard> leaderBoards = new Dictionary<string, GPLeaderBoard>();
    public readonly Dictionary<string, GPAchievement> achievements = new Dictionary<string, GPAchievement>();

    // host-side: a friend's score on a board (the board keeps each player's best)
    public static void AddFriendScore(string leaderboardId, string playerId, string playerName, long score)
    {
        if (playerId == LocalPlayerId)
            throw new ArgumentException("\"" + LocalPlayerId + "\" is the local player, not a friend", nameof(playerId));
        friends[playerId] = new GooglePlayerTemplate(playerId, playerName);
        KeepBest(leaderboardId, playerId, score);
    }

    public void SubmitScoreById(string leaderboardId, long score)
    {
        bool known = LeaderboardIds.Contains(leaderboardId);
        if (known)
            KeepBest(leaderboardId, LocalPlayerId, score);
        Debug.Log("Google Play: score " + score + " submitted to " + leaderboardId + (known ? "" : " (unknown leaderboard)"));
        ActionScoreSubmited?.Invoke(new GP_LeaderboardResult(GetLeaderBoard(leaderboardId) ?? new GPLeaderBoard(leaderboardId),
            known, known ? "Score submitted" : "Unknown leaderboard: " + leaderboardId));
    }

    public void LoadLeaderBoards() => AnswerNextFrame(() =>
    {
        foreach (string stale in leaderBoards.Keys.Where(id => !LeaderboardIds.Contains(id)).ToList())
            leaderBoards.Remove(stale);
        foreach (string id in LeaderboardIds)
            if (!leaderBoards.ContainsKey(id))
                leaderBoards.Add(id, new GPLeaderBoard(id));
        ActionLeaderboardsLoaded?.Invoke(new GooglePlayResult(true, "Leaderboards loaded"));
    });

    public void LoadPlayerCenteredScores(string leaderboardId, GPBoardTimeSpan timeSpan, GPCollectionType collection, int maxResults) => AnswerNextFrame(() =>
    {
        bool known = LeaderboardIds.Contains(leaderboardId);
        if (known && !leaderBoards.ContainsKey(leaderboardId))
            leaderBoards.Add(leaderboardId, new GPLeaderBoard(leaderboardId));
        ActionScoresListLoaded?.Invoke(new GooglePlayResult(known, known ? "Scores loaded" : "Unknown leaderboard: " + leaderboardId));
    });

    public GPLeaderBoard GetLeaderBoard(string leaderboardId) =>
        leaderboardId != null && leaderBoards.TryGetValue(leaderboardId, out GPLeaderBoard board) ? board : null;

    public void LoadAchievements() =>
        AnswerNextFrame(() => ActionAchievementsLoaded?.Invoke(new GooglePlayResult(true, "Achievements loaded")));

    public GPAchievement GetAchievement(string achievementId) =>
        achievementId != null && achievements.TryGetValue(achievementId, out GPAchievement achievement) ? achievement : null;

    public void UnlockAchievementById(string achievementId)
    {
        GPAchievement achievement = GetAchievement(achievementId);
        if (achievement == null)
            achievements.Add(achievementId, achievement = new GPAchievement(achievementId, achievementId));
        achievement.State = GPAchievementState.STATE_UNLOCKED;
        Debug.Log("Google Play: achievement unlocked: " + achievementId);
        ActionAchievementUpdated?.Invoke(new GP_AchievementResult(achievementId, true, "Achievement unlocked"));
    }

    public GooglePlayerTemplate GetPlayerById(string playerId) =>
        playerId == LocalPlayerId ? localPlayer : playerId != null && friends.TryGetValue(playerId, out GooglePlayerTemplate p) ? p : null;

    public void ShowAchievementsUI()
    {
        shownUI.Add("achievements");
        int unlocked = achievements.Values.Count(a => a.State == GPAchievementState.STATE_UNLOCKED);
        Debug.Log("Google Play: achievements screen (" + unlocked + " of " + achievements.Count + " unlocked)");
    }

    public void ShowLeaderBoardsUI()
    {
        shownUI.Add("leaderboards");
        Debug.Log("Google Play: leaderboards screen (" + string.Join(", ", LeaderboardIds) + ")");
    }

    // The board's scores, the local player's (0 before any submission) among them, best first;
    // ties keep the local player first, then friends in the order they were added.
    internal static List<GPScore> RankedScores(string leaderboardId)
    {
        bestScores.TryGetValue(leaderboardId, out Dictionary<string, long> board);
        long mine = 0;
        board?.TryGetValue(LocalPlayerId, out mine);
        List<KeyValuePair<string, long>> entries = new List<KeyValuePair<string, long>> { new KeyValuePair<string, long>(LocalPlayerId, mine) };
        if (board != null)
            entries.AddRange(board.Where(p => p.Key != LocalPlayerId));
        return entries.OrderByDescending(p => p.Value).Select((p, i) => new GPScore(p.Key, p.Value, i + 1)).ToList();
    }

    private static void KeepBest(string leaderboardId, string playerId, long score)
    {
        if (!bestScores.TryGetValue(leaderboardId, out Dictionary<string, long> board))
            bestScores.Add(leaderboardId, board = new Dictionary<string, long>());
        if (!board.TryGetValue(playerId, out long best) || score > best)
            board[playerId] = score;
    }

    internal static void ResetState()
    {
        LeaderboardIds.Clear();
        bestScores.Clear();
        friends.Clear();
        shownUI.Clear();
        ActionScoreSubmited = null;
        ActionLeaderboardsLoaded = null;
        ActionAchievementsLoaded = null;
        ActionScoresListLoaded = null;
        ActionAchievementUpdated = null;
        ForgetInstance();
    }
}
