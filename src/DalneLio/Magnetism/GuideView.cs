/*
 * Runs a tutorial overlay for a map or battle section. In the battle scene, the current section ID
 * picks one guide: a three-step Spine finger animation, a timed popup window, a blinking bar, or a
 * delayed click hint. In the menu scene, on the object named UIMap_Day_0(Clone) when NewDaySection
 * is 100, it plays a UFO drop and fades in stars. Start runs both init paths, and each returns
 * early unless the scene matches. Update turns left clicks into the next finger step or a call to
 * ToggleSpineAnimation, gated by the shouldPlayComplete, isGoNextStep and firstMapNotUpdate flags.
 * Cleanup ends by destroying this object or this component, and OnDestroy kills the tweens it
 * created and removes the map-entry listener.
 */
using DalneLio.Magnetism.Battle;
using DG.Tweening;
using Spine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism
{
    public class GuideView : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Read in Awake from the battle's current section config; it selects which guide runs and
        /// which cleanup branch ToggleSpineAnimation takes.
        /// </summary>
        private int currentMapID;

        /// <summary>
        /// Looping blink tweens created by Guide306; OnDestroy kills them, which fires their OnKill
        /// restore.
        /// </summary>
        private List<Tweener> tweens;
        /// <summary>
        /// Taken from this object in Awake; FixDisplayTime replaces both with the instantiated
        /// finger's components.
        /// </summary>
        private MeshRenderer meshRenderer;
        private SkeletonAnimation skeletonAnim;

        /// <summary>
        /// While true in battle, ToggleSpineAnimation destroys the whole object for maps other than
        /// 100, 101 and 102; the menu path clears it.
        /// </summary>
        private bool displayOnce = true;
        /// <summary>
        /// Set in the menu for every map except the day-0 one, and makes Update ignore input
        /// entirely.
        /// </summary>
        private bool firstMapNotUpdate;
        /// <summary>
        /// While true, clicks never reach ToggleSpineAnimation; it is set while a guide is playing
        /// and cleared when the guide may be dismissed.
        /// </summary>
        private bool shouldPlayComplete;

        /// <summary>
        /// Spine animation names in groups of three consecutive steps, one group per language;
        /// Guide100_102_101 picks a group's first index and state_Complete advances within the
        /// group.
        /// </summary>
        private static string[] stepS = new string[] { "01", "02", "03", "11", "12", "13", "21", "22", "23", "31", "32", "33", "41", "42", "43", };

        /// <summary>
        /// ufo spine动画部分
        /// </summary>
        private Transform section_1_root;

        /// <summary>
        /// Enabled only in FixDisplayTime, so its "in" animation starts there.
        /// </summary>
        private SkeletonAnimation ufoSA;
        private Image[] starsImg;

        /// <summary>
        /// One fade tween per star, parallel to starsImg.
        /// </summary>
        private Tweener[] starsTween;

        /// <summary>
        /// Parent whose SectionHero children are faded out and back in by the tutorial guide.
        /// </summary>
        private Transform nativeRoot;

        /// <summary>
        /// If unassigned, the menu intro stops before the UFO is enabled.
        /// </summary>
        public GameObject fingerPref;

        /// <summary>
        /// 当前手指点击到了第几步
        /// </summary>
        private int stepIndex;
        /// <summary>
        /// Set when a step has finished and another step follows; the next click plays
        /// stepS[stepIndex].
        /// </summary>
        private bool isGoNextStep;
        private Tweener playTweener;
        /// <summary>
        /// Child 0 of this object, shrunk to zero scale after each step.
        /// </summary>
        private Transform playTr;
        /// <summary>
        /// Hero position when Guide200 started; CheckIsCannotWin measures how far the hero has
        /// moved from it.
        /// </summary>
        private Vector3 originPos;
        private Transform hero;
        /// <summary>
        /// Half-seconds accumulated while the hero is away from originPos.
        /// </summary>
        private float timer;
        /// <summary>
        /// Guide text moved onto the UI canvas, so destroying this object does not remove it.
        /// </summary>
        private Transform textTr200;

        /// <summary>
        /// Runs before Start, so currentMapID and nativeRoot are ready for both init paths. It
        /// needs BattleManager.Instance and an object named NativeRoot.
        /// </summary>
        private void Awake()
        {
            meshRenderer = this.gameObject.GetComponent<MeshRenderer>();
            skeletonAnim = this.gameObject.GetComponent<SkeletonAnimation>();

            this.currentMapID = BattleManager.Instance.CurrentSectionConfig.ID;
            nativeRoot = GameObject.Find("NativeRoot").transform;
        }

        void Start()
        {
            InitGuideSectionInternal();

            InitGuideSectionOuter();
        }

        private void InitGuideSectionOuter()
        {
            // Only the menu scene runs the UFO and star intro.
            if (GameSceneManager.Instance.CurrentScene != GameScene.Menu)
                return;

            // With this cleared, a menu click in ToggleSpineAnimation reaches the branch that
            // destroys only this component.
            this.displayOnce = false;

            if (this.name == "UIMap_Day_0(Clone)" && PlayerModel.Instance.NewDaySection == 100)
            {
                // Blocks clicks until the finger has appeared; FixDisplayTime clears it.
                this.shouldPlayComplete = true;

                InitUfoAndStar();

                WaitMaskClearThenPlayAnimation();
            }
            else
            {
                // On every other map, Update returns at once, so the guide never reacts to clicks.
                this.firstMapNotUpdate = true;
            }
        }

        private void InitUfoAndStar()
        {
            // Needs an object named Map0InSpine, whose child Images are the stars.
            this.section_1_root = GameObject.Find("Map0InSpine").transform;
            this.ufoSA = section_1_root.GetComponentInChildren<SkeletonAnimation>();
            this.starsImg = section_1_root.GetComponentsInChildren<Image>();
            this.starsTween = new Tweener[this.starsImg.Length];
            this.ufoSA.enabled = false;
            // The animation is set while the component is disabled, so it plays only once
            // FixDisplayTime enables it.
            this.ufoSA.AnimationName = "in";

            Array.ForEach(this.starsImg, delegate (Image star)
            {
                // Only alpha is zeroed, so the later fade to 1 restores the original tint.
                star.color = new Color(star.color.r, star.color.g, star.color.b, 0.0f);
            });

        }

        private void WaitMaskClearThenPlayAnimation()
        {
            // While the black mask is still fading, it waits for EnterMapSignal; the map ID the
            // signal passes is ignored, and OnDestroy removes the listener.
            if (BlackMaskView.Instance.State != BlackMaskView.FadeState.Normal)
            {
                SignalManager.EnterMapSignal.AddListener(DisplayGuideFingerAndUfoDrop);
            }
            else
            {
                DisplayGuideFingerAndUfoDrop(0);
            }
        }

        private void DisplayGuideFingerAndUfoDrop(int mapID)
        {
            if (fingerPref == null)
            {
                return;
            }

            StartCoroutine(FixDisplayTime());
        }

        /// <summary>
        /// Starts the UFO, waits 1.5 s, then adds the finger under this object and fades all stars
        /// in over 1 s. Because shouldPlayComplete is then cleared, the next click hides the finger
        /// and destroys this component.
        /// </summary>
        private IEnumerator FixDisplayTime()
        {
            this.ufoSA.enabled = true;
            yield return new WaitForSeconds(1.5f);

            GameObject finger = Instantiate(fingerPref);
            finger.transform.SetParent(this.transform, false);
            this.meshRenderer = finger.GetComponent<MeshRenderer>();
            this.skeletonAnim = finger.GetComponent<SkeletonAnimation>();

            // Draws the finger on the Window layer at order -1.
            this.skeletonAnim.GetComponent<Renderer>().sortingLayerName = "Window";
            this.skeletonAnim.GetComponent<Renderer>().sortingOrder = -1;

            for (int i = 0; i < this.starsImg.Length; i++)
            {
                this.starsTween[i] = this.starsImg[i].DOFade(1.0f, 1f).SetAutoKill(true);
            }

            this.shouldPlayComplete = false;
        }

        /// <summary>
        /// 因为更换地图需要新手引导，故在Start中执行整个引导函数
        /// </summary>
        private void InitGuideSectionInternal()
        {
            // Only the battle scene runs the section guides; in other scenes the menu path handles
            // setup.
            if (GameSceneManager.Instance.CurrentScene != GameScene.Battle)
            {
                return;
            }

            // Maps 100, 101 and 102 share the step-by-step finger tutorial.
            if (this.currentMapID == 100 || this.currentMapID == 102 ||
                this.currentMapID == 101)
            {
                Guide100_102_101();
            }
            else if (currentMapID == 107)
            {
                this.GuideByWindow("Guide/Guide107Image");
            }
            else if (currentMapID == 200)
            {
                this.GuideByWindow("Guide/Guide200Image");
            }
            else if (currentMapID == 306)
            {
                this.Guide306();
            }
            else if (currentMapID == 407)
            {
                //延迟执行，因为FuryItemPosition.FuryItemInit有回调StartGoTime的可能
                this.Invoke("Guide407", 1f);
            }
        }

        /// <summary>
        /// 新手引导关卡
        /// </summary>
        private void Guide100_102_101()
        {
            // Selects each language's first step: zh-CN 0, ko 6, ja 9, zh-TW 12, and en or any
            // other code 3.
            switch (I2.Loc.LocalizationManager.CurrentLanguageCode)
            {
                case "zh-CN":
                    stepIndex = 0;
                    break;
                case "ko":
                    stepIndex = 6;
                    break;
                case "ja":
                    stepIndex = 9;
                    break;
                case "zh-TW":
                    stepIndex = 12;
                    break;
                case "en":
                default:
                    stepIndex = 3;
                    break;
            }

            isGoNextStep = false;

            // Expects child 1 to carry a SpriteRenderer shadow, which dims the scene to 0.45
            // alpha.
            Transform shadowTr = this.transform.GetChild(1);
            this.playTr = this.transform.GetChild(0);
            shadowTr.GetComponent<SpriteRenderer>().DOFade(0.45f, 0.5f).SetAutoKill(true);

            SectionHero[] heros = this.nativeRoot.GetComponentsInChildren<SectionHero>();
            // Heroes are faded fully out so only the guide is visible; ReleaseControlAndDestroy
            // fades them back.
            Array.ForEach(heros, delegate (SectionHero sender)
            {
                SwitchRenderFade(sender.transform, 0f);
                SwitchSpineFade(sender.transform, 0f);
            });

            shouldPlayComplete = true;
            // Engages the touch mask until CoDestroy releases it.
            TouchMask.Instance.SwitchTouchMask(true, true);

            this.skeletonAnim.state.SetAnimation(0, stepS[stepIndex], false);
            // Each finished step calls state_Complete until the last step of the group removes the
            // handler.
            this.skeletonAnim.state.Complete += state_Complete;
        }

        /// <summary>
        /// Trace for en: after step 3, 3 % 3 = 0, so stepIndex becomes 4 and the next click plays
        /// it; after 4 it becomes 5; after 5, 5 % 3 = 2, so the handler is removed and
        /// shouldPlayComplete is cleared, and the next click dismisses the guide. The "continue"
        /// toast shows in every case.
        /// </summary>
        private void state_Complete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            float playTime = 0;
            // The zero-duration scale tween hides playTr, and the step logic runs in its
            // OnComplete.
            this.playTr.DOScale(0, playTime).SetAutoKill(true).SetEase(Ease.OutBack)
                    .OnComplete(delegate
                    {
                        if (stepIndex % 3 < 2)
                        {
                            stepIndex++;
                            isGoNextStep = true;
                        }
                        else
                        {
                            shouldPlayComplete = false;
                            this.skeletonAnim.state.Complete -= state_Complete;
                        }

                        // Arguments supply the same prompt per language.
                        string msgText = I2.Loc.LocalizationManager.GetCurrentLanguageOfText("点击继续", "Click to continue", "続行をクリック", "Click to continue", "点击继续");
						ToastView.Instance.ShowMsg(msgText);
                    });
        }

        /// <summary>
        /// Reverses the tutorial setup: the shadow fades out and heroes fade in, and each finished
        /// 0.55 s hero skeleton fade starts CoDestroy.
        /// </summary>
        private void ReleaseControlAndDestroy()
        {
            Transform shadowTr = this.transform.GetChild(1);
            shadowTr.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).SetAutoKill(true);

            SectionHero[] heros = this.nativeRoot.GetComponentsInChildren<SectionHero>();
            Array.ForEach(heros, delegate (SectionHero sender)
            {
                SwitchRenderFade(sender.transform, 1f);
                SwitchSpineFade(sender.transform, 1f, 0.55f, delegate
                {
                    StartCoroutine(CoDestroy());
                });
            });
        }

        /// <summary>
        /// Waits one fixed update, releases the touch mask, starts the battle timer, then removes
        /// the guide object.
        /// </summary>
        private IEnumerator CoDestroy()
        {
            yield return new WaitForFixedUpdate();

            TouchMask.Instance.SwitchTouchMask(false, false);

            BattleController.Instance.StartGoTime();

            GameObject.Destroy(this.gameObject);
        }

        /// <summary>
        /// Fades the material of every SpriteRenderer under root and runs block once per renderer
        /// when its fade ends.
        /// </summary>
        private void SwitchRenderFade(Transform root, float alpha, float duration = 0.5f, Action block = null)
        {
            Renderer[] rends = root.GetComponentsInChildren<SpriteRenderer>();
            Array.ForEach(rends, delegate (Renderer rend)
            {
                rend.material.DOFade(alpha, duration).SetAutoKill(true).OnComplete(delegate
                {
                    if (block != null)
                        block();
                });
            });
        }

        private void SwitchSpineFade(Transform root, float alpha, float duration = 0.5f, Action block = null)
        {
            SkeletonAnimation[] sas = root.GetComponentsInChildren<SkeletonAnimation>();
            Array.ForEach(sas, delegate (SkeletonAnimation sa)
{
                // The tween starts from the opposite extreme: fading to 0 starts at 1, and any
                // other target starts at 0. For example, alpha 1 runs from 0 to 1.
                float doAlpha = alpha == 0 ? 1 : 0;
    DOTween.To(delegate
    {
        return doAlpha;
    }, delegate (float x)
    {
        doAlpha = x;
        // Writes white with the tweened alpha, replacing any skeleton tint.
        sa.skeleton.SetColor(new Color(1f, 1f, 1f, doAlpha));
    }, alpha, duration).SetAutoKill(true).OnComplete(delegate
    {
        if (block != null)
            block();
    });
            });
        }

        /// <summary>
        /// Opens a popup prefab from Resources and fades its first child's Image to the mask alpha.
        /// If the window has a TimerUtil, it counts down 3 and then fades the background out,
        /// closes the window, starts the battle timer in TimeLimit mode, and destroys this object;
        /// without a TimerUtil, the window stays open.
        /// </summary>
        private void GuideByWindow(string windowPrefPath)
        {
            // Keeps clicks from toggling the guide while the window sequence runs.
            shouldPlayComplete = true;

            DisplayUtil.OpenWindow(Resources.Load<GameObject>(windowPrefPath), delegate (GameObject obj)
            {
                Image bg = obj.transform.GetChild(0).GetComponent<Image>();
                bg.DOFade(DisplayUtil.MaskBgColor.a, DisplayUtil.WINDOW_BG_ANIMATION_TIME).SetAutoKill(true).OnComplete(delegate
            {
                TimerUtil timeUtil = obj.GetComponentInChildren<TimerUtil>();
                if (timeUtil != null)
                {
                    timeUtil.CountDown(3, delegate
                {
                    bg.DOFade(0f, DisplayUtil.WINDOW_BG_ANIMATION_TIME).SetAutoKill(true).OnComplete(delegate
                        {
                             DisplayUtil.CloseWindow(obj, delegate
                            {
                                if (BattleController.Instance.SectionConfig.Mode == SectionMode.TimeLimit)
                                {
                                    BattleController.Instance.StartGoTime();
                                }
                                GameObject.Destroy(this.gameObject);
                            });
                        });
                    });
                }
            });
            }, DisplayUtil.WINDOW_OPEN_TIME);
        }

        /// <summary>
        /// Runs the same close sequence as GuideByWindow after a fixed 4 s delay instead of a
        /// countdown.
        /// </summary>
        private IEnumerator CoCloseGuideWindowAndStartGame(GameObject go, Image bg)
        {
            yield return new WaitForSeconds(4f);

            bg.DOFade(0f, DisplayUtil.WINDOW_BG_ANIMATION_TIME).SetAutoKill(true).OnComplete(delegate
            {
                DisplayUtil.CloseWindow(go, delegate
                {
                    if (BattleController.Instance.SectionConfig.Mode == SectionMode.TimeLimit)
                    {
                        BattleController.Instance.StartGoTime();
                    }
                    GameObject.Destroy(this.gameObject);
                });
            });
        }

        /// <today>
        /// 第二关新手引导
        /// </today>
        private void Guide200()
        {
            // Child 0 is the guide text; the method gives up if no RedCube(Clone) exists.
            this.textTr200 = this.transform.GetChild(0);
            GameObject hero = GameObject.Find("RedCube(Clone)");
            if (hero == null)
            {
                return;
            }
            this.hero = hero.transform;
            this.textTr200.SetParent(GameTotalManager.Instance.defaulCanvas.transform, false);
            this.textTr200.localScale = Vector3.one;

            // From here, CheckIsCannotWin polls every 0.5 s against this start position.
            this.originPos = this.hero.localPosition;
            this.InvokeRepeating("CheckIsCannotWin", 0f, 0.5f);
        }

        /// <summary>
        /// Time counts only on polls where the hero is more than 2 units from its start. After 11
        /// such polls (11 × 0.5 = 5.5), polling stops and the finger is placed, reset and enabled.
        /// </summary>
        private void CheckIsCannotWin()
        {
            if (this.hero == null)
            {
                CancelInvoke("CheckIsCannotWin");
                return;
            }
            if (Vector3.Distance(this.hero.localPosition, this.originPos) > 2f)
            {
                this.timer += 0.5f;
                if (this.timer >= 5.5f)
                {
                    CancelInvoke("CheckIsCannotWin");

                    meshRenderer.transform.localPosition = new Vector3(0.28f, 3.55f, 0f);
                    this.skeletonAnim.Reset();
                    this.ToggleSpineAnimation(true);
                }
            }
        }

        /// <today>
        /// 第四关新手引导
        /// </today>
        private void Guide306()
        {
            // With displayOnce set, a later ToggleSpineAnimation call in battle destroys this
            // object, and OnDestroy then kills the blink tweens.
            this.displayOnce = true;
            this.tweens = new List<Tweener>();
            // The marker moves under TimeCount but keeps the local offset it had here, with unit
            // scale.
            Transform tr = this.transform.GetChild(0);
            GameObject timeCount = GameObject.Find("TimeCount");
            if (tr == null || timeCount == null)
            {
                return;
            }

            Vector3 srcLocalPos = tr.transform.localPosition;

            tr.SetParent(timeCount.transform, false);

            tr.localPosition = srcLocalPos;
            tr.localScale = Vector3.one;

            GameObject bar = GameObject.Find("BlueBar");
            Image[] imgs = bar.GetComponentsInChildren<Image>();
            Array.ForEach(imgs, delegate (Image sender)
            {
                Color srcCol = sender.color;
                Tweener tween = sender.DOFade(0, 0.7f);
                tween.SetEase(Ease.Linear);
                // Loop count -1 with Yoyo blinks each BlueBar image between its colour and
                // transparent until the tween is killed.
                tween.SetLoops(-1, LoopType.Yoyo);
                // When killed, the tween restores the image's original colour and removes the
                // moved marker; the null checks skip objects Unity has already destroyed.
                tween.OnKill(delegate
                {
                    if (sender != null)
                    {
                        sender.color = srcCol;
                    }

                    if (tr != null)
                    {
                        GameObject.Destroy(tr.gameObject);
                    }
                });
                this.tweens.Add(tween);
            });
        }

        /// <today>
        /// 第5关新手引导
        /// </today>
        private void Guide407()
        {
            // Runs through Invoke one second after Start; it activates the direct child named
            // Guide113Click when one exists.
            Transform tr = this.transform.FindChild("Guide113Click");
            if (tr == null)
            {
                return;
            }
            tr.gameObject.SetActive(true);
        }


        // Update is called once per frame
        void Update()
        {
            if (this.firstMapNotUpdate)
                return;

            // A left click or touch can do two things: dismiss the guide when allowed, and play
            // the next tutorial step when one is pending.
            if (Input.GetMouseButtonDown(0))
            {
                if (!this.shouldPlayComplete)
                {
                    this.ToggleSpineAnimation();
                }

                if (this.isGoNextStep)
                {
                    // Cleared first so one click plays exactly one step.
                    isGoNextStep = false;

                    ToastView.Instance.HideMsg();
                    this.skeletonAnim.state.SetAnimation(0, stepS[stepIndex], false);
                }
            }
        }

        /// <summary>
        /// Renderer handling comes first, then destruction: in battle a non-tutorial map loses the
        /// whole object, in the menu only this component is removed, and the tutorial maps leave
        /// destruction to CoDestroy.
        /// </summary>
        private void ToggleSpineAnimation(bool displayOrHide = false)
        {
            if (meshRenderer != null && skeletonAnim != null)
            {
                if ((this.currentMapID == 100 || this.currentMapID == 102 ||
                    this.currentMapID == 101) &&
                    GameSceneManager.Instance.CurrentScene == GameScene.Battle)
                {
                    // Set again so further clicks cannot restart the fade while the 1 s fade-out
                    // and ReleaseControlAndDestroy run.
                    shouldPlayComplete = true;
                    SwitchRenderFade(this.transform, 0f);
                    SwitchSpineFade(this.transform, 0f, 1f, ReleaseControlAndDestroy);
                    ToastView.Instance.HideMsg();
                }
                else
                {
                    // Update passes the default false, which hides the finger; CheckIsCannotWin
                    // passes true to show it.
                    meshRenderer.enabled = displayOrHide;
                    skeletonAnim.enabled = displayOrHide;
                }

                if (this.currentMapID == 200)
                {
                    if (GameSceneManager.Instance.CurrentScene == GameScene.Battle)
                    {
                        if (textTr200 != null)
                        {
                            // The text was moved to the canvas, so it has to be destroyed
                            // separately.
                            GameObject.Destroy(this.textTr200.gameObject);
                        }
                    }
                }
            }

            if (displayOnce && GameSceneManager.Instance.CurrentScene == GameScene.Battle)
            {
                if (this.currentMapID == 100 || this.currentMapID == 102 ||
                this.currentMapID == 101)
                {

                }
                else
                {
                    GameObject.Destroy(this.gameObject);
                }
            }
            else if (!firstMapNotUpdate && GameSceneManager.Instance.CurrentScene == GameScene.Menu)
            {
                // Only this component is destroyed, leaving the map object and the finger under
                // it.
                GameObject.Destroy(this);
            }
        }

        void OnDestroy()
        {
            if (this.tweens != null)
            {
                this.tweens.ForEach(delegate (Tweener sender)
                {
                    sender.Kill();
                });
            }

            // Removes the listener WaitMaskClearThenPlayAnimation may have added.
            SignalManager.EnterMapSignal.RemoveListener(DisplayGuideFingerAndUfoDrop);

            if (starsTween != null)
            {
                // Entries are null-checked because FixDisplayTime may not have filled the array.
                Array.ForEach(starsTween, delegate (Tweener tween)
                {
                    if (tween != null)
                        tween.Kill();
                });
            }

            if (this.playTweener != null)
            {
                this.playTweener.Kill();
            }
        }
    }
}
