// Stand-in for DOTween's DG.Tweening.DOTween, DOVirtual, delegates and enums (tweens advance in EngineLoop.PostUpdate).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    /// <summary>
    /// Only two modes exist here, while DOTween's RotateMode also has FastBeyond360 and
    /// WorldAxisAdd.
    /// </summary>
    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    /// <summary>
    /// Only these eases exist, and Linear is 0 here, while DOTween's enum begins with Unset, so the
    /// numeric values do not match it; EaseCurve treats OutQuad and any unlisted value alike.
    /// </summary>
    public enum Ease
    {
        Linear,
        InOutSine,
        OutQuad,
        InCubic,
        OutCubic,
        OutBack,
        OutElastic,
        InOutBounce
    }

    public static class DOTween
    {
        // The project's DOTweenSettings asset is not in the code; the host may set this to follow it.
        public static bool defaultTimeScaleIndependent;

        private static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            EngineLoop.PostUpdate += Update;
            EngineLoop.OnReset += tweens.Clear;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new TweenerCore<float>(getter, setter, endValue, duration,
                (a, b, t) => a + (b - a) * t, (a, b) => Math.Abs(b - a)));
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Add(new TweenerCore<int>(getter, setter, endValue, duration,
                (a, b, t) => (int)Math.Round(a + (b - a) * t), (a, b) => Math.Abs(b - a)));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, LerpV3, DistanceV3));
        }

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var tween = ColorTween(getter, setter, new Color(0f, 0f, 0f, endValue), duration);
            tween.fixEnd = (start, end) => new Color(start.r, start.g, start.b, end.a);
            return tween;
        }

        internal static TweenerCore<Color> ColorTween(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Add(new TweenerCore<Color>(getter, setter, endValue, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t),
                (a, b) => Math.Abs(b.a - a.a)));
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        internal static Vector3 LerpV3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        internal static float DistanceV3(Vector3 a, Vector3 b)
        {
            float x = b.x - a.x, y = b.y - a.y, z = b.z - a.z;
            return (float)Math.Sqrt(x * x + y * y + z * z);
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            tween.isIndependentUpdate = defaultTimeScaleIndependent;
            tweens.Add(tween);
            return tween;
        }

        private static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !t.isPlaying || t.sequenceParent != null)
                {
                    continue;
                }
                if (t.target is UnityEngine.Object o && o == null)
                {
                    t.active = false;
                    continue;
                }
                float dt = (t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * t.timeScale;
                try
                {
                    t.Goto(t.elapsed + dt);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode: a failing tween is killed, the others go on; the error is recorded.
                    t.active = false;
                    EngineLoop.Report(e);
                }
            }
            tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return DOTween.Sequence().AppendInterval(delay).OnComplete(callback).SetUpdate(ignoreTimeScale);
        }
    }
}
