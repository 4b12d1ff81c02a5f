/*
 * Represents one coloured hero in a section and reports its events to the BattleController:
 * creation, entering and leaving an end point of its colour, and death. Death is handled once per
 * hero. A visible hero plays a DOTween pulse and hop and is then knocked sideways by physics,
 * while an off-screen hero is simply deactivated after 0.4 seconds. Visibility comes from a child
 * VisibleNotification, and a dead hero is deactivated as soon as it leaves view.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;

namespace DalneLio.Magnetism.Battle
{
    public class SectionHero : MonoBehaviour
    {
        /// <summary>
        /// Awake reports this value directly in special sections; InitSectionHero both sets it and
        /// reports it.
        /// </summary>
        public SectionHeroType SelfHeroType;

        private bool isDie;
        private VisibleNotification notification;
        private EyeAnimator eyeAnimator;
        private Rigidbody2D rigid2D;
        private Tweener dieScaleTweener;
        private Tweener dieFallTweener;
        private bool isVisible = true;

        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        public bool IsDie
        {
            get { return isDie; }
            set { isDie = value; }
        }

        /// <summary>
        /// Static, so one value is shared by all heroes; every hero's Awake resets it to false.
        /// </summary>
        public static bool IsDieOfTrap { get; set; }

        void Awake()
        {
            // Expects a VisibleNotification among the children; OnDestroy removes this
            // subscription.
            notification = GetComponentInChildren<VisibleNotification>();
            notification.VisibleChangedEvent += OnVisibleChanged;
            StartCoroutine(CoLoadObject());
            eyeAnimator = GetComponentInChildren<EyeAnimator>();
            if (BattleController.Instance.IsSpecialSection)
            {
                BattleController.Instance.NotifyHeroCreate(SelfHeroType);
            }
            IsDieOfTrap = false;
        }

        IEnumerator CoLoadObject()
        {
            if (BattleManager.Instance.CurrentPlayMode == PlayMode.Night)
            {
                ResourceRequest request = Resources.LoadAsync<GameObject>("Common/PointLights");
                yield return request;
                GameObject go = Instantiate(request.asset as GameObject);
                go.transform.SetParent(transform, false);
                go.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// 初始化天体
        /// </summary>
        /// <param name="heroType">英雄数据</param>
        public void InitSectionHero(SectionHeroType heroType)
        {
            SelfHeroType = heroType;
            BattleController.Instance.NotifyHeroCreate(SelfHeroType);
        }

        /// <summary>
        /// 设置英雄终点
        /// </summary>
        /// <param name="colorType">颜色类型</param>
        public void SetHeroEnter(EndPointColorType colorType)
        {
            // Only an end of the matching colour notifies the controller; a blue hero at a red end
            // is ignored.
            if (ColorTypeMatch(SelfHeroType, colorType))
            {
                BattleController.Instance.NotifyHeroEnterEnd(SelfHeroType);
            }
        }

        /// <summary>
        /// 设置英雄离开终点
        /// </summary>
        /// <param name="colorType">颜色类型</param>
        public void SetHeroExit(EndPointColorType colorType)
        {
            if (ColorTypeMatch(SelfHeroType, colorType))
            {
                BattleController.Instance.NotifyHeroExitEnd(SelfHeroType);
            }
        }

        /// <summary>
        /// Blue cubes and circles match only BlueEnd, and red ones only RedEnd; any other hero type
        /// never matches.
        /// </summary>
        bool ColorTypeMatch(SectionHeroType heroType, EndPointColorType endType)
        {
            switch (heroType)
            {
                case SectionHeroType.BlueCube:
                case SectionHeroType.BlueCircle:
                    if (endType == EndPointColorType.BlueEnd)
                    {
                        return true;
                    }
                    return false;
                case SectionHeroType.RedCube:
                case SectionHeroType.RedCircle:
                    if (endType == EndPointColorType.RedEnd)
                    {
                        return true;
                    }
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Deactivates only a hero that has died and then left view; a living hero off screen stays
        /// active.
        /// </summary>
        void OnVisibleChanged(bool visible)
        {
            isVisible = visible;
            if (!isVisible && isDie)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 设置英雄死亡
        /// </summary>
        public void SetHeroDie()
        {
            // Repeated calls stop here, so the controller notification and the die sound happen
            // once per hero.
            if (isDie)
                return;
            isDie = true;
            BattleController.Instance.NotifyHeroDie(SelfHeroType);
            AudioManager.Instance.PlayDieSound();
            if (isVisible)
            {
                // Disabling the collider and the magnet components stops further interaction while
                // the death plays.
                GetComponent<Collider2D>().enabled = false;
                PositiveIron positiveIron = GetComponent<PositiveIron>();
                if (positiveIron != null)
                {
                    positiveIron.enabled = false;
                }
                NegativeIron negativeIron = GetComponent<NegativeIron>();
                if (negativeIron != null)
                {
                    negativeIron.enabled = false;
                }
                if (eyeAnimator != null)
                {
                    eyeAnimator.PlayDie();
                }
                rigid2D = GetComponent<Rigidbody2D>();
                // The body is held kinematic so physics does not act on it during the tweens.
                rigid2D.isKinematic = true;
                Vector3 scaleVal = transform.localScale * 1.3f;
                // The hero scales up 30% over 0.1 s and back again (two yoyo loops), then rises
                // 0.4 local units in 0.1 s. The body is then released with a unit impulse toward x
                // = 0, so a hero at local x 1.5 is pushed left and one at x ≤ 0 is pushed right.
                dieScaleTweener = transform.DOScale(scaleVal, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
                {
                    dieFallTweener = transform.DOLocalMoveY(transform.localPosition.y + 0.4f, 0.1f).OnComplete(() =>
                    {
                        rigid2D.isKinematic = false;
                        if (transform.localPosition.x > 0)
                        {
                            rigid2D.AddForce(new Vector2(-1, 0), ForceMode2D.Impulse);
                        }
                        else
                        {
                            rigid2D.AddForce(new Vector2(1, 0), ForceMode2D.Impulse);
                        }
                    });
                });
            }
            else
            {
                // Invoke looks up CoActive by name, so renaming that method stops this call from
                // finding it.
                Invoke("CoActive", 0.4f);
            }
            // In the section whose config ID is 507, the hero's death also calls
            // DropHeroSection507.
            if (BattleController.Instance.SectionConfig.ID == 507)
            {
                DropHeroSection507();
            }
        }

        /// <summary>
        /// 第507关 特殊处理
        /// </summary>
        void DropHeroSection507()
        {
            // Disables each active HingeJoint2D under the hero's parent, so the bodies those
            // joints held are no longer pinned.
            HingeJoint2D[] axles = transform.parent.GetComponentsInChildren<HingeJoint2D>();
            Array.ForEach(axles, (sender) =>
            {
                sender.enabled = false;
            });
        }

        void CoActive()
        {
            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            // Kills running tweens so their callbacks do not touch this transform or body after
            // destruction.
            if (dieScaleTweener != null && dieScaleTweener.IsPlaying())
            {
                dieScaleTweener.Kill();
            }
            if (dieFallTweener != null && dieFallTweener.IsPlaying())
            {
                dieFallTweener.Kill();
            }
            notification.VisibleChangedEvent -= OnVisibleChanged;
        }
    }
}
