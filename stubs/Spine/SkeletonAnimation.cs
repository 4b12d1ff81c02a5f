// Stand-in for spine-unity's SkeletonAnimation and SkeletonDataAsset (global namespace, as the game's runtime had them; blank art).
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SkeletonAnimation : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;
    public bool loop;
    public float timeScale = 1f;
    [SerializeField] private string _animationName;
    [System.NonSerialized] public Spine.AnimationState state = new Spine.AnimationState();
    [System.NonSerialized] public Spine.Skeleton skeleton = new Spine.Skeleton();

    public string AnimationName
    {
        get
        {
            Spine.TrackEntry entry = state.GetCurrent(0);
            return entry == null ? null : entry.Animation.Name;
        }
        set
        {
            _animationName = value;
            if (string.IsNullOrEmpty(value))
            {
                state.ClearTrack(0);
            }
            else if (AnimationName != value)
            {
                state.SetAnimation(0, value, loop);
            }
        }
    }

    private void Awake()
    {
        Reset();
    }

    /// <summary>
    /// Ignores skeletonDataAsset and gives a blank skeleton, where spine-unity builds the skeleton
    /// and its state from that asset's data.
    /// </summary>
    public void Reset()
    {
        state = new Spine.AnimationState();
        skeleton = new Spine.Skeleton();
        if (!string.IsNullOrEmpty(_animationName))
        {
            state.SetAnimation(0, _animationName, loop);
        }
    }

    private void Update()
    {
        state.Update(Time.deltaTime * timeScale);
    }
}

public class SkeletonDataAsset : ScriptableObject
{
}
