// Stand-in for the AdColony ad plugin (ADCAdManager): no ad network here, so no video ad is available unless the
// setting ADCOLONY_RESULT (Finished or Failed: how the player leaves the ad) says so.
using System;
using System.Collections.Generic;

public enum ADCVideoZoneType
{
    None,
    Interstitial,
    V4VC
}

public static class ADCAdManager
{
    private const string Zone = "stand-in-zone";
    private static readonly List<Action<bool, string>> availabilityListeners = new List<Action<bool, string>>();

    private static string Setting => Environment.GetEnvironmentVariable("ADCOLONY_RESULT");

    public static void AddOnAdAvailabilityChangeMethod(Action<bool, string> method) => availabilityListeners.Add(method);

    public static void RemoveOnAdAvailabilityChangeMethod(Action<bool, string> method) => availabilityListeners.Remove(method);

    public static void InitGetAds()
    {
        bool available = !string.IsNullOrEmpty(Setting);
        UnityEngine.Debug.Log("ADCAdManager: " + (available ? "a video ad is available" : "AdColony is not available, no ads"));
        foreach (Action<bool, string> listener in availabilityListeners.ToArray())
        {
            listener(available, Zone);
        }
    }

    public static void ShowV4VCAd(Action finish, Action fail, Action common)
    {
        bool watched = string.Equals(Setting, "Finished", StringComparison.OrdinalIgnoreCase);
        UnityEngine.Debug.Log("ADCAdManager.ShowV4VCAd: " + (watched ? "Finished" : "Failed"));
        (watched ? finish : fail)?.Invoke();
        common?.Invoke();
    }
}
