// Stand-in for Unity Analytics, the Social API (Game Center) and SceneManagement. There is no game service here: the
// local player signs in at once, scores (the best one per leaderboard) and achievement progress are kept in
// persistentDataPath/social.json, and the achievements and leaderboard UI is a canvas with a Text listing them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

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
        void Authenticate(Action<bool> callback);
    }

    internal class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }
        public string userName => authenticated ? "Player" : "";

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback?.Invoke(true);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static SocialPlatforms.LocalUser user = new SocialPlatforms.LocalUser();

        static Social()
        {
            EngineLoop.OnReset += () => user = new SocialPlatforms.LocalUser();
        }

        public static SocialPlatforms.ILocalUser localUser => user;

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            callback?.Invoke(Record("scores", board, score));
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            callback?.Invoke(Record("achievements", achievementID, progress));
        }

        public static void ShowAchievementsUI() => ShowUI("achievements");

        public static void ShowLeaderboardUI() => ShowUI("scores");

        // Game Center's own window: the kind, then an "id value" line for each entry; a tap on it closes it.
        private static void ShowUI(string kind)
        {
            string path = Path.Combine(Application.persistentDataPath, "social.json");
            JsonObject table = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path))[kind] as JsonObject : null;
            var ui = new GameObject("SocialUI", typeof(Canvas));
            var text = new GameObject("Text", typeof(UI.Text));
            text.transform.SetParent(ui.transform, false);
            text.GetComponent<UI.Text>().text = kind + string.Concat((table ?? new JsonObject()).Select(p => "\n" + p.Key + " " + p.Value));
            ui.AddComponent<UI.Button>().onClick.AddListener(() => Object.Destroy(ui));
        }

        // Keeps the higher of the reported and the stored value.
        private static bool Record(string kind, string id, double value)
        {
            if (!user.authenticated || string.IsNullOrEmpty(id))
            {
                return false;
            }
            string path = Path.Combine(Application.persistentDataPath, "social.json");
            JsonObject root = File.Exists(path) ? (JsonObject)JsonNode.Parse(File.ReadAllText(path)) : new JsonObject();
            JsonObject table = root[kind] as JsonObject ?? (JsonObject)(root[kind] = new JsonObject());
            table[id] = Math.Max(value, table[id]?.GetValue<double>() ?? double.MinValue);
            File.WriteAllText(path, root.ToJsonString());
            Debug.Log("Social: " + kind + " " + id + " = " + table[id]);
            return true;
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
