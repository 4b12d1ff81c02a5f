// Stand-in for EasyTouch's Gesture: what one finger did this frame, handed to the EasyTouch events.
using UnityEngine;

public class Gesture
{
    public int fingerIndex;
    public int touchCount;
    public Vector2 startPosition;
    public Vector2 position;
    public Vector2 deltaPosition;
    public float actionTime;
    public GameObject pickedObject;
}
