// Stand-in for the unity-webview plugin's WebViewObject: no browser; it records the page and margins, and a host or test
// hands it the messages (redirect URLs) that the page would send, through CallFromJS.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    private Action<string> callback;

    public string Url { get; private set; }
    public bool Visibility { get; private set; }
    public (int left, int top, int right, int bottom) Margins { get; private set; }

    public void Init(Action<string> cb = null, bool transparent = false)
    {
        callback = cb;
    }

    public void LoadURL(string url)
    {
        Url = url;
        UnityEngine.Debug.Log("WebViewObject.LoadURL " + url);
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        Margins = (left, top, right, bottom);
    }

    public void SetVisibility(bool v)
    {
        Visibility = v;
    }

    public void CallFromJS(string message)
    {
        callback?.Invoke(message);
    }
}
