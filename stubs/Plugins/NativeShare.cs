// Stand-in for the native share plugin (TaltanoUnityKit.NativeShare): there is no share sheet here, so nothing is shared.
using System;

namespace TaltanoUnityKit
{
    public static class NativeShare
    {
        public static void Share(string title, string message, string imagePath, string url, Action<bool> callback)
        {
            UnityEngine.Debug.Log("NativeShare.Share not available: " + title + " | " + message + " | " + imagePath + " | " + url);
            callback?.Invoke(false);
        }
    }
}
