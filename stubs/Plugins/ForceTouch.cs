// Stand-in for the 3D Touch plugins (ForceTouchPlugin, InputManager and NativeTouch): no pressure sensor here, so force is 0.
using System.Collections.Generic;
using UnityEngine;

public struct NativeTouchExtraData
{
    public float force;
}

public static class ForceTouchPlugin
{
    public static bool SupportsForceTouch() => false;

    public static NativeTouchExtraData GetTouchExtraData(int touchId) => new NativeTouchExtraData();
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
                touches.Add(new NativeTouch { fingerId = t.fingerId, position = t.position });
            }
        }
    }
}
