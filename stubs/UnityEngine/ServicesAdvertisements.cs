// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad service here, so no ad is ready unless the setting
// UNITY_ADS_RESULT (Finished, Skipped or Failed: how the player leaves the ad) or a test says so.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        // Stand-in switches: whether an ad counts as ready, and how a shown ad ends.
        public static bool StandInReady { get; set; }
        public static ShowResult StandInResult { get; set; } = ShowResult.Finished;

        static Advertisement()
        {
            FromSetting();
            EngineLoop.OnReset += FromSetting;
        }

        private static void FromSetting()
        {
            string setting = Environment.GetEnvironmentVariable("UNITY_ADS_RESULT");
            StandInReady = Enum.TryParse(setting, true, out ShowResult result);
            StandInResult = StandInReady ? result : ShowResult.Finished;
        }

        public static bool IsReady()
        {
            return StandInReady;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = StandInReady ? StandInResult : ShowResult.Failed;
            Debug.Log("Advertisement.Show(" + placementId + "): " + result);
            options?.resultCallback?.Invoke(result);
        }
    }
}
