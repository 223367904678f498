/*
 * Connects to Google Play Games and reports the saved best score to one leaderboard. Init starts
 * GPAuthenticate, which subscribes the connection and leaderboard handlers, then either acts at
 * once if already connected or requests a connection. A successful connection result triggers a
 * leaderboard load. Its handler caches the leaderboard chosen by the test-build flag. SubmitScore
 * uses that cache or looks the leaderboard up itself, and the handlers are removed in OnDestroy.
 */
using System.Collections;
using SA.Common.Pattern;
using UnityEngine;

namespace Obnerix
{
    public class SocialController : MonoSingleton<SocialController>
    {
        private bool mAuthenticating;
        /// <summary>
        /// Cached leaderboard for the active build; it is reset at each authentication and refilled
        /// by SubmitScore or OnLeaderBoardsLoaded.
        /// </summary>
        private GPLeaderBoard leaderboard;

        public override void Init()
        {
            base.Init();

            StartCoroutine(GPAuthenticate());
        }

        public IEnumerator GPAuthenticate()
        {
            // Runs the rest at least 0.02 s after Init instead of inside it.
            yield return new WaitForSeconds(.02f);

            // Cleared so the next SubmitScore looks the leaderboard up again.
            leaderboard = null;

                    GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;
                    GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
                    GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;
                    GooglePlayManager.ActionScoreSubmited += OnScoreSubmited;

                    Debug.Log("GooglePlayConnection '" + GooglePlayConnection.State + "'");

                    // When already connected, the saved best score goes out immediately; otherwise
                    // OnPlayerConnected waits for the connect event and removes itself when it
                    // fires.
                    if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
                    {
                        OnPlayerConnected();
                    }
                    else
                    {
                        GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
                        GooglePlayConnection.Instance.Connect();
                    }
        }
        
        private void OnDestroy()
        {
                    // If the connection object is already destroyed, the handlers are not
                    // detached.
                    if (!GooglePlayConnection.IsDestroyed)
                    {
                        GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;
                        GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
                        GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded;
                        GooglePlayManager.ActionScoreSubmited -= OnScoreSubmited;
                    }
        }

        /// <summary>
        /// Read live from the connection state on every access, not cached.
        /// </summary>
        public bool Authenticated
        {
            get
            {
                return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED;
            }
        }

        /// <summary>
        /// Submits the saved best score through the singleton only when success is true and the
        /// score is positive.
        /// </summary>
        private static void ProcessAuthentication(bool success)
        {
            Debug.Log("ProcessAuthentication");
            var score = SavingData.GetData("BestScore");
            if (success && score > 0)
            {
                MonoSingleton<SocialController>.Instance.SubmitScore(score);
            }
        }

        /// <summary>
        /// When not connected it requests a connection instead of opening the UI; OnPlayerConnected
        /// then only submits the best score, so this call does not show the leaderboard UI.
        /// </summary>
        public void ShowLeaderboard()
        {
            Debug.Log("[ShowLeaderboard] "+Authenticated);
            if (Authenticated)
            {
                GooglePlayManager.Instance.ShowLeaderBoardsUI();
            }
            else
            {
                GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
                GooglePlayConnection.Instance.Connect();
            }
        }

        /// <summary>
        /// Without a connection the score is logged and dropped, not queued for later.
        /// </summary>
        public void SubmitScore(long score)
        {
            Debug.Log("[SubmitScore] Authenticated = '" + Authenticated + "'");

            if (Authenticated)
            {
                // The leaderboard is looked up once and cached. Test builds use the separate test
                // leaderboard ID. Before the leaderboard list has loaded there is none, and the
                // score is not sent.
                if (leaderboard == null)
                {
                    leaderboard = GooglePlayManager.Instance.GetLeaderBoard(MonoSingleton<GameController>.Instance._testBuild ? MonoSingleton<URLS>.Instance.GOOPLEPLAY_LEADERBOARD_TEST : MonoSingleton<URLS>.Instance.GOOPLEPLAY_LEADERBOARD);
                }
                if (leaderboard != null)
                {
                    GooglePlayManager.Instance.SubmitScoreById(leaderboard.Id, score);
                }
            }
            else
            {
                Debug.LogWarning("[SubmitScore] Not reporting score, auth = " + Authenticated);
            }

            return;
        }

        private void OnPlayerDisconnected()
        {
        }
        
        private void OnPlayerConnected()
        {
            GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;

            // A saved best score of 0 or less is not submitted.
            var score = SavingData.GetData("BestScore");
            if (score > 0)
            {
                
                SubmitScore(score);
            }
        }

        /// <summary>
        /// Leaderboards are loaded only after a successful connection result; the outcome arrives
        /// in OnLeaderBoardsLoaded.
        /// </summary>
        private void ActionConnectionResultReceived(GooglePlayConnectionResult result)
        {
            if(result.IsSuccess){
                GooglePlayManager.Instance.LoadLeaderBoards();
            }
        }
        
        private void OnLeaderBoardsLoaded(GooglePlayResult result) {

            Debug.Log("[OnLeaderBoardsLoaded] "+result.Message);
            // On success the leaderboard for the current build is cached. If its ID is absent from
            // the loaded list, only a log line is written and any earlier cache stays. A failed
            // load changes nothing.
            if(result.IsSucceeded){
                if(GooglePlayManager.Instance.GetLeaderBoard(MonoSingleton<GameController>.Instance._testBuild ? MonoSingleton<URLS>.Instance.GOOPLEPLAY_LEADERBOARD_TEST : MonoSingleton<URLS>.Instance.GOOPLEPLAY_LEADERBOARD) == null) {
                    Debug.Log("[OnLeaderBoardsLoaded] Leader boards loaded" + (MonoSingleton<GameController>.Instance._testBuild ? MonoSingleton<URLS>.Instance.GOOPLEPLAY_LEADERBOARD_TEST : MonoSingleton<URLS>.Instance.GOOPLEPLAY_LEADERBOARD) + " not found in leader boards list");
                    return;
                }

                leaderboard = GooglePlayManager.Instance.GetLeaderBoard(MonoSingleton<GameController>.Instance._testBuild ? MonoSingleton<URLS>.Instance.GOOPLEPLAY_LEADERBOARD_TEST : MonoSingleton<URLS>.Instance.GOOPLEPLAY_LEADERBOARD);
            }
        }

        private void OnScoreSubmited(GP_LeaderboardResult result) {
        }
    }
}
