// Stand-in for Unity Analytics, the Social API and SceneManagement: src mostly imports these namespaces.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Analytics.CustomEvent " + customEventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
    }
}

namespace UnityEngine
{
    // Unity's Social API: no game service is signed in here, so every report answers failure.
    public static class Social
    {
        public static void ReportScore(long score, string board, System.Action<bool> callback)
        {
            Debug.Log("Social.ReportScore " + board + " " + score + ": no signed-in user");
            callback?.Invoke(false);
        }

        public static void ReportProgress(string achievementID, double progress, System.Action<bool> callback)
        {
            Debug.Log("Social.ReportProgress " + achievementID + " " + progress + ": no signed-in user");
            callback?.Invoke(false);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // The stand-in engine has no scene files: the game builds its scenes from prefabs.
    public struct Scene
    {
        public string name { get; internal set; }
    }
}
