// Stand-in for EasyTouch 3's EasyTouch component: raises touch, tap and drag events each frame from UnityEngine.Input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class EasyTouch : MonoBehaviour
{
    public delegate void TouchStartHandler(Gesture gesture);
    public delegate void TouchDownHandler(Gesture gesture);
    public delegate void TouchUpHandler(Gesture gesture);
    public delegate void SimpleTapHandler(Gesture gesture);
    public delegate void DragStartHandler(Gesture gesture);
    public delegate void DragHandler(Gesture gesture);
    public delegate void DragEndHandler(Gesture gesture);

    /// <summary>
    /// Only these seven events exist here; EasyTouch itself also raises other gestures such as long
    /// tap, double tap, swipe and pinch.
    /// </summary>
    public static event TouchStartHandler On_TouchStart;
    public static event TouchDownHandler On_TouchDown;
    public static event TouchUpHandler On_TouchUp;
    public static event SimpleTapHandler On_SimpleTap;
    public static event DragStartHandler On_DragStart;
    public static event DragHandler On_Drag;
    public static event DragEndHandler On_DragEnd;

    private sealed class Finger
    {
        internal Vector2 start;
        internal Vector2 last;
        internal float startTime;
        internal bool dragging;
    }

    // Screen pixels a finger must move before it drags; a release within longTapTime without a drag is a simple tap.
    public float stationaryTolerance = 15f;
    public float longTapTime = 1f;
    public bool enable = true;
    // UI compatibility: no events while the pointer is over a UI object.
    public bool enableUIMode;

    private static EasyTouch current;
    private readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();

    static EasyTouch()
    {
        EngineLoop.OnReset += () =>
        {
            if (current is not null)
            {
                EngineLoop.PreUpdate -= current.Poll;
            }
            current = null;
        };
    }

    public static EasyTouch instance
    {
        get
        {
            if (current == null)
            {
                current = new GameObject("EasyTouch").AddComponent<EasyTouch>();
            }
            return current;
        }
    }

    public static void SetUICompatibily(bool value)
    {
        instance.enableUIMode = value;
    }

    private void Awake()
    {
        if (current == null)
        {
            current = this;
        }
        EngineLoop.PreUpdate += Poll;
    }

    private void OnDestroy()
    {
        EngineLoop.PreUpdate -= Poll;
        if (current == this)
        {
            current = null;
        }
    }

    private void Poll()
    {
        if (this == null || current != this)
        {
            return;
        }
        bool overUI = enableUIMode && EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        if (!enable || !isActiveAndEnabled || overUI)
        {
            fingers.Clear();
            return;
        }
        var seen = new List<(int id, Vector2 pos, bool ended)>();
        if (Input.touchCount > 0)
        {
            foreach (Touch t in Input.touches)
            {
                seen.Add((t.fingerId, t.position, t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled));
            }
        }
        else if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        {
            seen.Add((0, Input.mousePosition, !Input.GetMouseButton(0)));
        }
        foreach (int gone in fingers.Keys.Where(id => seen.All(s => s.id != id)).ToArray())
        {
            seen.Add((gone, fingers[gone].last, true));
        }
        foreach ((int id, Vector2 pos, bool ended) in seen)
        {
            if (!fingers.TryGetValue(id, out Finger f))
            {
                f = fingers[id] = new Finger { start = pos, last = pos, startTime = Time.realtimeSinceStartup };
                On_TouchStart?.Invoke(Make(id, f, pos, seen.Count));
            }
            else if (!ended)
            {
                On_TouchDown?.Invoke(Make(id, f, pos, seen.Count));
                if (!f.dragging && (pos - f.start).magnitude > stationaryTolerance)
                {
                    f.dragging = true;
                    On_DragStart?.Invoke(Make(id, f, pos, seen.Count));
                }
                if (f.dragging)
                {
                    On_Drag?.Invoke(Make(id, f, pos, seen.Count));
                }
            }
            if (ended)
            {
                if (f.dragging)
                {
                    On_DragEnd?.Invoke(Make(id, f, pos, seen.Count));
                }
                On_TouchUp?.Invoke(Make(id, f, pos, seen.Count));
                if (!f.dragging && Time.realtimeSinceStartup - f.startTime < longTapTime)
                {
                    On_SimpleTap?.Invoke(Make(id, f, pos, seen.Count));
                }
                fingers.Remove(id);
            }
            f.last = pos;
        }
    }

    private static Gesture Make(int id, Finger f, Vector2 pos, int count)
    {
        GameObject picked = null;
        if (Camera.main != null)
        {
            // Picking only tests 2D colliders under the touch point; EasyTouch can also pick 3D
            // objects by a raycast from the camera.
            Collider2D hit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(pos));
            picked = hit != null ? hit.gameObject : null;
        }
        return new Gesture
        {
            fingerIndex = id,
            touchCount = count,
            startPosition = f.start,
            position = pos,
            deltaPosition = pos - f.last,
            actionTime = Time.realtimeSinceStartup - f.startTime,
            pickedObject = picked
        };
    }
}
