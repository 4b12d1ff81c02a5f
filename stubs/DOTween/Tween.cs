// Stand-in for DOTween's Tween, Tweener and Sequence: a tween moves its value over its duration, loops and completes.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public abstract class Tween
    {
        // Frame times add up in float; a step this close to the end counts as reaching it.
        internal const float TimeEpsilon = 0.0001f;

        public float timeScale = 1f;

        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal bool autoKill = true;
        internal bool isIndependentUpdate;
        internal bool isSpeedBased;
        internal object target;
        internal Sequence sequenceParent;
        internal TweenCallback onStart, onUpdate, onComplete, onKill;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool startupDone;
        internal bool playedOnce;
        internal float elapsed;

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        internal virtual void Startup()
        {
        }

        internal abstract void Apply(int loop, float time);

        internal void Goto(float t)
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            float full = FullDuration;
            t = full - t < TimeEpsilon ? full : Math.Max(0f, t);
            int loop;
            float local;
            if (duration <= 0f || t >= full)
            {
                loop = loops < 0 ? 0 : loops - 1;
                local = duration;
            }
            else
            {
                loop = (int)((t + TimeEpsilon) / duration);
                local = Math.Max(0f, t - loop * duration);
            }
            elapsed = t;
            if (!playedOnce)
            {
                playedOnce = true;
                onStart?.Invoke();
            }
            Apply(loop, local);
            onUpdate?.Invoke();
            if (t < full)
            {
                isComplete = false;
            }
            else if (!isComplete)
            {
                isComplete = true;
                if (sequenceParent == null)
                {
                    isPlaying = false;
                }
                onComplete?.Invoke();
                if (autoKill && sequenceParent == null && isComplete)
                {
                    Kill();
                }
            }
        }

        internal virtual void Rewind()
        {
            if (startupDone)
            {
                Apply(0, 0f);
            }
            elapsed = 0f;
            isComplete = false;
            playedOnce = false;
        }

        /// <summary>
        /// Play returns nothing here, while DOTween's Play is an extension that returns the tween,
        /// so a call to it cannot be chained or assigned.
        /// </summary>
        public void Play()
        {
            if (active && !isComplete)
            {
                isPlaying = true;
            }
        }

        internal void DoPause()
        {
            isPlaying = false;
        }

        public bool IsPlaying()
        {
            return active && isPlaying;
        }

        internal void DoRestart()
        {
            if (!active)
            {
                return;
            }
            Rewind();
            isPlaying = true;
        }

        public void Complete()
        {
            if (active && loops >= 0)
            {
                Goto(FullDuration);
            }
        }

        public virtual void Kill(bool complete = false)
        {
            if (!active)
            {
                return;
            }
            if (complete)
            {
                Complete();
                if (!active)
                {
                    return;
                }
            }
            active = false;
            isPlaying = false;
            onKill?.Invoke();
        }
    }

    // As in DOTween, these are extensions that let a null tween pass (the game pauses tweens it may not have made yet).
    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.DoPause();
            }
            return t;
        }

        /// <summary>
        /// includeDelay is ignored, since tweens here have no delay setting.
        /// </summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t != null)
            {
                t.DoRestart();
            }
        }
    }

    public abstract class Tweener : Tween
    {
        public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1f);
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, float> distance;
        private readonly float durationOrSpeed;
        private T startValue;
        private T endValue;
        internal Func<T, T, T> fixEnd;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, float> distance)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.lerp = lerp;
            this.distance = distance;
            this.duration = durationOrSpeed = duration;
        }

        internal override void Startup()
        {
            SetStart(getter());
        }

        private void SetStart(T value)
        {
            startValue = value;
            if (fixEnd != null)
            {
                endValue = fixEnd(startValue, endValue);
            }
            if (isSpeedBased)
            {
                duration = durationOrSpeed > 0f ? distance(startValue, endValue) / durationOrSpeed : 0f;
            }
        }

        internal override void Apply(int loop, float time)
        {
            float t = duration > 0f ? time / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1f - t;
            }
            float e = EaseCurve.Evaluate(easeType, t);
            if (loopType == LoopType.Incremental)
            {
                e += loop;
            }
            setter(lerp(startValue, endValue, e));
        }

        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
        {
            if (newDuration > 0f)
            {
                duration = newDuration;
            }
            startupDone = true;
            SetStart((T)newStartValue);
            elapsed = 0f;
            isComplete = false;
            return this;
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        private float lastAddedAt;
        private float position;
        private int lastLoop;

        internal Sequence()
        {
            duration = 0f;
            easeType = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(lastAddedAt, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            t.sequenceParent = this;
            t.isPlaying = false;
            items.Add(new KeyValuePair<float, Tween>(atPosition, t));
            lastAddedAt = atPosition;
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            lastAddedAt = duration;
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return Insert(duration, new CallbackTween { onComplete = callback });
        }

        /// <summary>
        /// easeType is never read here, so SetEase on a Sequence has no effect, unlike DOTween,
        /// which eases the whole Sequence timeline.
        /// </summary>
        internal override void Apply(int loop, float local)
        {
            if (loop != lastLoop && loopType != LoopType.Yoyo)
            {
                RewindChildren();
            }
            lastLoop = loop;
            float pos = loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - local : local;
            bool forward = pos >= position;
            position = pos;
            int n = items.Count;
            for (int k = 0; k < n; k++)
            {
                var item = items[forward ? k : n - 1 - k];
                Tween child = item.Value;
                float ct = pos - item.Key;
                if (ct < -TimeEpsilon)
                {
                    if (child.startupDone && (child.elapsed > 0f || child.isComplete))
                    {
                        child.Rewind();
                    }
                    continue;
                }
                float cf = child.FullDuration;
                ct = cf - ct < TimeEpsilon ? cf : Math.Max(0f, ct);
                if (child.playedOnce && child.elapsed == ct && (ct < cf || child.isComplete))
                {
                    continue;
                }
                child.Goto(ct);
            }
        }

        private void RewindChildren()
        {
            for (int k = items.Count - 1; k >= 0; k--)
            {
                items[k].Value.Rewind();
            }
            position = 0f;
        }

        internal override void Rewind()
        {
            RewindChildren();
            lastLoop = 0;
            elapsed = 0f;
            isComplete = false;
            playedOnce = false;
        }

        public override void Kill(bool complete = false)
        {
            base.Kill(complete);
            foreach (var item in items)
            {
                item.Value.active = false;
            }
        }

        private sealed class CallbackTween : Tween
        {
            internal override void Apply(int loop, float time)
            {
            }
        }
    }
}
