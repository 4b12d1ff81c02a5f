using UnityEngine;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// Achievements and leaderboards. No game service is reachable here, so reports are only
    /// logged.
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
            Debug.Log("ReportScore " + leaderboardId + " " + score);
        }

        public void ReportProgress(string achievementId, int value)
        {
            Debug.Log("ReportProgress " + achievementId + " " + value);
        }
    }
}
