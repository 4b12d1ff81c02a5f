// Stand-in for the iOS quick actions (home-screen shortcut) plugin: no shortcuts unless a host or test sets one; the
// setting QUICK_ACTION names the shortcut (NORMAL, NIGHT, SHOP, ENDLESS) the app is launched with.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

public enum UIApplicationShortcutIconType
{
    None = -1
}

public enum QuickActionSupportState
{
    NoSupport,
    SoftwareSupport,
    FullSupport
}

public class QuickAction
{
    public string type;
    public bool isAwakeFromBackground;

    public override string ToString() => "{\"type\":\"" + StringHelpers.ToJsonString(type) + "\",\"isAwakeFromBackground\":" + (isAwakeFromBackground ? "true" : "false") + "}";
}

public static class QuickActionsPlugin
{
    private static QuickAction shortcut;
    private static readonly List<DynamicShortcut> dynamicShortcuts = new List<DynamicShortcut>();

    static QuickActionsPlugin()
    {
        shortcut = FromSetting();
        EngineLoop.OnReset += () => shortcut = FromSetting();
    }

    private static QuickAction FromSetting()
    {
        string type = System.Environment.GetEnvironmentVariable("QUICK_ACTION");
        return string.IsNullOrEmpty(type) ? null : new QuickAction { type = type };
    }

    // Stand-in hook: the shortcut the app was launched or resumed with.
    public static void SetShortcut(QuickAction action) => shortcut = action;

    public static QuickAction GetShortcut() => shortcut;

    public static void ClearShortcut() => shortcut = null;

    public static List<DynamicShortcut> GetDynamicShortcuts() => new List<DynamicShortcut>(dynamicShortcuts);

    public static QuickActionSupportState GetSupportState() => QuickActionSupportState.NoSupport;
}

public static class StringHelpers
{
    private static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    // The JSON string body without its quotes.
    public static string ToJsonString(string s)
    {
        string quoted = JsonSerializer.Serialize(s ?? "", options);
        return quoted.Substring(1, quoted.Length - 2);
    }

    public static string FromJsonString(string s) => JsonSerializer.Deserialize<string>("\"" + s + "\"");
}
