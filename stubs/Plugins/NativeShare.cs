// Stand-in for the native share plugin (TaltanoUnityKit.NativeShare): there is no share sheet here, so the share is
// written as a line to persistentDataPath/native_share.txt; it fails when the named image file is missing.
using System;
using System.IO;
using UnityEngine;

namespace TaltanoUnityKit
{
    public static class NativeShare
    {
        public static void Share(string title, string message, string imagePath, string url, Action<bool> callback)
        {
            bool shared = string.IsNullOrEmpty(imagePath) || File.Exists(imagePath);
            if (shared)
            {
                string line = string.Join(" | ", title, message, imagePath, url).Replace("\n", "\\n");
                File.AppendAllText(Path.Combine(Application.persistentDataPath, "native_share.txt"), line + "\n");
            }
            Debug.Log("NativeShare.Share " + (shared ? "shared: " : "failed, no image: ") + title + " | " + imagePath + " | " + url);
            callback?.Invoke(shared);
        }
    }
}
