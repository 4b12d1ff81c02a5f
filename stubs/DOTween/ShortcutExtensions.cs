// Stand-in for DOTween's shortcut extension methods on Unity components (only those the game calls).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Unlike DOTween's DOMove and DOLocalMove shortcuts and their axis variants, none of these
        /// take a snapping flag.
        /// </summary>
        public static Tweener DOMoveX(this Transform target, float endValue, float duration) => MoveAxis(target, 0, false, endValue, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) => MoveAxis(target, 1, false, endValue, duration);

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration) => MoveAxis(target, 2, false, endValue, duration);

        // One axis of the position (local or world) towards endValue.
        private static Tweener MoveAxis(Transform target, int axis, bool local, float endValue, float duration)
        {
            return On(target, DOTween.To(() => (local ? target.localPosition : target.position)[axis], a =>
            {
                Vector3 p = local ? target.localPosition : target.position;
                p[axis] = a;
                if (local)
                {
                    target.localPosition = p;
                }
                else
                {
                    target.position = p;
                }
            }, endValue, duration));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return On(target, DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) => MoveAxis(target, 0, true, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) => MoveAxis(target, 1, true, endValue, duration);

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration) => MoveAxis(target, 2, true, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return On(target, DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration));
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                return target.DOLocalRotate(endValue, duration, mode);
            }
            return Rotate(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                Quaternion from = target.localRotation;
                return On(target, DOTween.To(() => { from = target.localRotation; return Vector3.zero; },
                    v => target.localRotation = from * Quaternion.Euler(v), endValue, duration));
            }
            return Rotate(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
        }

        private static Tweener Rotate(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            var tween = (TweenerCore<Vector3>)DOTween.To(getter, setter, endValue, duration);
            tween.fixEnd = (start, end) => new Vector3(start.x + ShortAngle(end.x - start.x), start.y + ShortAngle(end.y - start.y), start.z + ShortAngle(end.z - start.z));
            return On(target, tween);
        }

        private static float ShortAngle(float delta)
        {
            delta %= 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }

        /// <summary>
        /// DOTween's DOSizeDelta also takes a snapping flag; this one has none.
        /// </summary>
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return On(target, V2(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration));
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return On(target, V2(() => target.anchoredPosition,
                v => target.anchoredPosition = snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v, endValue, duration));
        }

        private static Tweener V2(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<Vector2>(getter, setter, endValue, duration,
                (a, b, t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t),
                (a, b) => (float)Math.Sqrt((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y))));
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return On(target, DOTween.ColorTween(() => target.color, c => target.color = c, endValue, duration));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return On(target, DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration));
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return On(target, DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration));
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return On(target, DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return On(target, DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration));
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return On(target, DOTween.To(() => target.volume, v => target.volume = v, Math.Max(0f, Math.Min(1f, endValue)), duration));
        }

        private static Tweener On(UnityEngine.Object target, Tweener tween)
        {
            tween.target = target;
            return tween;
        }
    }
}
