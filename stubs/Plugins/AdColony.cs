// Stand-in for the AdColony ad plugin (ADCAdManager): no ad network here, so no video ad is ever available.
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
    private static readonly List<Action<bool, string>> availabilityListeners = new List<Action<bool, string>>();

    public static void AddOnAdAvailabilityChangeMethod(Action<bool, string> method) => availabilityListeners.Add(method);

    public static void RemoveOnAdAvailabilityChangeMethod(Action<bool, string> method) => availabilityListeners.Remove(method);

    public static void InitGetAds()
    {
        UnityEngine.Debug.Log("ADCAdManager: AdColony is not available, no ads");
    }

    public static void ShowV4VCAd(Action finish, Action fail, Action common)
    {
        fail?.Invoke();
        common?.Invoke();
    }
}
