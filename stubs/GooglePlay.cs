// Stand-in for the Google Play games plug-in: sign-in that always succeeds and a leaderboard
// "server" that keeps the best score sent to each board, printing what the phone would show.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> where T : Singleton<T>, new()
    {
        static T _instance;

        static Singleton()
        {
            Engine.Restarting += () => _instance = null;
        }

        /// <summary>
        /// Created on first use; a new run gets a new one.
        /// </summary>
        public static T Instance
        {
            get { return _instance ?? (_instance = new T()); }
        }

        public static bool IsDestroyed
        {
            get { return false; }
        }
    }
}

public enum GPConnectionState
{
    STATE_UNCONFIGURED,
    STATE_DISCONNECTED,
    STATE_CONNECTING,
    STATE_CONNECTED
}

public class GooglePlayConnectionResult
{
    public bool IsSuccess;
}

public class GooglePlayResult
{
    public bool IsSucceeded;
    public string Message;
}

public class GP_LeaderboardResult : GooglePlayResult
{
}

public class GPLeaderBoard
{
    public string Id;

    /// <summary>
    /// The best score the server holds for this board.
    /// </summary>
    public long BestScore { get; internal set; }
}

public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection>
{
    public static event Action ActionPlayerConnected;
#pragma warning disable CS0414 // never raised: the player stays signed in
    public static event Action ActionPlayerDisconnected;
#pragma warning restore CS0414
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    static GooglePlayConnection()
    {
        Engine.Restarting += () =>
        {
            State = GPConnectionState.STATE_DISCONNECTED;
            ActionPlayerConnected = null;
            ActionPlayerDisconnected = null;
            ActionConnectionResultReceived = null;
        };
    }

    public static GPConnectionState State { get; private set; } = GPConnectionState.STATE_DISCONNECTED;

    /// <summary>
    /// Signs in at once: the connection result first, then ActionPlayerConnected.
    /// </summary>
    public void Connect()
    {
        State = GPConnectionState.STATE_CONNECTED;
        Console.WriteLine("[Google Play] signed in");
        ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult { IsSuccess = true });
        ActionPlayerConnected?.Invoke();
    }
}

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
    public static event Action<GooglePlayResult> ActionLeaderboardsLoaded;
    public static event Action<GP_LeaderboardResult> ActionScoreSubmited;

    static readonly Dictionary<string, GPLeaderBoard> _server = new Dictionary<string, GPLeaderBoard>();
    static bool _loaded;

    static GooglePlayManager()
    {
        Engine.Restarting += () =>
        {
            _server.Clear();
            _loaded = false;
            ActionLeaderboardsLoaded = null;
            ActionScoreSubmited = null;
        };
    }

    static GPLeaderBoard Board(string id)
    {
        if (!_server.TryGetValue(id ?? "", out GPLeaderBoard board))
        {
            board = new GPLeaderBoard { Id = id ?? "" };
            _server[board.Id] = board;
        }
        return board;
    }

    /// <summary>
    /// The list comes a second later, as from the server.
    /// </summary>
    public void LoadLeaderBoards()
    {
        Later.Run(1f, () =>
        {
            _loaded = true;
            ActionLeaderboardsLoaded?.Invoke(new GooglePlayResult { IsSucceeded = true, Message = "leaderboards loaded" });
        });
    }

    /// <summary>
    /// Null until the leaderboards are loaded; then the server's board with that id.
    /// </summary>
    public GPLeaderBoard GetLeaderBoard(string id)
    {
        return _loaded ? Board(id) : null;
    }

    public void SubmitScoreById(string id, long score)
    {
        GPLeaderBoard board = Board(id);
        board.BestScore = Math.Max(board.BestScore, score);
        Console.WriteLine("[Google Play] score " + score + " sent to " + board.Id);
        ActionScoreSubmited?.Invoke(new GP_LeaderboardResult { IsSucceeded = true, Message = "score submitted" });
    }

    public void ShowLeaderBoardsUI()
    {
        if (_server.Count == 0)
        {
            Console.WriteLine("[Google Play] no leaderboards");
        }
        foreach (GPLeaderBoard board in _server.Values)
        {
            Console.WriteLine("[Google Play] leaderboard " + board.Id + ": best " + board.BestScore);
        }
    }
}
