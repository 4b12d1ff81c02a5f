// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad service here, so no ad is ready unless a test says so.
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
            EngineLoop.OnReset += () =>
            {
                StandInReady = false;
                StandInResult = ShowResult.Finished;
            };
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
