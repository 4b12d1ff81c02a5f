/*
 * Fades a set of scene lights between zero and their starting brightness with DOTween, and
 * announces each fade on SignalManager.LightChangeSignal before the tween runs. Awake registers
 * the component as the static instance and records the level that every light returns to. Each
 * fade direction builds its tweener on first use and keeps it, so later calls restart that same
 * tweener instead of creating another. ResetLight pauses both tweeners and snaps the lights back
 * to the recorded level, and OnDestroy kills the tweeners and clears the instance.
 */
using UnityEngine;
using DG.Tweening;


namespace DalneLio.Magnetism
{
    public class LightManager : MonoBehaviour
    {
        public static LightManager Instance { get; set; }
        public const float LIGHT_FADE_TIME = 1.5f;

        public Light[] Lights;
        float originIntensity;

        Tweener fadeOnTweener;
        Tweener fadeOffTweener;

        void Awake()
        {
            Instance = this;
            // Only Lights[0] is sampled, so every light is driven to that one value, and the array
            // must hold at least one light before Awake runs.
            originIntensity = Lights[0].intensity;
        }

        public void FadeOn()
        {
            SignalManager.LightChangeSignal.Dispatch(true, LIGHT_FADE_TIME);

            if (fadeOnTweener != null)
            {
                fadeOnTweener.Restart(true);
            }
            else
            {
                fadeOnTweener = DOTween.To(() => 0, (intensity) =>
                    {
                        for (int i = 0; i < Lights.Length; i++)
                        {
                            Lights[i].intensity = intensity;
                        }
                    }, originIntensity, LIGHT_FADE_TIME).SetEase(Ease.InOutBounce).SetAutoKill(false);
            }
        }

        public void FadeOff()
        {
            SignalManager.LightChangeSignal.Dispatch(false, LIGHT_FADE_TIME);

            if (fadeOffTweener != null)
            {
                fadeOffTweener.Restart(true);
            }
            else
            {
                fadeOffTweener = DOTween.To(() => originIntensity, (intensity) =>
                    {
                        for (int i = 0; i < Lights.Length; i++)
                        {
                            Lights[i].intensity = intensity;
                        }
                    }, 0, LIGHT_FADE_TIME).SetEase(Ease.InOutBounce).SetAutoKill(false);
            }
        }

        public void ResetLight()
        {
            if (fadeOnTweener != null)
            {
                fadeOnTweener.Pause();
            }
            if (fadeOffTweener != null)
            {
                fadeOffTweener.Pause();
            }
            for (int i = 0; i < Lights.Length; i++)
            {
                Lights[i].intensity = originIntensity;
            }
        }

        void OnDestroy()
        {
            if (fadeOnTweener != null)
            {
                fadeOnTweener.Kill(false);
            }
            if (fadeOffTweener != null)
            {
                fadeOffTweener.Kill(false);
            }
            Instance = null;
        }

    }
}
