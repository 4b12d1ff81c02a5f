/*
 * Flashes three ice sprites as a warning. They rest at half alpha, and on request they fade
 * together to transparent and back in an endless loop until the flash is paused and reset. Each
 * time the object is enabled it registers itself with HeroSkillCtr. Disabling it stops the flash
 * and restores the resting color, and destroying it kills the tween.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

namespace DalneLio.Magnetism.Battle
{
    public class BattleIceCoverView : MonoBehaviour
    {
        public SpriteRenderer IceLeft;

        public SpriteRenderer IceMid;

        public SpriteRenderer IceRight;

        /// <summary>
        /// Resting color is white at half alpha. ResetColor applies it on Awake and whenever the
        /// warning stops.
        /// </summary>
        private Color alphaColor = new Color(1f, 1f, 1f, 0.5f);

        private Tweener tweener;

        private void Awake()
        {
            ResetColor();
        }

        private void OnEnable()
        {
            StartCoroutine(CoRegister());
        }

        private IEnumerator CoRegister()
        {
            // When the battle is not yet playing, this waits a single frame, then registers either
            // way.
            if (!BattleController.Instance.IsPlaying)
                yield return null;

            HeroSkillCtr.Instance.RegisterIceAnims(this);
        }

        private void ResetColor()
        {
            if (IceLeft != null)
                IceLeft.color = alphaColor;
            if (IceMid != null)
                IceMid.color = alphaColor;
            if (IceRight != null)
                IceRight.color = alphaColor;
        }

        public void DisplayDisableWarning()
        {
            // The tween is built only on the first call. Later calls restart the same tween from
            // its start instead of adding new ones.
            if (tweener == null)
            {
                Color myColor;
                if (IceLeft != null)
                {
                    myColor = IceLeft.color;
                }
                else if (IceMid != null)
                {
                    myColor = IceMid.color;
                }
                else if (IceRight != null)
                {
                    myColor = IceRight.color;
                }
                else
                {
                    myColor = Color.white;
                }
                // Fades from the first non-null sprite's current color to alpha 0 over 0.6 seconds
                // and back, looping forever. Each step writes the same color to all three sprites.
                // Auto-kill is off so Pause leaves the tween alive for Restart.
                tweener = DOTween.ToAlpha(()=> myColor, c => {
                    myColor = c;
                    if(IceLeft != null)
                        IceLeft.color = myColor;
                    if (IceMid != null)
                        IceMid.color = myColor;
                    if (IceRight != null)
                        IceRight.color = myColor;
                }, 0f, 0.6f).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
            }
            else
            {
                tweener.Restart(true);
            }
        }

        public void ResetWarningAnim()
        {
            tweener.Pause();
            // Pausing alone would leave the sprites at whatever alpha the loop had reached, so the
            // resting color is written back.
            ResetColor();
        }


        private void OnDisable()
        {
            ResetWarningAnim();
        }

        private void OnDestroy()
        {
            // The tween is never auto-killed, so it has to be killed here.
            if (tweener != null)
                tweener.Kill();
        }
    }
}
