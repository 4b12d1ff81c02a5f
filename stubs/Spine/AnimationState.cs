// Stand-in for the Spine runtime's AnimationState, TrackEntry, Animation and Skeleton (no bones: an animation lasts a fixed time).
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class AnimationState
    {
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event CompleteDelegate Complete;

        // Frame times add up in float; a step this close to the end counts as reaching it.
        private const float TimeEpsilon = 0.0001f;

        private readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        /// <summary>
        /// Any name is accepted and gets a new one-second animation, whereas the Spine runtime
        /// looks the name up in the skeleton data and throws when it is not found.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
            var entry = new TrackEntry(new Animation(animationName), loop);
            tracks[trackIndex] = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex >= 0 && trackIndex < tracks.Count)
            {
                tracks[trackIndex] = null;
            }
        }

        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null)
                {
                    continue;
                }
                float last = entry.Time;
                entry.Time += delta;
                float end = entry.Animation.Duration;
                int loopsDone = (int)((entry.Time + TimeEpsilon) / end);
                bool completed = entry.Loop ? loopsDone > (int)((last + TimeEpsilon) / end) : last + TimeEpsilon < end && loopsDone > 0;
                if (completed && Complete != null)
                {
                    Complete(this, i, loopsDone);
                }
            }
        }
    }

    public class TrackEntry
    {
        public Animation Animation { get; private set; }
        public bool Loop { get; set; }
        public float Time { get; set; }

        internal TrackEntry(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
        }
    }

    public class Animation
    {
        public const float BlankDuration = 1f;

        public string Name { get; private set; }
        public float Duration { get; private set; }

        public Animation(string name)
        {
            Name = name;
            // Every animation lasts BlankDuration, one second, whatever its name; in Spine the
            // duration comes from the animation's timelines in the skeleton data.
            Duration = BlankDuration;
        }
    }

    public class Skeleton
    {
        public float r = 1f, g = 1f, b = 1f, a = 1f;

        public void SetColor(Color color)
        {
            r = color.r;
            g = color.g;
            b = color.b;
            a = color.a;
        }
    }
}

namespace Spine.Unity
{
    // The game imports Spine.Unity; in its runtime version the component classes above sat outside it.
    internal static class NamespaceAnchor
    {
    }
}
