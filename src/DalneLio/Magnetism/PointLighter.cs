/*
 * Fades a set of lights in answer to the light change signal, taking the first light's intensity
 * as the full level. All lights start at zero in Awake. A signal with on true tweens every light
 * from full down to zero, and on false tweens them from zero up to full, each over the given time.
 * Each direction builds its tween once with auto-kill off and restarts it later.
 */
using DG.Tweening;
using UnityEngine;

namespace DalneLio.Magnetism
{
    public class PointLighter : MonoBehaviour
    {
        /// <summary>
        /// 原本设定的光照强度
        /// </summary>
        private float originIntensity;

        public Light[] Lights;

        /// <summary>
        /// 渐显渐灭
        /// </summary>
        private Tweener fadeOnTweener;

        private Tweener fadeOffTweener;


        private void Awake()
        {
            // Lights needs at least one element. The full level is read before the lights are
            // zeroed.
            originIntensity = Lights[0].intensity;
            for (int i = 0; i < Lights.Length; i++)
            {
                Lights[i].intensity = 0;
            }
            SignalManager.LightChangeSignal.AddListener(OnLightChange);
        }


        /// <summary>
        /// Sets the intensities to zero directly; a tween that is still running keeps overwriting
        /// them until it ends.
        /// </summary>
        public void ResetLight()
        {
            for (int i = 0; i < Lights.Length; i++)
            {
                Lights[i].intensity = 0;
            }
        }

        private void OnLightChange(bool on, float time)
        {
            if (on)
            {
                if (fadeOffTweener == null)
                {
                    fadeOffTweener = DOTween.To(() => { return originIntensity; },
                       (float intensity) =>
                       {
                           for (int i = 0; i < Lights.Length; i++)
                           {
                               Lights[i].intensity = intensity;
                           }
                       }, 0, time);
                    // Auto-kill is turned off so the tween survives completion and can be
                    // restarted on later signals.
                    fadeOffTweener.SetAutoKill(false);
                }
                else
                {
                    // Restart replays the existing tween with the time of the first signal in this
                    // direction; the new time argument is not used.
                    fadeOffTweener.Restart();
                }
            }
            else
            {
                if (fadeOnTweener == null)
                {
                    fadeOnTweener = DOTween.To(() => { return 0; },
                       (float intensity) =>
                       {
                           for (int i = 0; i < Lights.Length; i++)
                           {
                               Lights[i].intensity = intensity;
                           }
                       }, originIntensity, time);
                    fadeOnTweener.SetAutoKill(false);
                }
                else
                {
                    fadeOnTweener.Restart();
                }
            }
        }

        private void OnDestroy()
        {
            SignalManager.LightChangeSignal.RemoveListener(OnLightChange);
            // Tweens are killed on destroy because their setters write to the lights.
            if (fadeOnTweener!=null)
            {
                fadeOnTweener.Kill();
            }
            if (fadeOffTweener != null)
            {
                fadeOffTweener.Kill();
            }
        }
    }
}
