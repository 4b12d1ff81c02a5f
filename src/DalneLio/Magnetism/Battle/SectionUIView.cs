/*
 * Drives the battle HUD for a section: life count, stars, the mode-specific timer or power bar,
 * the end-of-game countdown and the invincible skill button. Awake reads the current section
 * config, shows the widgets for its mode, precomputes star thresholds and per-star bar lengths,
 * and subscribes to controller events and signals; OnDestroy removes them. OnTimeCount and
 * OnTouchTimeCount shrink the bar segment of the star currently at risk, chosen by how many stars
 * have been lost. The end countdown sequence is built once, kept alive, and replayed on later
 * starts.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DalneLio.Magnetism.Battle
{
    public class SectionUIView : MonoBehaviour
    {
        public List<GameObject> StarList;
        public GameObject ClockIcon;
        public Transform GreenBar;
        public GameObject FingerIcon;
        public Transform BlueBar;
        public GameObject HeroIcon;

        public UnityEngine.UI.Text LifeCountText;
        public GameObject[] EndCounts;
        public UnityEngine.UI.Image[] EndCountImages;
        public GameObject EndCountRoot;
        private float endCountOriginZ;
        private Sequence endCountSequence;

        public UnityEngine.UI.Text TimeCountText;
        public UnityEngine.UI.Button InvincibleBtn;
        public UnityEngine.UI.Text InvincilbeText;
        public UnityEngine.UI.Text InvincibleTimerText;
        public UnityEngine.UI.Image HealthMaskImage;
        

        private float originBarLength;
        private float originBarHeight;
        /// <summary>
        /// Star thresholds taken from the section's mode parameters, with the last entry set per
        /// mode. In time limit they are the seconds at which each star is lost; in power limit they
        /// are the power level at which each star falls.
        /// </summary>
        private int[] starNodes;
        /// <summary>
        /// Amount, in seconds or power units, that each bar segment spans; used to scale the
        /// remaining amount to originBarLength.
        /// </summary>
        private int[] barLengths;
        private RectTransform[] bars;
        private Tweener currentTweener;

        private SectionMode sectionMode;
        private SectionTrap[] trapS;
        private GameObject gun;
        /// <summary>
        /// Starts true, so the guard in OnClickReset applies from the first press.
        /// </summary>
        public bool clicked = true;

        void Awake()
        {
            LifeCountText.text = string.Format("{0} / {1}", PlayerModel.Instance.CurrentHealth, GameConfigModel.Instance.HealthMax);
            sectionMode = BattleManager.Instance.CurrentSectionConfig.Mode;
            Transform item = null;
            switch (sectionMode)
            {
                case SectionMode.TimeLimit:
                    GreenBar.gameObject.SetActive(true);
                    ClockIcon.SetActive(true);
                    BattleController.Instance.TimeCountEvent += OnTimeCount;
                    item = GreenBar;
                    break;
                case SectionMode.HeroLimit:
                    HeroIcon.SetActive(true);
                    TimeCountText.gameObject.SetActive(false);
                    break;
                case SectionMode.PowerLimit:
                    BlueBar.gameObject.SetActive(true);
                    FingerIcon.SetActive(true);
                    TimeCountText.text = BattleManager.Instance.CurrentSectionConfig.OriginPower.ToString();
                    BattleController.Instance.TouchTimeCountEvent += OnTouchTimeCount;
                    item = BlueBar;
                    break;
            }

            // Every countdown item is reset to this z, taken from the first item, before the
            // countdown plays.
            endCountOriginZ = EndCounts[0].transform.localPosition.z;
            if (item != null)
            {
                // Each child of the active bar is one segment, in star order; the first child's
                // size is taken as the full size of every segment.
                bars = new RectTransform[item.childCount];
                for (int i = 0; i < bars.Length; i++)
                {
                    bars[i] = item.GetChild(i).GetComponent<RectTransform>();
                }
                originBarLength = bars[0].sizeDelta.x;
                originBarHeight = bars[0].sizeDelta.y;
            }

            var modeParams = BattleManager.Instance.CurrentSectionConfig.ModeParams;
            starNodes = new int[modeParams.Length];
            // The last slot is skipped here and filled per mode below.
            for (int i = 0; i < starNodes.Length - 1; i++)
            {
                starNodes[i] = modeParams[i];
            }

            barLengths = new int[starNodes.Length];
            switch (sectionMode)
            {
                case SectionMode.TimeLimit:
                    // The last node extends the bar by the same gap as between the first two:
                    // params 30 and 60 give nodes 30, 60, 90 and lengths 30, 30, 30.
                    starNodes[starNodes.Length - 1] = 2 * starNodes[1] - starNodes[0];
                    barLengths[0] = starNodes[0];
                    for (int i = 1; i < barLengths.Length; i++)
                    {
                        barLengths[i] = starNodes[i] - starNodes[i - 1];
                    }
                    break;
                case SectionMode.PowerLimit:
                    // Power counts down, so the last node is 0 and each length is the drop between
                    // nodes: origin 100 with params 70 and 40 gives nodes 70, 40, 0 and lengths
                    // 30, 30, 40.
                    starNodes[starNodes.Length - 1] = 0;
                    barLengths[0] = BattleManager.Instance.CurrentSectionConfig.OriginPower - starNodes[0];
                    for (int i = 1; i < barLengths.Length; i++)
                    {
                        barLengths[i] = starNodes[i - 1] - starNodes[i];
                    }
                    break;
            }

            BattleController.Instance.StarChangedEvent += OnStarChanged;

            SignalManager.ChangeHealthNumSignal.AddListener(ChangeHealthNum);
            SignalManager.EndCountStartSignal.AddListener(OnEndCountStart);
            SignalManager.EndCountCancelSignal.AddListener(OnEndCountCancel);
        }

        void Start()
        {
            StartCoroutine(UpdateHealthRecoverMask());
        }

        /// <summary>
        /// Refreshes the health recovery mask once per second until the component's coroutines
        /// stop.
        /// </summary>
        IEnumerator UpdateHealthRecoverMask()
        {
            while (true)
            {
                HealthMaskImage.fillAmount = TimeManager.GetHealthRecoverRemainPercent();
                yield return new WaitForSeconds(1f);
            }
        }

        private void ChangeHealthNum(int value)
        {
            LifeCountText.text = string.Format("{0} / {1}", value, GameConfigModel.Instance.HealthMax);
        }

        private void OnTimeCount(int seconds)
        {
            // For example, 125 seconds shows "02 : 05".
            TimeCountText.text = string.Format("{0:d2} : {1:d2}", seconds / 60, seconds % 60);
            // The number of stars lost so far selects the segment and threshold in play; if the
            // original count is 3 and 2 remain, segment 1 is active.
            var activeStar = BattleController.OriginStarNum - BattleController.Instance.LeftStar;
            // Targets the value one second ahead, and the 0.99s tween reaches it before the next
            // tick. For example, node 30 at 9 seconds leaves 20, so the width becomes
            // originBarLength * 20 / 30.
            var remainTime = starNodes[activeStar] - (seconds + 1);
            remainTime = remainTime > 0 ? remainTime : 0;
            currentTweener = bars[activeStar].DOSizeDelta(new Vector2(originBarLength * remainTime / barLengths[activeStar], originBarHeight), 0.99f);
        }

        private void OnStarChanged()
        {
            if (StarList.Count > 0)
            {
                StarList[0].SetActive(false);
                StarList.RemoveAt(0);
            }
        }

        private void OnTouchTimeCount(float leftPower)
        {
            TimeCountText.text = Convert.ToInt32(leftPower).ToString();
            var activeStar = BattleController.OriginStarNum - BattleController.Instance.LeftStar;
            // Power above the active threshold, floored at zero. Threshold 40, length 30 and
            // leftPower 55 give half a segment width. The size is set directly, with no tween.
            var remainPower = leftPower - starNodes[activeStar];
            remainPower = remainPower > 0 ? remainPower : 0;
            bars[activeStar].sizeDelta = new Vector2(originBarLength * remainPower / barLengths[activeStar], originBarHeight);
        }

        private void OnEndCountStart()
        {
            // Tells the controller to hold the game timer while the countdown runs; cancelling
            // clears the flag.
            BattleController.Instance.IsGoGameStopTime = true;
            for (int i = 0; i < EndCounts.Length; i++)
            {
                EndCounts[i].SetActive(true);
                EndCounts[i].transform.localPosition = new Vector3(0, 0, endCountOriginZ);
                EndCountImages[i].color = new Color(1, 1, 1, 0);
            }
            EndCountRoot.SetActive(true);
            // Built on first use and kept with autokill off, so later starts only rewind and
            // replay it.
            if (endCountSequence == null)
            {
                endCountSequence = DOTween.Sequence();
                // After a 1s wait, each item slides to z 0 while fading in over 0.3s and plays its
                // indexed sound at the start. It stays for 0.7s and then hides. After the last
                // item the root hides and the finish signal is dispatched.
                endCountSequence.AppendInterval(1.0f);

                for (int i = 0; i < EndCounts.Length; i++)
                {
                    // Copy of the loop variable, so each callback captures its own index.
                    var index = i;
                    endCountSequence.Append(EndCounts[i].transform.DOLocalMoveZ(0, 0.3f).OnStart(() => { AudioManager.Instance.PlayWinCountSound(index); }));
                    endCountSequence.Join(EndCountImages[i].DOColor(Color.white, 0.3f));
                    endCountSequence.AppendInterval(0.7f);
                    endCountSequence.AppendCallback(() =>
                    {
                        EndCounts[index].SetActive(false);
                    });
                }
                endCountSequence.AppendCallback(() =>
                {
                    EndCountRoot.SetActive(false);
                    SignalManager.EndCountFinishSignal.Dispatch();
                }
                );
                endCountSequence.SetAutoKill(false);
            }
            else
            {
                // Replays the kept sequence; the items were put back in their start state just
                // above.
                endCountSequence.Restart(true);
            }
        }

        private void OnEndCountCancel()
        {
            BattleController.Instance.IsGoGameStopTime = false;
            if (endCountSequence != null && endCountSequence.IsPlaying())
            {
                // Pauses rather than kills, so the next start signal can restart the same
                // sequence.
                endCountSequence.Pause();
            }
            EndCountRoot.SetActive(false);
        }

        public void OnClickPause()
        {
            DisplayUtil.OpenWindow(Resources.Load<GameObject>("Window/Pause/PauseWindow"));
        }

        public void OnClickReset()
        {
            if (clicked && !GameSceneManager.Instance.CanRestart)
                return;

            clicked = true;

            // With health left, the battle scene restarts and a loss is signalled. With none, the
            // energy refill window opens instead.
            if (PlayerModel.Instance.CurrentHealth > 0)
            {
                GameSceneManager.Instance.RestartBattleScene(GameScene.Battle);
                SignalManager.LoseGameSignal.Dispatch();
            }
            else
            {
                DisplayUtil.OpenWindow(Resources.Load<GameObject>("Window/FillEnergyWindow"));
            }
        }

        public void OnClickAddLife()
        {
            DisplayUtil.OpenWindow(Resources.Load<GameObject>("Window/FillEnergyWindow"));
        }

        public void OnClickInvincible()
        {
            // With charges left, the skill is used and the button is disabled for 2s to stop
            // repeated presses. Otherwise the skill point shop opens.
            if (PlayerModel.Instance.InvincibleNum > 0)
            {
                HeroSkillCtr.Instance.Invincible(true);

                InvincibleBtn.interactable = false;
                StartCoroutine(CoCanClick());
            }
            else
            {
                DisplayUtil.ShowSkillPointShopWindow();
            }
        }

        IEnumerator CoCanClick()
        {
            yield return new WaitForSeconds(2f);
            InvincibleBtn.interactable = true;
        }

        /// <summary>
        /// Shows the button and a gun effect only when the native root has more than three traps;
        /// otherwise it returns before touching text or colours. The trap lookup is cached after
        /// the first call, and the gun is created once and parented to the native root.
        /// </summary>
        public void SetInvincibleButtonState()
        {
            if( trapS == null) trapS = GameTotalManager.Instance.nativeRoot.GetComponentsInChildren<SectionTrap>();
            if (trapS.Length > 3)
            {
                if (InvincibleBtn == null) return;
                InvincibleBtn.gameObject.SetActive(true);
                if (gun == null)
                {
                    gun = Instantiate(Resources.Load<GameObject>("Common/GunFx"));
                    gun.transform.SetParent(GameTotalManager.Instance.nativeRoot.transform, false);
                }

            }
            else return;
            // The count text colour and the gun's visibility follow whether any charges remain.
            if (PlayerModel.Instance.InvincibleNum <= 0)
            {
                InvincilbeText.color = InvincibleBtn.colors.disabledColor;
                gun.SetActive(false);
            }
            else
            {
                InvincilbeText.color = InvincibleBtn.colors.normalColor;
                gun.SetActive(true);
            }

            // The timer text dims while the trap effect is active.
            if (HeroSkillCtr.Instance.TrapEffective)
            {
                InvincibleTimerText.color = InvincibleBtn.colors.disabledColor;
            }else
            {
                InvincibleTimerText.color = InvincibleBtn.colors.normalColor;
            }


            InvincilbeText.text = string.Format("{0}", PlayerModel.Instance.InvincibleNum.ToString());
        }

        public void SetInvincibleTimerText(float timer)
        {
            // A negative timer shows as zero; other values are scaled by 100 and formatted with
            // the "0:00" pattern.
            var minute = timer < 0 ? 0 : (timer * 100);
            if (InvincibleTimerText != null)
            {
                InvincibleTimerText.text = minute.ToString("0:00");
            }
        }

        void OnDestroy()
        {
            if (currentTweener != null && currentTweener.IsPlaying())
            {
                currentTweener.Kill();
            }

            // Unsubscribes only the mode event that Awake subscribed, then the shared event and
            // the signals.
            switch (sectionMode)
            {
                case SectionMode.TimeLimit:
                    BattleController.Instance.TimeCountEvent -= OnTimeCount;
                    break;
                case SectionMode.PowerLimit:
                    BattleController.Instance.TouchTimeCountEvent -= OnTouchTimeCount;
                    break;
            }
            if (gun != null) Destroy(gun);
            SignalManager.ChangeHealthNumSignal.RemoveListener(ChangeHealthNum);
            BattleController.Instance.StarChangedEvent -= OnStarChanged;
            SignalManager.EndCountStartSignal.RemoveListener(OnEndCountStart);
            SignalManager.EndCountCancelSignal.RemoveListener(OnEndCountCancel);
        }
    }
}
