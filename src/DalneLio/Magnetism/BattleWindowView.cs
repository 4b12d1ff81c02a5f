/*
 * Drives the battle's win, lose and pause popups, with OperateType choosing the case. On a win,
 * Start saves the result; on a win or loss it loads the map mark; on a win it shows the best
 * record; on pause it nearly freezes time. A coroutine then waits half a real second, plays one to
 * three stars or a background fade, and sets animationFinished. Every button waits for that flag
 * and for the mark load, and most use _clicked so that a scene change fires only once. Continuing
 * may instead return to the menu, where a one-shot scene event plays the unlock animation on the
 * new map.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DalneLio.Magnetism.Battle;
using I2.Loc;
using System.Linq;

namespace DalneLio.Magnetism
{
    public class BattleWindowView : MonoBehaviour
    {
        /// <summary>
        /// Resources paths for maps below 9; the current map number is appended, e.g. map 3 gives
        /// "Window/Win/WinMapMarkCanvas3".
        /// </summary>
        private const string MapWinMarkPath = "Window/Win/WinMapMarkCanvas";
        private const string MapLoseMarkPath = "Window/Lose/LoseMapMarkCanvas";

        #region Language Sprite name
        private const string cnSpriteName = "cn";
        private const string koSpriteName = "ko";
        private const string enSpriteName = "en";
        private const string jaSpriteName = "ja";
        private const string twSpriteName = "tw";
        #endregion Language

        private const string UnlockSkeletonAnimationPath = "SectionMaps/UnlockSkeletonAnimation";

        public Image AudioImage;
        public Sprite AudioOnSprite;
        public Sprite AudioOffSprite;

        public GameObject BestScoreGO;
        public SkeletonAnimation PauseAnimation;
        public Image BGImage;

        public Transform MapMarkParentTrans;

        public StarFX[] StarFXs;

        public Text TimeText;

        private bool animationFinished = false;

        public GameObject BGFX;

        /// <summary>
        /// Selects which branch Start, YieldSlideStar and CreateMapMark take; set on the window
        /// object, not in this code.
        /// </summary>
        public OPERATE_TYPE OperateType = OPERATE_TYPE.PAUSE_TYPE;

        /// <summary>
        /// Starts true so that the pause window, which never loads a mark, is not blocked.
        /// CreateMapMark sets it false until the mark exists.
        /// </summary>
        private bool _loadMarkComplete = true;

        private int nextSectionId;
        private bool shouldNextSectionOpen;

        private string errorMessageKey;

        /// <summary>
        /// Once set it is never cleared here, so after RestartGame, GoonGame, BackHome or
        /// ContinueGame starts, further presses do nothing.
        /// </summary>
        private bool _clicked = false;
        public bool IsClicked { get { return _clicked; } }

        public Image titleTextImg;
        public Sprite[] titleImgS;

        public Transform musicTr;
        public Transform continueTr;

        [Header("Hide window")]
        public GameObject[] HideObjs;

        void Start()
        {
            #region Pop up to star goon button disable
            // The continue button is greyed out on the win window for section ids of 814 and above
            // that are not activity sections. It is also greyed out on the last Hallowmas section,
            // whatever the window.
            if ((BattleManager.Instance.CurrentSection >= 814
                && name.Equals("WinWindow(Clone)")
                && !ActivitySectionDataConfig.IsActivitySection(BattleManager.Instance.CurrentSection))
                || BattleManager.Instance.CurrentSection == ActivitySectionDataConfig.HallowmasSectionIds.Last())
            {
                var goonBtn = GameObject.Find("GoonButton");
                if (goonBtn)
                {
                    goonBtn.GetComponent<Button>().interactable = false;
                }
            }
            #endregion

            switch (OperateType)
            {
                case OPERATE_TYPE.WIN_TYPE:
                    SetTitleTextLanguage();
                    SavePassSection();
                    CreateMapMark();
                    ShowBestTime();
                    AudioManager.Instance.PlayWinSound();
                    break;
                case OPERATE_TYPE.LOSE_TYPE:
                    SetTitleTextLanguage();
                    CreateMapMark();
                    AudioManager.Instance.PlayLoseSound();
                    break;
                case OPERATE_TYPE.PAUSE_TYPE:

                    // Time is set almost to zero, not to zero, so scaled motion effectively stops.
                    // YieldSlideStar's wait is in real seconds and still runs.
                    Time.timeScale = Tags.PauseTimeScale;

                    AudioImage.sprite = AudioManager.Instance.SoundOff ? AudioOffSprite : AudioOnSprite;
                    break;
            }
            // Runs for every window type. Buttons stay inert until this coroutine sets
            // animationFinished.
            StartCoroutine(YieldSlideStar());
        }

        private void SetTitleTextLanguage()
        {
            Sprite spriteObj;
            string currLanguage = LocalizationManager.CurrentLanguageCode;
            // Picks the title sprite whose name contains the language tag, with English as the
            // fallback. If no sprite name matches, Array.Find gives null and the image is cleared.
            if (currLanguage.Equals("zh-CN"))
            { spriteObj = Array.Find(titleImgS, sender => sender.name.Contains(cnSpriteName)); }
            else if (currLanguage.Equals(koSpriteName))
            { spriteObj = Array.Find(titleImgS, sender => sender.name.Contains(koSpriteName)); }
            else if (currLanguage.Equals(jaSpriteName))
            { spriteObj = Array.Find(titleImgS, sender => sender.name.Contains(jaSpriteName)); }
            else if (currLanguage.Equals("zh-TW"))
            { spriteObj = Array.Find(titleImgS, sender => sender.name.Contains(twSpriteName)); }
            else
            { spriteObj = Array.Find(titleImgS, sender => sender.name.Contains(enSpriteName)); }
            titleTextImg.sprite = spriteObj;
        }

        private void SavePassSection()
        {
            // The third argument is the mode's result: total seconds for TimeLimit, 0 for
            // HeroLimit, and the remaining power rounded to an int for PowerLimit.
            switch (BattleController.Instance.SectionConfig.Mode)
            {
                case SectionMode.TimeLimit:
                    BattleModel.Instance.SaveSectionPass(BattleManager.Instance.CurrentSection,
                        BattleController.Instance.LeftStar,
                        BattleController.Instance.TotalSeconds, SectionMode.TimeLimit, BattleManager.Instance.CurrentPlayMode);

                    break;
                case SectionMode.HeroLimit:
                    BattleModel.Instance.SaveSectionPass(BattleManager.Instance.CurrentSection,
                        BattleController.Instance.LeftStar, 0, SectionMode.HeroLimit, BattleManager.Instance.CurrentPlayMode);
                    break;
                case SectionMode.PowerLimit:
                    BattleModel.Instance.SaveSectionPass(BattleManager.Instance.CurrentSection,
                        BattleController.Instance.LeftStar, Convert.ToInt32(BattleController.Instance.LeftPower), SectionMode.PowerLimit, BattleManager.Instance.CurrentPlayMode);
                    break;
            }
        }

        private void CreateMapMark()
        {
            // Blocks every button until the mark is in place. On the asset-loading path, that
            // happens only when the callback runs.
            _loadMarkComplete = false;
            string markPath = null;
            // Maps 9 and up load the mark from the section's prefab asset. The path's second
            // segment names the asset, e.g. a win on map 10 gives "window/WinMapMarkCanvas10", so
            // "WinMapMarkCanvas10" is taken from "newprefabs/section{MapID}.prefab".
            if (BattleManager.Instance.CurrentMap >= Tags.loadOnlineFromMapID)
            {
                switch (OperateType)
                {
                    case OPERATE_TYPE.WIN_TYPE:
                        markPath = "window/WinMapMarkCanvas"
                        + BattleManager.Instance.CurrentMap;
                        break;
                    case OPERATE_TYPE.LOSE_TYPE:
                        markPath = "window/LoseMapMarkCanvas"
                        + BattleManager.Instance.CurrentMap;
                        break;
                }

                AssetLoadManager.Instance.LoadObject<GameObject>(string.Format("newprefabs/section{0}.prefab", 
                    BattleController.Instance.SectionConfig.MapID), markPath.Split('/')[1], 
                    pref => 
                    {
                        GameObject markGo = Instantiate(pref);
                        markGo.transform.SetParent(MapMarkParentTrans, false);
                        _loadMarkComplete = true;
                    });
            }
            else
            {
                switch (OperateType)
                {
                    case OPERATE_TYPE.WIN_TYPE:
                        markPath = MapWinMarkPath + BattleManager.Instance.CurrentMap;
                        break;
                    case OPERATE_TYPE.LOSE_TYPE:
                        markPath = MapLoseMarkPath + BattleManager.Instance.CurrentMap;
                        break;
                }
                // Lower maps load synchronously from Resources, so the flag is restored within the
                // same call.
                GameObject pref = Resources.Load<GameObject>(markPath);
                GameObject go = Instantiate(pref);
                go.transform.SetParent(MapMarkParentTrans, false);
                _loadMarkComplete = true;
            }
        }

        private void ShowBestTime()
        {
            // Start calls this after SavePassSection. It reads the stored record for the current
            // section in the current play mode, not this run's result.
            switch (BattleController.Instance.SectionConfig.Mode)
            {
                case SectionMode.TimeLimit:
                    int totalSeconds = 0;
                    switch (BattleManager.Instance.CurrentPlayMode)
                    {
                        case PlayMode.Day:
                            totalSeconds = PlayerModel.Instance.DayTimeRecordDic[BattleManager.Instance.CurrentSection];
                            break;
                        case PlayMode.Night:
                            totalSeconds = PlayerModel.Instance.NightTimeRecordDic[BattleManager.Instance.CurrentSection];
                            break;
                    }

                    // The record is shown as minutes and seconds, with minutes capped at 59. For
                    // example, 3725 seconds gives min 62, capped to 59, and sec 5, so "59 : 05".
                    int min = totalSeconds / 60;
                    min = min > 59 ? 59 : min;
                    int sec = totalSeconds % 60;
                    TimeText.text = string.Format("{0:d2} : {1:d2}", min, sec);
                    break;
                case SectionMode.HeroLimit:
                    BestScoreGO.SetActive(false);
                    break;
                case SectionMode.PowerLimit:
                    switch (BattleManager.Instance.CurrentPlayMode)
                    {
                        case PlayMode.Day:
                            // PowerLimit reuses the same record dictionaries and shows the stored
                            // value as a plain number.
                            TimeText.text = PlayerModel.Instance.DayTimeRecordDic[BattleManager.Instance.CurrentSection].ToString();
                            break;
                        case PlayMode.Night:
                            TimeText.text = PlayerModel.Instance.NightTimeRecordDic[BattleManager.Instance.CurrentSection].ToString();
                            break;
                    }
                    break;
            }
        }

        IEnumerator YieldSlideStar()
        {
            // Waits in real time because the pause window has already set timeScale almost to
            // zero.
            yield return CoroutineUtil.WaitForRealSeconds(0.5f);

            TouchMask.Instance.SwitchTouchMask(false, false);

            switch (OperateType)
            {
                case OPERATE_TYPE.WIN_TYPE:

                    // Each star starts from the previous star's callback. Star 0 always plays;
                    // star 1 plays only when LeftStar is at least 2, and star 2 only at 3. With
                    // LeftStar 2, stars 0 and 1 play and the second callback sets
                    // animationFinished.
                    StarFXs[0].StartFX(() =>
                    {
                        AudioManager.Instance.PlayStarFXSound(0);

                        if (BattleController.Instance.LeftStar <= 1)
                        {
                            animationFinished = true;
                        }
                        else
                        {
                            StarFXs[1].StartFX(() =>
                            {
                                AudioManager.Instance.PlayStarFXSound(1);

                                if (BattleController.Instance.LeftStar <= 2)
                                {
                                    animationFinished = true;
                                }
                                else
                                {
                                    StarFXs[2].StartFX(() =>
                                    {
                                        AudioManager.Instance.PlayStarFXSound(2);

                                        animationFinished = true;
                                    });
                                }
                            });
                        }
                    });

                    // On a win, the background fade runs alongside the star chain, and only the
                    // chain sets the finished flag.
                    BGImage.DOColor(DisplayUtil.MaskBgColor, 0.3f);
                    break;
                case OPERATE_TYPE.LOSE_TYPE:
                    BGImage.DOColor(DisplayUtil.MaskBgColor, 0.3f).OnComplete(() =>
                    {
                        animationFinished = true;
                    });
                    BGFX.SetActive(true);
                    break;
                case OPERATE_TYPE.PAUSE_TYPE:
                    BGImage.DOColor(DisplayUtil.MaskBgColor, 0.3f).OnComplete(() =>
                    {
                        animationFinished = true;
                    });
                    break;
            }

        }

        public void RestartGame()
        {
            if (animationFinished && _loadMarkComplete)
            {
                // With no health left, the player is offered the energy refill window instead, and
                // _clicked stays unset so they can retry later.
                if (PlayerModel.Instance.CurrentHealth > 0)
                {
                    if (_clicked)
                        return;

                    _clicked = true;
                    GameSceneManager.Instance.RestartBattleScene(GameScene.Battle);
                }
                else
                {
                    DisplayUtil.ShowOKCancelWindow("Notify_LackLife", () =>
                    {
                        DisplayUtil.OpenWindow(Resources.Load<GameObject>("Window/FillEnergyWindow")
                                                                         , null,
                                                                           0.5f);
                    });
                }
            }
        }

        public void GoonGame()
        {
            if (animationFinished && _loadMarkComplete)
            {
                if (PlayerModel.Instance.CurrentHealth > 0)
                {
                    // The next section id is worked out before the unlock check. Both the scene
                    // change and the paid unlock in ShowUnlockMapWindow need it.
                    nextSectionId = BattleModel.Instance.
                    GetHardNextSectionId(BattleManager.Instance.CurrentSection);

                    switch (BattleManager.Instance.CurrentPlayMode)
                    {
                        case PlayMode.Day:
                            int lackStarNum, lackMoneyNum;
                            // When the map cannot be unlocked, the out values give the stars and
                            // money still missing.
                            shouldNextSectionOpen = BattleModel.Instance.
                            CanNextMapUnlockDayModel(BattleManager.Instance.CurrentSection,
                                                        out lackStarNum,
                                                        out lackMoneyNum);
                            // Either ShouldBackToMapIfEndOfSection switches to the menu itself, or
                            // this branch switches straight to the next battle.
                            if (shouldNextSectionOpen)
                            {
                                if (_clicked)
                                    return;
                                _clicked = true;
                                //检查下一个关卡是否为地图尽头
                                if (!ShouldBackToMapIfEndOfSection())
                                {
                                    BattleManager.Instance.IsWinPreSection = true;
                                    AudioManager.Instance.GoToNextSectionChangeBattleBG = true;
                                    // Both flags and the new section are set before ChangeScene so
                                    // the battle scene it loads reads them.
                                    BattleManager.Instance.CurrentSection = nextSectionId;
                                    GameSceneManager.Instance
                                    .ChangeScene(GameScene.Battle,
                                    null, true, true, true);
                                }
                            }
                            else
                            {
                                // When something is missing, the paid unlock offer is shown. When
                                // nothing is missing but the map still won't open, a notice is
                                // shown instead.
                                if (lackStarNum != 0 || lackMoneyNum != 0)
                                {
                                    ShowUnlockMapWindow(lackStarNum, lackMoneyNum);
                                }
                                else
                                {
                                    DisplayUtil.ShowOKCancelWindow("Notify_Completed");
                                }
                            }
                            break;
                        case PlayMode.Night:
                            // Night mode only moves on below section 814. From 814 up it always
                            // shows the notice.
                            if (BattleManager.Instance.CurrentSection < 814)
                            {
                                shouldNextSectionOpen = BattleModel.Instance.
                                CanNextMapUnlockNightModel(BattleManager.Instance.CurrentSection);

                                if (shouldNextSectionOpen)
                                {
                                    if (_clicked)
                                        return;
                                    _clicked = true;
                                    //检查下一个关卡是否为地图尽头
                                    if (!ShouldBackToMapIfEndOfSection())
                                    {
                                        BattleManager.Instance.IsWinPreSection = true;
                                        AudioManager.Instance.GoToNextSectionChangeBattleBG = true;
                                        BattleManager.Instance.CurrentSection = nextSectionId;
                                        GameSceneManager.Instance
                                        .ChangeScene(GameScene.Battle,
                                        null, true, true, true);
                                    }
                                }
                                else
                                {
                                    DisplayUtil.ShowOKWindow("Notify_Lock_Map_Night");
                                }
                            }
                            else
                            {
                                DisplayUtil.ShowOKCancelWindow("Notify_Completed");
                            }
                            break;
                    }
                }
                else
                {
                    DisplayUtil.ShowOKCancelWindow("Notify_LackLife", () =>
                    {
                        DisplayUtil.OpenWindow(Resources.Load<GameObject>("Window/FillEnergyWindow")
                                                                         , null,
                                                                           0.5f);
                    });
                }
            }
        }

        /// <summary>
        /// Back to map if end of section.
        /// </summary>
        /// <returns><c>true</c>, if end of section, <c>false</c> otherwise.</returns>
        private bool ShouldBackToMapIfEndOfSection()
        {
            //部分关卡的情况会有点特殊，比如第一张的第15关，这个关卡在day模式下比较特殊，就算第14关胜利了，也不能算解锁了
            bool shouldBackToMap = false;
            // Only section ids ending in 14 qualify, with 814 excluded. For example, 214 % 100 is
            // 14, so after section 214 the player returns to the map; 814 stays in battle.
            if (BattleManager.Instance.CurrentSection % 100 == 14 && BattleManager.Instance.CurrentSection != 814)
            {
                shouldBackToMap = true;
                // CurrentMap is advanced before the scene change. The unlock handler later looks
                // up this new map.
                BattleManager.Instance.CurrentMap++;

                // The handler is subscribed before ChangeScene so it catches the scene-transition
                // event that the change is meant to raise.
                GameSceneManager.Instance.SceneTransedEvent += ShowUnlockMapAnimationInMenuScene;
                GameSceneManager.Instance.ChangeScene(GameScene.Menu, null, true, true, true);
            }
            return shouldBackToMap;
        }

        private void ShowUnlockMapAnimationInMenuScene(GameScene scene)
        {
            // The handler unsubscribes first, so it runs for only one transition.
            GameSceneManager.Instance.SceneTransedEvent -= ShowUnlockMapAnimationInMenuScene;
            // Takes the first SectionButton under the newly current map and spawns the unlock
            // animation at its lock object's position.
            GameObject mapGo = MapViewController.Instance.CurrentMapDic[BattleManager.Instance.CurrentMap];
            SectionButton secButton = mapGo.GetComponentInChildren<SectionButton>();
            Debug.Log(secButton.SectionID + "  pos:" + secButton.transform.position);
            GameObject skeletonGo = Resources.Load<GameObject>(UnlockSkeletonAnimationPath);
            Instantiate(skeletonGo, secButton.LockGO.transform.position, Quaternion.identity);
        }

        /// <summary>
        /// Shows the unlock map window.
        /// </summary>
        /// <param name="unlockNextMapStarNum">Stars lacking to unlock the next map.</param>
        /// <param name="unlockNextMapMoneyNum">Money needed to unlock the next map.</param>
        private void ShowUnlockMapWindow(int unlockNextMapStarNum, int unlockNextMapMoneyNum)
        {
            Action okCallback = null;
            // If the player cannot afford the unlock, OK leads to the diamond shop. Otherwise OK
            // takes the money and moves the player's progress to the next section.
            if (PlayerModel.Instance.MoneyNum < unlockNextMapMoneyNum)
            {
                okCallback = () =>
                {
                    DisplayUtil.ShowDiamondShopWindow();
                };
            }
            else
            {
                okCallback = () =>
                {
                    PlayerModel.Instance.MoneyNum -= unlockNextMapMoneyNum;
                    PlayerModel.Instance.NewDaySection = nextSectionId;
                    // The map index comes from the section id, e.g. nextSectionId 301 gives 301 /
                    // 100 - 1 = 2.
                    PlayerModel.Instance.NewSectionMap = (nextSectionId / 100) - 1;
                    PlayerModel.Instance.SavePlayerModel();
                };
            }
            // Money is passed before stars, the reverse of this method's parameter order.
            DisplayUtil.ShowOKCancelWindow("Notify_Consumption_Map",
                                           okCallback,
                                           null,
                                           null,
                                           unlockNextMapMoneyNum, unlockNextMapStarNum);
        }

        public void BackHome()
        {
            if (animationFinished && _loadMarkComplete)
            {
                if (_clicked)
                    return;
                _clicked = true;

                // Leaving from pause must restore normal time and the pause animation's speed
                // before the scene changes.
                Time.timeScale = 1f;

                if (PauseAnimation != null)
                {
                    PauseAnimation.timeScale = 1f;
                }

                // Stops the battle before leaving. The endless scene also gets its own exit
                // handling.
                BattleController.Instance.IsPlaying = false;

                if (GameSceneManager.Instance.CurrentScene == GameScene.EndlessBattle)
                    EndlessBattleController.Instance.OnOutScene();

                GameSceneManager.Instance.ChangeScene(GameScene.Menu, null, true, true, true);
            }
        }

        public void MusicButton()
        {
            if (animationFinished && _loadMarkComplete)
            {
                // Without musicTr, sound toggles at once. Otherwise the button grows to 1.13 and
                // back over two 0.15 second loops, and sound toggles only when that finishes.
                if (musicTr == null)
                {
                    AudioManager.Instance.ChangeAudioState(!AudioManager.Instance.SoundOff);
                    AudioImage.sprite = AudioManager.Instance.SoundOff ?
                    AudioOffSprite : AudioOnSprite;
                }
                else
                {
                    musicTr.DOScale(1.13f, 0.15f).SetAutoKill(true).SetLoops(2, LoopType.Yoyo).
                  OnComplete(() =>
                  {
                      AudioManager.Instance.ChangeAudioState(!AudioManager.Instance.SoundOff);
                      AudioImage.sprite = AudioManager.Instance.SoundOff ?
                      AudioOffSprite : AudioOnSprite;
                  });
                }
            }
        }

        public void ContinueGame()
        {
            if (animationFinished && _loadMarkComplete)
            {
                if (_clicked)
                    return;
                _clicked = true;

                // Either way the window closes, normal time is restored once it has closed, the
                // background is cleared, and an endless battle is unpaused with its obstacles
                // resumed.
                if (continueTr == null)
                {
                    DisplayUtil.CloseWindow(gameObject,
                            () =>
                            {
                                Time.timeScale = 1f;
                            });

                    BGImage.color = new Color(0, 0, 0, 0);

                    if (GameSceneManager.Instance.CurrentScene ==
                       GameScene.EndlessBattle)
                    {
                        EndlessBattleController.Instance.IsPause = false;
                        EndlessBattleController.Instance.ContinueAllObstacle();
                    }
                }
                else
                {
                    // The same steps, run after a 1.13 scale pulse of the continue button.
                    continueTr.DOScale(1.13f, 0.15f).SetAutoKill(true)
                              .SetLoops(2, LoopType.Yoyo)
                              .OnComplete(() =>
                    {
                        DisplayUtil.CloseWindow(gameObject,
                        () =>
                        {
                            Time.timeScale = 1f;
                        });

                        BGImage.color = new Color(0, 0, 0, 0);

                        if (GameSceneManager.Instance.CurrentScene ==
                           GameScene.EndlessBattle)
                        {
                            EndlessBattleController.Instance.IsPause = false;
                            EndlessBattleController.Instance.ContinueAllObstacle();
                        }
                    });
                }
            }
        }
        public void EnableWindow(bool enable)
        {
            // With no list set, nothing is toggled. Otherwise every listed object is shown or
            // hidden together.
            if (HideObjs == null)
            {
                return;
            }
            for (int i = 0; i < HideObjs.Length; i++)
            {
                HideObjs[i].SetActive(enable);
            }
        }
    }
}
