using UnityEngine;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// Achievements and leaderboards, reported through Unity's Social API.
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
            Social.ReportScore(score, leaderboardId, success => Debug.Log("ReportScore " + leaderboardId + " " + score + " " + success));
        }

        public void ReportProgress(string achievementId, int value)
        {
            Social.ReportProgress(achievementId, value, success => Debug.Log("ReportProgress " + achievementId + " " + value + " " + success));
        }
    }
}
