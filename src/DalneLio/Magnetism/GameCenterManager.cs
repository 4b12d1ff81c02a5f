using UnityEngine;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// Achievements and leaderboards, reported through Unity's Social API once the local player
    /// has signed in.
    /// </summary>
    public class GameCenterManager
    {
        private static GameCenterManager instance;

        public static GameCenterManager GetInstance()
        {
            if (instance == null)
            {
                instance = new GameCenterManager();
            }
            return instance;
        }

        public void ReportScore(string leaderboardId, int score)
        {
            WhenSignedIn(() => Social.ReportScore(score, leaderboardId, ok => Debug.Log("ReportScore " + leaderboardId + " " + score + ": " + ok)));
        }

        /// <summary>
        /// The callers report an achievement as 1 when it is earned; the Social API takes percent.
        /// </summary>
        public void ReportProgress(string achievementId, int value)
        {
            WhenSignedIn(() => Social.ReportProgress(achievementId, Mathf.Min(value * 100f, 100f), ok => Debug.Log("ReportProgress " + achievementId + " " + value + ": " + ok)));
        }

        private static void WhenSignedIn(System.Action report)
        {
            if (Social.localUser.authenticated)
            {
                report();
                return;
            }
            Social.localUser.Authenticate(ok =>
            {
                if (ok)
                {
                    report();
                }
            });
        }
    }
}
