// Stand-in for the 3D Touch plugins (ForceTouchPlugin, InputManager and NativeTouch): no pressure sensor here, so
// force touch is unsupported and force is 0, unless the setting FORCE_TOUCH_PRESSURE gives the force a held finger
// presses with (1 is an average touch).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public struct NativeTouchExtraData
{
    public float force;
}

public static class ForceTouchPlugin
{
    private static float? Pressure =>
        float.TryParse(Environment.GetEnvironmentVariable("FORCE_TOUCH_PRESSURE"), NumberStyles.Float, CultureInfo.InvariantCulture, out float p) ? p : (float?)null;

    public static bool SupportsForceTouch() => Pressure != null;

    public static NativeTouchExtraData GetTouchExtraData(int touchId)
    {
        bool held = Input.touches.Any(t => t.fingerId == touchId && t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
        return new NativeTouchExtraData { force = held ? Pressure ?? 0f : 0f };
    }
}

public struct NativeTouch
{
    public int fingerId;
    public Vector2 position;
    public float force;
}

public class InputManager : MonoBehaviour
{
    public static InputManager instance;

    public List<NativeTouch> touches { get; } = new List<NativeTouch>();

    private void Awake()
    {
        instance = this;
        EngineLoop.PreUpdate += Poll;
    }

    private void OnDestroy()
    {
        EngineLoop.PreUpdate -= Poll;
        if (instance == this)
        {
            instance = null;
        }
    }

    private void Poll()
    {
        touches.Clear();
        foreach (Touch t in Input.touches)
        {
            if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
            {
                touches.Add(new NativeTouch { fingerId = t.fingerId, position = t.position, force = ForceTouchPlugin.GetTouchExtraData(t.fingerId).force });
            }
        }
    }
}
