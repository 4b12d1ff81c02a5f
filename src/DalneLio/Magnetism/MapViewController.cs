/*
 * Shows the day or night map strip as a sliding row of prefabs. Around the current index it keeps
 * a window of up to three maps loaded, and it places each map at its index times MapWidth under
 * one parent transform. Drag gestures and index signals move that parent with a DOTween slide.
 * After the slide, the far map is destroyed and the next neighbour is loaded. Cloud objects at map
 * borders are handed between neighbouring maps or created, then pulled open. Dragging is allowed
 * again only after a progress counter reaches three and the cloud tweens have stopped.
 */
using DalneLio.Magnetism.Battle;
using DG.Tweening;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalneLio.Magnetism
{
	public class MapViewController : MonoBehaviour
	{
        #region Public Fields
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it refers to the live controller only while
        /// one exists.
        /// </summary>
        public static MapViewController Instance = null;

        
        public Transform UIMapParentTransform;
        /// <summary>
        /// Static gate for every drag handler and for SlideToMapByIndex. CoMakeCanDrag sets it true
        /// once a move has finished; DisableDraggable clears it when a move starts.
        /// </summary>
        public static bool CanDrag;
        /// <summary>
        /// Keyed by map index, not by load order. GetStartMapIndex and GetEndMapIndex scan the keys
        /// for the lowest and highest loaded index, which decide which map is destroyed after a
        /// slide.
        /// </summary>
        public Dictionary<int, GameObject> CurrentMapDic = new Dictionary<int, GameObject>();

        /// <summary>
        /// The map centred on screen. A resting parent sits at local x = -CurrentIndex * MapWidth,
        /// so index 3 rests at -34.08 with a width of 11.36.
        /// </summary>
        [HideInInspector]
        public int CurrentIndex
        {
            get;
            private set;
        }
        #endregion

        #region Private Fields
        private GameObject MapGroundObject;
        /// <summary>
        /// Reset to 8 in Awake before it sizes mapRequestS, so the valid map indices run 0 to 7.
        /// </summary>
        private int MapsNum = 8;
        /// <summary>
        /// Size of the window loaded by CreateMaps.
        /// </summary>
        private int ShowMapNum = 3;

        private string DayMapsPath = "SectionMaps/UIMap_Day_";

        private string DayGroundPath = "SectionMaps/MapDayGround";
        private string NightGroundPath = "SectionMaps/MapNightGround";
        /// <summary>
        /// CreateMaps fixes this at 11.36. The texture-based fallback in CreateMapByIndex applies
        /// only while it is still 0.
        /// </summary>
        private float MapWidth;
        /// <summary>
        /// Where the current drag began. DragEnd uses it only for the sign of the x movement, and
        /// it is moved to the cursor whenever Dragging clamps the parent.
        /// </summary>
        private Vector3 StartMousePosition = Vector3.zero;
        private float SlipDuration = 0.3f;
        /// <summary>
        /// Counts load steps during a move. AddProgressAndCheckIsAllMapLoaded re-enables dragging
        /// when the count lands exactly on 3.
        /// </summary>
        private int _mapCreateProgress = 0;
        /// <summary>
        /// Holds the previous cursor position, so Dragging can apply only the movement since the
        /// last frame.
        /// </summary>
        private Vector3 CurrentMapParentPosition = Vector3.zero;


        /// <summary>
        /// One async Resources load per map index, all started in Awake, so CreateMapByIndex only
        /// has to wait for completion.
        /// </summary>
        private ResourceRequest[] mapRequestS;


        private string CloudPath = "SectionMaps/MapCloudSpine";
        private const int cloudsShowedNum = 2;
        private const string cloudNameLeft = "cloud_Left";
        private const string cloudNameRight = "cloud_Right";
        private GameObject cloudPref;
        /// <summary>
        /// Slot 0 is the left border cloud of the current map and slot 1 the right one.
        /// PullOpenCloud fills both slots.
        /// </summary>
        private Transform[] clouds = new Transform[cloudsShowedNum];
        private GameObject maskCloud;

        private Tweener slipTweener;
        /// <summary>
        /// Pull tweens per slot. IsPullCloudsComplete polls them before drag or index slides are
        /// allowed.
        /// </summary>
        private Tweener[] cloudsPullTweenerS = new Tweener[cloudsShowedNum];
        private float pullDuration = 0.3f;
        private Vector3[] cloudsTargetPos = new Vector3[cloudsShowedNum];
        /// <summary>
        /// Closed local positions of the border clouds. ResetCloudPos and the cloud hand-over write
        /// these back.
        /// </summary>
        private Vector3 cloudPosLeft = new Vector3(-5.64f, 0, 0);
        private Vector3 cloudPosRight = new Vector3(5.72f, 0, 0);
        /// <summary>
        /// World X targets for the opened clouds. AdaptCloudPos scales them once at startup.
        /// </summary>
        private float targetXLeft = -6.3f;
        private float targetXRight = 6.6f;
        private SkeletonAnimation[] cloudSpineS = new SkeletonAnimation[cloudsShowedNum];
        private float _randomPlayInterval = 3f;
        private List<SingleSpineAnimator> _animationList;

        /// <summary>
        /// True during a cool-down after each drag end. While set, all three drag handlers do
        /// nothing.
        /// </summary>
        private bool minimumDragGapKeeper;
        
        #endregion

        #region public void functions
        /// <summary>
        /// 创建地图
        /// </summary>
        private void CreateMaps()
        {
            // Announces the starting index before any map exists.
            SignalManager.SlideMapSignal.Dispatch(CurrentIndex);
            ExchangeGround();
            // Picks a three-map window that stays inside 0..MapsNum-1. Index 0 gives maps 0-2,
            // index 4 gives 3-5, and index 7 is shifted back by two to give 5-7.
            int startIndex = CurrentIndex > 0 ? CurrentIndex - 1 : CurrentIndex;
            startIndex = CurrentIndex >= MapsNum - 1 ? CurrentIndex - 2 : startIndex;
            for (int i = startIndex; i < startIndex + ShowMapNum; i++)
            {
                // Only the last map of the window gets a callback. It runs when that map is
                // placed, which then sets up and opens the clouds of the current map.
                if (i < startIndex + ShowMapNum - 1)
                {
                    StartCoroutine(CreateMapByIndex(i));
                }
                else
                {
                    StartCoroutine(CreateMapByIndex(i, true, () =>
                    {
                        CheckAndMakeCloud();
                        PullOpenCloud();
                        LoadingMapComplete();
                        
                        QuickActionManager.Instance.DoQuickActionIfNeed();
                    }));
                }
            }
            // Assigned after the coroutines start. The local-load coroutines first yield on their
            // request, so by the time they place their maps they see this width.
            MapWidth = 11.36f;
            // Moves the parent so the current map sits at the origin without a tween. Index 2
            // gives x = -22.72.
            UIMapParentTransform.localPosition = new Vector3(-CurrentIndex * MapWidth, 0, 0);
        }

        /// <summary>
        /// Instantiates one map under the map parent at x = index * MapWidth and records it in
        /// CurrentMapDic. It then invokes the optional callback and adds one progress step. An
        /// index that is already loaded only adds the step.
        /// </summary>
        private IEnumerator CreateMapByIndex(int index, bool isEnd = true, Action sender = null)
        {
            // The progress step still counts, so a window that partly overlaps loaded maps still
            // reaches three steps.
            if (CurrentMapDic.ContainsKey(index))
            {
                AddProgressAndCheckIsAllMapLoaded();
                yield break;
            }
            // Indices at or above this threshold come from an asset bundle through a callback;
            // lower ones come from the preloaded Resources requests.
            if (index >= Tags.loadOnlineFromMapID)
            {
                // The coroutine does not wait for this callback. The progress step at the end of
                // the coroutine runs once LoadObject returns, and the map is placed whenever the
                // callback fires.
                AssetLoadManager.Instance.LoadObject<GameObject>(
                    "newprefabs/maps.prefab",
                    "UIMap_Day_" + index.ToString(),
                    (GameObject pref) => 
                    {
                        GameObject CloneMap = Instantiate(pref);
                        CurrentMapDic.Add(index, CloneMap);
                        if (MapWidth == 0)
                        {
                            SpriteRenderer sp = CloneMap.GetComponent<SpriteRenderer>();
                            if (sp != null)
                            {
                                // Sprite width in pixels divided by 100. A 1136-pixel texture
                                // gives 11.36 units.
                                MapWidth = sp.sprite.texture.width / 100f;
                            }
                        }
                        Transform mapTransform = CloneMap.transform;
                        mapTransform.SetParent(UIMapParentTransform, false);
                        mapTransform.localPosition = new Vector3(index * MapWidth, 0f, 0f);
                        if (sender != null)
                        {
                            sender();
                        }
                    });
            }
            else
            {
                // Waits on the request started in Awake. If that request has already finished, the
                // wait lasts a single frame.
                ResourceRequest request = mapRequestS[index];
                yield return request;

                GameObject CloneMap = Instantiate(request.asset as GameObject);
                CurrentMapDic.Add(index, CloneMap);
                if (MapWidth == 0)
                {
                    SpriteRenderer sp = CloneMap.GetComponent<SpriteRenderer>();
                    if (sp != null)
                    {
                        MapWidth = sp.sprite.texture.width / 100f;
                    }
                }
                Transform mapTransform = CloneMap.transform;
                mapTransform.SetParent(UIMapParentTransform, false);
                mapTransform.localPosition = new Vector3(index * MapWidth, 0f, 0f);
                if (sender != null)
                {
                    sender();

                }
            }
            AddProgressAndCheckIsAllMapLoaded();
        }

        /// <summary>
        /// Called once per finished load step and once per LoadingMapComplete. Example for a middle
        /// drag step: the counter is set to 1, LoadingMapComplete raises it to 2, and the
        /// coroutine's own step raises it to 3, which starts CoMakeCanDrag.
        /// </summary>
        private void AddProgressAndCheckIsAllMapLoaded()
        {
            ++_mapCreateProgress;
            //目前一开始创建三个 这里要判断三个
            if (_mapCreateProgress < 3)
            {
                return;
            }
            //此处需要保证只执行一次 暂时判断这个数是否相等
            if (_mapCreateProgress == 3)
            {
                // Only a count of exactly 3 starts the coroutine.
                StartCoroutine(CoMakeCanDrag());
            }
            else
            {
                // An overshoot past 3 restarts the count at 1 instead of triggering again.
                _mapCreateProgress = 1;
            }
        }

        /// <summary>
        /// Waits at least one frame, then waits until both cloud pull tweens stop playing. It then
        /// enables dragging and starts the looping "ani" Spine animation on each cloud found by
        /// PullOpenCloud.
        /// </summary>
        private IEnumerator CoMakeCanDrag()
        {
            yield return null;
            while (!IsPullCloudsComplete())
            {
                yield return null;
            }
            CanDrag = true;
            for (int i = 0; i < cloudSpineS.Length; i++)
            {
                if (cloudSpineS[i] != null)
                {
                    cloudSpineS[i].state.SetAnimation(0, "ani", true);
                }
            }
        }

        /// <summary>
        /// Removes the map and destroys its GameObject. An index that is not loaded is a no-op.
        /// </summary>
        private void DestroyMapByListIndex(int index)
        {
            GameObject go;
            if (!CurrentMapDic.TryGetValue(index, out go))
            {
                return;
            }
            if (CurrentMapDic.Remove(index))
            {
                Destroy(go);
            }
        }

        /// <summary>
        /// Destroys the lowest loaded index, which is the map left behind after moving forward.
        /// </summary>
        private void DestroyAheadMap()
        {
            // With an empty dictionary, GetStartMapIndex would return its MapsNum sentinel, so the
            // lookup is skipped.
            if (CurrentMapDic.Count == 0)
            {
                return;
            }
            DestroyMapByListIndex(GetStartMapIndex());
        }

        /// <summary>
        /// Destroys the highest loaded index, which is the map left behind after moving backward.
        /// </summary>
        private void DestroyEndMap()
        {
            if (CurrentMapDic.Count == 0)
            {
                return;
            }
            DestroyMapByListIndex(GetEndMapIndex());
        }

        /// <summary>
        /// Tweens the parent from its present x to -MapWidth * CurrentIndex over SlipDuration. When
        /// the tween completes it opens the clouds, then runs destroyAction and action, and finally
        /// dispatches the entered index. Each caller changes CurrentIndex first, so the tween
        /// always runs toward the new index.
        /// </summary>
        private void Slip(Action action = null, Action destroyAction = null)
        {
            Vector3 originVec = UIMapParentTransform.localPosition;
            Vector3 targetVec = new Vector3(-MapWidth * CurrentIndex, originVec.y, originVec.z);
            // Clamps the target at the same left bound that Dragging uses, -MapWidth *
            // (BattleModel.ShowMapNum - 1).
            if (targetVec.x < -MapWidth * (BattleModel.ShowMapNum - 1))
            {
                targetVec.x = -MapWidth * (BattleModel.ShowMapNum - 1);
            }
            // The getter returns the captured start vector, so the tween interpolates from where
            // the parent was when Slip was called.
            slipTweener = DOTween.To(() => originVec, (newVec) =>
            {
                UIMapParentTransform.localPosition = newVec;
            }, targetVec, SlipDuration).SetAutoKill().OnComplete
                (() =>
                {
                    // Clouds are pulled before destroyAction and action run, so the maps they
                    // belong to are still loaded at that point.
                    PullOpenCloud();
                    if (destroyAction != null)
                    {
                        destroyAction();
                    }
                    if (action != null)
                    {
                        action();
                    }
                    SignalManager.EnterMapSignal.Dispatch(CurrentIndex);
                });
        }

        /// <summary>
        /// Multiplies the cloud targets in place. It is called once in Awake; each further call
        /// would scale them again.
        /// </summary>
        public void AdaptCloudPos()
        {
            float adaptRate = SizeAdapter.GetAdaptRate();
            targetXLeft *= adaptRate;
            targetXRight *= adaptRate;
        }

        /// <summary>
        /// 这个函数用于判断是否满足解锁条件
        /// </summary>
        /// <param name="targetMapId"></param>
        /// <returns></returns>
        public bool IsMapLocked(int targetMapId = -1,int targetSectionID = -1)
        {
            // Converts a section id to a map index as id / 100 - 1. Section 305 gives map 2.
            if(targetSectionID != -1)
                targetMapId = targetSectionID / 100 - 1;
            
            //检查之前有没有解锁过
            if (BattleManager.Instance.CurrentPlayMode == PlayMode.Day && PlayerModel.Instance.NewSectionMap >= targetMapId)
            {
                return false;
            }
            //第一张地图不用检查
            if (targetMapId <= 0)
            {
                // Map 0 and any negative default are always open.
                return false;
            }
            //已经走到最后一张了 不能往后
            if (targetMapId >= MapsNum)
            {
                // Indices past the last map are always locked.
                return true;
            }
            bool result = false;
            int unlockStarNum = BattleModel.Instance.Maps[targetMapId].UnlockStar;
            int unlockMoneyNum = BattleModel.Instance.Maps[targetMapId].UnlockMoney;
            switch (BattleManager.Instance.CurrentPlayMode)
            {
                case PlayMode.Day:
                    {
                        // Day mode: moving past the newest unlocked map always counts as locked
                        // unless the auto-unlock branch below clears it.
                        if (targetMapId > PlayerModel.Instance.NewSectionMap)
                        {
                            result = true;
                            //如果滑动的距离大于1或者点的不是使用允许通过的关数的话
                            PlayerModel.Instance.UpdateStarNum();
                            if (PlayerModel.Instance.StarNum < BattleModel.Instance.Maps[targetMapId].UnlockStar) //星星数量不足
                            {
								// A plain notice is shown when the newest section's last two
								// digits are under 14, or when the target is more than one map
								// ahead of the view or of the unlocked progress. Otherwise the
								// player is offered a paid unlock.
								if((PlayerModel.Instance.NewDaySection % 100 < 14) || (targetMapId - CurrentIndex > 1) || (targetMapId - PlayerModel.Instance.NewSectionMap > 1))
								{
									DisplayUtil.ShowOKWindow("Notify_Lock_Map", null, null, unlockStarNum);
								}
								else
								{
                                ShowUnlockWindow(targetMapId, unlockStarNum, unlockMoneyNum);
								}
                            }
                            else
                            {
                                // With enough stars, a newest section ending in 14 that has a
                                // nonzero star record unlocks the next map for free. It advances
                                // NewDaySection to that map's hundred, e.g. map 2 becomes section
                                // 300, saves, and reports the map as open.
                                if (PlayerModel.Instance.NewDaySection % 100 == 14 &&
                                PlayerModel.Instance.DayStarRecordDic.ContainsKey(PlayerModel.Instance.NewDaySection) &&
                                PlayerModel.Instance.DayStarRecordDic[PlayerModel.Instance.NewDaySection] != 0)
                                {
                                    PlayerModel.Instance.NewSectionMap++;
                                    PlayerModel.Instance.NewDaySection = (PlayerModel.Instance.NewSectionMap + 1) * 100;
                                    PlayerModel.Instance.SavePlayerModel();
                                    UnlockMapUpdateMapView();
                                    result = false;
                                }
								else if((PlayerModel.Instance.NewDaySection % 100 < 14) || (targetMapId - CurrentIndex > 1) || (targetMapId - PlayerModel.Instance.NewSectionMap > 1))
								{
									DisplayUtil.ShowOKWindow("Notify_Lock_Map", null, null, unlockStarNum);
								}
                                else
                                {
                                    ShowUnlockWindow(targetMapId, unlockStarNum, unlockMoneyNum);
                                }
                            }

                        }
                        break;
                    }
                case PlayMode.Night:
                    {
                        // Night mode is gated only while NewDaySection is below 814; from 814 on,
                        // every night map is open.
                        if (PlayerModel.Instance.NewDaySection < 814)
                        {
                            // Night map m needs day progress of at least (m + 1) * 100 + 114. Map
                            // 0 needs 214 and map 2 needs 414.
                            if (((targetMapId + 1) * 100 + 114) > PlayerModel.Instance.NewDaySection)
                            {
                                DisplayUtil.ShowOKWindow("Notify_Lock_Map_Night");
                                result = true;
                            }
                            
                        }
                        else
                        {
                            result = false;
                        }
                        break;
                    }
            }
            
            return result;
        }

        /// <summary>
        /// Asks the player to unlock the map for unlockMoneyNum. If the balance is too low, the
        /// confirm button opens the diamond shop instead. Otherwise confirming sets the map as
        /// newest, sets the section to (targetMapId + 1) * 100 (target 3 gives 400), deducts the
        /// money, saves and refreshes the section button.
        /// </summary>
        private void ShowUnlockWindow(int targetMapId, int unlockStarNum, int unlockMoneyNum)
        {
            if (PlayerModel.Instance.MoneyNum < unlockMoneyNum)
            {
                DisplayUtil.ShowOKCancelWindow("Notify_Consumption_Map", () =>
                    {
                    DisplayUtil.ShowDiamondShopWindow();
                    }, null, null, unlockMoneyNum, unlockStarNum);
            }
            else
            {
                DisplayUtil.ShowOKCancelWindow("Notify_Consumption_Map", () =>
                    {
                    PlayerModel.Instance.NewSectionMap = targetMapId;

                    PlayerModel.Instance.NewDaySection = (targetMapId + 1) * 100;
                    PlayerModel.Instance.MoneyNum -= unlockMoneyNum;
                    PlayerModel.Instance.SavePlayerModel();
                    UnlockMapUpdateMapView();
                    }, null, null, unlockMoneyNum, unlockStarNum);
            }
        }

        /// <summary>
        /// Looks for the child SectionButton whose id equals the new NewDaySection and refreshes it
        /// in day mode. A button with that id is expected to exist under this object.
        /// </summary>
        private void UnlockMapUpdateMapView()
        {
            SectionButton[] sectionButtonS = transform.GetComponentsInChildren<SectionButton>();
            Array.Find(sectionButtonS, s =>
            {
                return s.SectionID == PlayerModel.Instance.NewDaySection;
            }).UpdateButtonState(PlayMode.Day);
        }

        /// <summary>
        /// Steps to the next higher index. When the next map is locked, it slides back to rest with
        /// the counter at 2, so LoadingMapComplete brings it to 3 and re-enables dragging.
        /// </summary>
        private void DragEndTowardLeft()
        {
            // Nothing happens at the last map, and the call does not re-enable dragging.
            if (CurrentIndex == MapsNum - 1)
            {
                return;
            }

            // Closes the right-hand cloud of the farthest loaded map before the view moves toward
            // it.
            ResetCloudPos(GetEndMapIndex());
            if (this.IsMapLocked(CurrentIndex + 1))
            {
                _mapCreateProgress = 2;
                Slip(LoadingMapComplete);
                return;
            }
            // Moving from index 6 to 7, the window 5-7 is already loaded, so nothing is loaded or
            // destroyed.
            if (CurrentIndex == MapsNum - 2)
            {
                CurrentIndex++;
                CheckAndMakeCloud();
                _mapCreateProgress = 2;
                Slip(LoadingMapComplete);

                return;
            }
            else if (CurrentIndex == 0)
            {
                ResetCloudPos(CurrentIndex + 1);
                CurrentIndex++;
                CheckAndMakeCloud();
                _mapCreateProgress = 2;
                Slip(LoadingMapComplete);
            }
            else
            {

                // Middle case, for example 3 to 4 with maps 2-4 loaded. After the slide, map 5 is
                // loaded and map 2, the lowest key, is destroyed; the counter is set to 1 so those
                // two steps bring it to 3.
                if (CurrentIndex != MapsNum - 1)
                {
                    CurrentIndex++;
                    CheckAndMakeCloud();
                    Slip(() => {
                        _mapCreateProgress = 1;
                        StartCoroutine(CreateMapByIndex(CurrentIndex + 1, true, LoadingMapComplete));
                        DestroyAheadMap();
                    });
                }
                else
                {
                    _mapCreateProgress = 2;
                    Slip(LoadingMapComplete);
                }
            }
        }

        /// <summary>
        /// Steps to the next lower index. It mirrors DragEndTowardLeft but has no lock check. At
        /// index 0 it only slides back to rest.
        /// </summary>
        private void DragEndTowardRight()
        {
            // Closes the left-hand cloud of the lowest loaded map before the view moves toward it.
            ResetCloudPos(GetStartMapIndex());
            // Moving from index 1 to 0 keeps the window 0-2 loaded.
            if (CurrentIndex == 1)
            {
                CurrentIndex--;
                CheckAndMakeCloud();
                _mapCreateProgress = 2;
                Slip(LoadingMapComplete);

                return;
            }
            else if (CurrentIndex == MapsNum - 1)
            {
                ResetCloudPos(MapsNum - 2);
                CurrentIndex--;
                CheckAndMakeCloud();
                _mapCreateProgress = 2;
                Slip(LoadingMapComplete);


            }
            else
            {
                // Middle case, for example 4 to 3 with maps 3-5 loaded. After the slide, map 2 is
                // loaded and map 5, the highest key, is destroyed.
                if (CurrentIndex != 0)
                {
                    CurrentIndex--;
                    CheckAndMakeCloud();
                    Slip(() => {
                        _mapCreateProgress = 1;
                        StartCoroutine(CreateMapByIndex(CurrentIndex - 1, false, LoadingMapComplete));
                        DestroyEndMap();
                    });
                }
                else
                {
                    _mapCreateProgress = 2;
                    Slip(LoadingMapComplete);

                }


            }
        }


        #endregion public void functions

        #region MessageDelegates
        /// <summary>
        /// Records the cursor as both the drag origin and the previous-frame position.
        /// </summary>
        private void DragStart(Gesture gesture)
        {
            if (!CanDrag)
            {
                return;
            }
            if (minimumDragGapKeeper)
            {
                return;
            }
            CurrentMapParentPosition = Input.mousePosition;
            StartMousePosition = Input.mousePosition;
        }

        /// <summary>
        /// Moves the parent by the cursor's x change since the last frame, scaled by 1/100, so 50
        /// pixels move it 0.5 units. The result is clamped between 0 and the left bound used by
        /// Slip.
        /// </summary>
        private void Dragging(Gesture gesture)
        {
            if (!CanDrag)
            {
                return;
            }
            if (minimumDragGapKeeper)
            {
                return;
            }
            Vector3 deltaPos = (Input.mousePosition - CurrentMapParentPosition);
            CurrentMapParentPosition = Input.mousePosition;

            deltaPos = new Vector3(deltaPos.x / 100f, 0, 0);

            // At the last map, leftward movement is ignored entirely.
            if (deltaPos.x <= 0 && CurrentIndex == MapsNum - 1)
            {
                return;
            }
            UIMapParentTransform.localPosition += deltaPos;
            Vector3 curVec = UIMapParentTransform.localPosition;
            // When the parent is clamped at either end, the drag origin moves to the cursor. The
            // release direction is then measured from the clamp point.
            if (curVec.x > 0)
            {
                curVec.x = 0;
                UIMapParentTransform.localPosition = curVec;

                StartMousePosition = Input.mousePosition;
            }
            if (curVec.x < -MapWidth * (BattleModel.ShowMapNum - 1))
            {
                curVec.x = -MapWidth * (BattleModel.ShowMapNum - 1);
                UIMapParentTransform.localPosition = curVec;

                StartMousePosition = Input.mousePosition;
            }
        }

        /// <summary>
        /// Picks the move direction from the sign of the total x movement. Leftward movement shows
        /// the next map and rightward movement the previous one; zero movement only re-dispatches
        /// the index. Releases at the first or last map return before the cool-down is set.
        /// </summary>
        private void DragEnd(Gesture gesture)
        {
            // Computed before the guard checks, from the origin set at drag start or at the last
            // clamp.
            Vector3 tempVec = Input.mousePosition - StartMousePosition;
            if (!CanDrag)
            {
                return;
            }
            if (minimumDragGapKeeper)
            {
                return;
            }
            //判断一下方向 如果不拖动地图 就判断当前是否为最后一张地图
            if (tempVec.x < 0f)
            {
                if (CurrentIndex >= MapsNum - 1)
                {
                    DragEndTowardLeft();
                    return;
                }
                // Dragging is switched off before the step starts and comes back through
                // CoMakeCanDrag once the step's loads and cloud pulls finish.
                DisableDraggable();
                DragEndTowardLeft();
            }
            else if (tempVec.x > 0f)
            {
                if (CurrentIndex <= 0)
                {
                    DragEndTowardRight();
                    return;
                }
                DisableDraggable();
                DragEndTowardRight();
            }

            SignalManager.SlideMapSignal.Dispatch(CurrentIndex);
            //跑完一轮需要设置最小禁用时间
            minimumDragGapKeeper = true;
            // The cool-down lasts SlipDuration + pullDuration + 0.1, which is 0.7 seconds with the
            // defaults.
            DOVirtual.DelayedCall(SlipDuration + pullDuration + 0.1f, IvDisableKeeper);
        }

        private void IvDisableKeeper()
        {
            minimumDragGapKeeper = false;
        }

        /// <summary>
        /// Only clears the flag; the flag comes back through AddProgressAndCheckIsAllMapLoaded and
        /// CoMakeCanDrag.
        /// </summary>
        private void DisableDraggable()
        {
            CanDrag = false;
        }

        /// <summary>
        /// 创建地图 并不保证正确
        /// </summary>
        private void LoadingMapComplete()
        {
            // Counts as one progress step, then marks scene loading as finished.
            AddProgressAndCheckIsAllMapLoaded();
            GameSceneManager.Instance.IsLoadSceneFinish = true;
        }

        /// <summary>
        /// Opens the announcement window through the "AnnounceManager" object, only on map 0, when
        /// auto-announce is enabled and the newest section is not 100.
        /// </summary>
        private void ShouldAutoDisplayAnnounce()
        {
            if (CurrentIndex == 0 &&
                GameTotalManager.Instance.AutoPlayAnnounce &&
                (PlayerModel.Instance.NewDaySection != 100))
            {
                var announceManagerGo = GameObject.Find("AnnounceManager");
                if (announceManagerGo != null)
                {
                    AnnounceController ac = announceManagerGo.GetComponent<AnnounceController>();
                    ac.OpenAnnounceOkWindow();
                }
            }
        }

        /// <summary>
        /// Looks up the current map's border clouds by name and clears each Spine animation name.
        /// It then tweens each cloud to its world X target: 0.3 seconds when only one cloud exists,
        /// 0.5 seconds each when both do. The current map must already be in CurrentMapDic.
        /// </summary>
        private void PullOpenCloud()
        {
            clouds[0] = this.CurrentMapDic[CurrentIndex].transform.FindChild(cloudNameLeft);
            clouds[1] = this.CurrentMapDic[CurrentIndex].transform.FindChild(cloudNameRight);
            for (int i = 0; i < this.clouds.Length; i++)
            {
                var cloud = this.clouds[i];
                if (cloud == null)
                {
                    continue;
                }
                cloudSpineS[i] = cloud.GetComponentInChildren<SkeletonAnimation>();
                if (cloudSpineS[i] == null)
                {
                    continue;
                }
                this.cloudSpineS[i].AnimationName = null;
            }
            for (int i = 0; i < this.clouds.Length; i++)
            {
                if (clouds[i])
                {
                    float targetX = i == 0 ? targetXLeft : targetXRight;
                    if (clouds[0] == null || clouds[1] == null)
                    {
                        cloudsPullTweenerS[i] = clouds[i].DOMoveX(targetX, pullDuration);
                    }
                    else if (i == 0)
                    {
                        cloudsPullTweenerS[i] = clouds[i].DOMoveX(targetX, 0.5f);
                    }
                    else
                    {
                        cloudsPullTweenerS[i] = clouds[i].DOMoveX(targetX, 0.5f);
                    }
                }
            }
        }

        /// <summary>
        /// Responds to an index signal. Adjacent targets reuse the drag steps. Farther targets keep
        /// only the current map, move it one slot beside the target without changing what is on
        /// screen, load the target there, and slide one width. After that the moved map is
        /// destroyed and the target's neighbours are loaded.
        /// </summary>
        public void SlideToMapByIndex(int targetMapIndex)
        {
            // Ignored when already at the target, while dragging is disabled, or while clouds are
            // still moving.
            if (targetMapIndex == CurrentIndex || !CanDrag || !IsPullCloudsComplete())
            {
                return;
            }
            DisableDraggable();
            if (Mathf.Abs(targetMapIndex - CurrentIndex) == 1)
            {
                if (targetMapIndex > CurrentIndex)
                {
                    DragEndTowardLeft();
                }
                else if (targetMapIndex < CurrentIndex)
                {
                    DragEndTowardRight();
                }
            }
            else
            {
                // Clears every other map and the current map's border clouds, so CheckAndMakeCloud
                // must create fresh clouds for the target.
                DestroyOtherTwoMaps();
                int originIndex = CurrentIndex;
                CurrentIndex = targetMapIndex;
                if (targetMapIndex > originIndex)
                {
                    // Example from 1 to 5: map 1 is moved to slot 4 and the parent to -45.44. Map
                    // 5 loads at 56.8 and the view slides to -56.8. Map 1, the lowest key, is then
                    // destroyed and maps 6 and 4 are loaded.
                    ChangeLocalPosition(0, targetMapIndex - 1);

                    StartCoroutine(CreateMapByIndex(targetMapIndex, true, () =>
                    {
                        CheckAndMakeCloud();
                        Slip(() =>
                        {
                            DestroyAheadMap();
                            if (targetMapIndex < MapsNum - 1)
                            {
                                StartCoroutine(CreateMapByIndex(targetMapIndex + 1, true, () =>
                                {
                                    StartCoroutine(CreateMapByIndex(CurrentIndex - 1, false));
                                }));
                            }
                            else if (targetMapIndex == MapsNum - 1)
                            {
                                StartCoroutine(CreateMapByIndex(CurrentIndex - 1, false, () =>
                                {
                                    StartCoroutine(CreateMapByIndex(CurrentIndex - 2, false));
                                }));
                            }
                        });

                    }));
                }
                else
                {
                    // Backward jump, for example from 6 to 2: map 6 is moved to slot 3 and map 2
                    // is loaded. After the slide, map 6, the highest key, is destroyed and maps 3
                    // and 1 are loaded.
                    ChangeLocalPosition(0, targetMapIndex + 1);

                    StartCoroutine(CreateMapByIndex(targetMapIndex, false, () =>
                    {
                        CheckAndMakeCloud();
                        Slip(() =>
                        {
                            DestroyEndMap();
                            if (targetMapIndex != 0)
                            {
                                StartCoroutine(CreateMapByIndex(targetMapIndex + 1, true, () =>
                                {
                                    StartCoroutine(CreateMapByIndex(CurrentIndex - 1, false));
                                }));
                            }
                            else if (targetMapIndex == 0)
                            {
                                StartCoroutine(CreateMapByIndex(CurrentIndex + 1, true, () =>
                                {
                                    StartCoroutine(CreateMapByIndex(CurrentIndex + 2, true));
                                }));
                            }
                        });

                    }));
                }
            }
        }

        /// <summary>
        /// Destroys every loaded map except the current one, plus the cloud objects last found by
        /// PullOpenCloud.
        /// </summary>
        private void DestroyOtherTwoMaps()
        {
            for (int i = 0; i < MapsNum; i++)
            {
                if (i == CurrentIndex)
                {
                    for (int j = 0, length = clouds.Length; j < length; j++)
                    {
                        if (clouds[j] != null)
                        {
                            Destroy(clouds[j].gameObject);
                        }
                    }
                    continue;
                }

                if (CurrentMapDic.ContainsKey(i))
                {
                    DestroyMapByListIndex(i);
                }
            }
        }

        /// <summary>
        /// Moves the lowest-keyed loaded map to slot mapIndex and shifts the parent to match, so
        /// the map stays in place on screen. It does nothing when all MapsNum maps are loaded.
        /// </summary>
        private void ChangeLocalPosition(int listIndex, int mapIndex)
        {
            if (CurrentMapDic.Count == MapsNum)
            {
                return;
            }
            GameObject SwitchMap1 = CurrentMapDic[GetStartMapIndex()];
            SwitchMap1.transform.localPosition = new Vector3(mapIndex * MapWidth, 0, 0);
            UIMapParentTransform.localPosition = new Vector3(-mapIndex * MapWidth, 0, 0);
        }

        /// <summary>
        /// Lowest loaded key, or MapsNum when nothing is loaded.
        /// </summary>
        private int GetStartMapIndex()
        {
            int result = MapsNum;
            foreach (KeyValuePair<int, GameObject> kv in CurrentMapDic)
            {
                result = kv.Key < result ? kv.Key : result;
            }
            return result;
        }

        /// <summary>
        /// Highest loaded key, or 0 when nothing is loaded.
        /// </summary>
        private int GetEndMapIndex()
        {
            int result = 0;
            foreach (KeyValuePair<int, GameObject> kv in CurrentMapDic)
            {
                result = kv.Key > result ? kv.Key : result;
            }
            return result;
        }
        #endregion MessageDelegates

        #region Cloud Functions
        /// <summary>
        /// Puts a loaded map's border cloud back at its closed local position. For a map after the
        /// current index it resets the right cloud, otherwise the left cloud, including when the
        /// index equals the current one.
        /// </summary>
        private void ResetCloudPos(int targetIndex)
        {
            GameObject mapGo = CurrentMapDic[targetIndex];
            if (mapGo == null)
            {
                return;
            }
            if (targetIndex > CurrentIndex)
            {
                Transform tf = mapGo.transform.FindChild(cloudNameRight);
                if (tf != null)
                {
                    tf.localPosition = cloudPosRight;
                }
            }
            else
            {
                Transform tf = mapGo.transform.FindChild(cloudNameLeft);
                if (tf != null)
                {
                    tf.localPosition = cloudPosLeft;
                }
            }
        }

        /// <summary>
        /// Makes sure the current map owns a left and a right border cloud. A missing cloud is
        /// taken from the neighbour's facing side by reparenting, renaming and repositioning it. If
        /// the neighbour lacks one or is not loaded, a new cloud is created. Map 0 gets no left
        /// cloud and the last map no right cloud.
        /// </summary>
        private void CheckAndMakeCloud()
        {
            Transform mapTransform = CurrentMapDic[CurrentIndex].transform;
            Transform leftCloud = mapTransform.transform.FindChild(cloudNameLeft);
            if (leftCloud == null && CurrentIndex > 0)
            {
                GameObject leftGo;
                if (CurrentMapDic.TryGetValue(CurrentIndex - 1, out leftGo))
                {
                    leftCloud = leftGo.transform.FindChild(cloudNameRight);
                    if (leftCloud != null)
                    {
                        // Passing false to SetParent keeps the local coordinates, so the next line
                        // can place the cloud at the closed position in the new parent.
                        leftCloud.SetParent(mapTransform, false);
                        leftCloud.name = cloudNameLeft;
                        leftCloud.localPosition = cloudPosLeft;
                    }
                    else
                    {
                        MakeMaskCloud();

                    }
                }
                else
                {
                    MakeMaskCloud();
                }
            }
            Transform rightCloud = mapTransform.transform.FindChild(cloudNameRight);
            if (rightCloud == null && CurrentIndex < MapsNum - 1)
            {
                GameObject rightGo;
                if (CurrentMapDic.TryGetValue(CurrentIndex + 1, out rightGo))
                {
                    rightCloud = rightGo.transform.FindChild(cloudNameLeft);
                    if (rightCloud != null)
                    {
                        rightCloud.SetParent(mapTransform, false);
                        rightCloud.name = cloudNameRight;
                        rightCloud.localPosition = cloudPosRight;
                    }
                    else
                    {
                        MakeMaskCloud(true);
                    }
                }
                else
                {
                    MakeMaskCloud(true);
                }
            }
        }

        /// <summary>
        /// Instantiates the cloud prefab under the current map and names it for the requested side
        /// so later FindChild lookups see it. The spawn position is replaced by the local position
        /// set right after parenting.
        /// </summary>
        private void MakeMaskCloud(bool isRight = false)
        {
            maskCloud = Instantiate(cloudPref, Vector3.down * 10, Quaternion.identity);
            maskCloud.transform.SetParent(CurrentMapDic[CurrentIndex].transform, false);
            if (!isRight)
            {
                maskCloud.transform.localPosition = cloudPosLeft;
                maskCloud.name = cloudNameLeft;
            }
            else
            {
                maskCloud.transform.localPosition = cloudPosRight;
                maskCloud.name = cloudNameRight;
            }
        }
        #endregion Cloud Functions

        #region Day/Night
        /// <summary>
        /// Acts only on a real mode change, so repeated signals for the same mode keep the ground
        /// object.
        /// </summary>
        private void ExchangeNightDay(PlayMode mode)
        {
            if (BattleManager.Instance.CurrentPlayMode != mode)
            {
                BattleManager.Instance.CurrentPlayMode = mode;
                ExchangeGround();
            }
        }

        /// <summary>
        /// Replaces the ground prefab with the one for the current play mode. DestroyImmediate
        /// removes the old ground before the new one is parented under this object.
        /// </summary>
        private void ExchangeGround()
        {
            if (MapGroundObject != null)
            {
                DestroyImmediate(MapGroundObject);
                MapGroundObject = null;
            }
            string targetGroundpath = DayGroundPath;
            if (BattleManager.Instance.CurrentPlayMode == PlayMode.Night)
            {
                targetGroundpath = NightGroundPath;
            }
            GameObject targetGround = Resources.Load<GameObject>(targetGroundpath);
            MapGroundObject = Instantiate(targetGround);
            MapGroundObject.transform.SetParent(this.transform, false);
        }
        #endregion

        #region Events
        /// <summary>
        /// The entered index is not used; every entry restarts the timed loop for whatever map is
        /// current.
        /// </summary>
        private void RandomPlayAnim(int cur_map)
        {
            StartCoroutine(FixStartPlayTime());
        }

        /// <summary>
        /// After the interval, cancels any running loop and collects the current map's
        /// SingleSpineAnimator components. It then plays one at random every interval. If the
        /// current map is not loaded, the old loop stays cancelled and no new one starts.
        /// </summary>
        private IEnumerator FixStartPlayTime()
        {
            yield return new WaitForSeconds(_randomPlayInterval);
            CancelInvoke("PlayOneAnim");
            if (!CurrentMapDic.ContainsKey(CurrentIndex))
            {
                yield break;
            }
            _animationList = new List<SingleSpineAnimator>(CurrentMapDic[CurrentIndex].GetComponentsInChildren<SingleSpineAnimator>());

            InvokeRepeating("PlayOneAnim", 0, _randomPlayInterval);
        }

        private void PlayOneAnim()
        {
            // Unity's integer Random.Range excludes the upper bound, so v is always a valid list
            // index when the list is non-empty.
            int v = UnityEngine.Random.Range(0, _animationList.Count);
            _animationList[v].PlayAnim();
        }
        #endregion
        #region Function backs
        /// <summary>
        /// One-shot handler: it unsubscribes itself on the first scene transition, then lifts the
        /// touch mask set in Awake.
        /// </summary>
        private void ReleaseControl(GameScene scene)
        {
            GameSceneManager.Instance.SceneTransedEvent -= new System.Action<GameScene>(ReleaseControl);
            TouchMask.Instance.SwitchTouchMask(false);
        }
        #endregion function backs


        #region Unity function

        void Awake()
        {
            // Input stays blocked behind the touch mask until the first scene transition calls
            // ReleaseControl.
            TouchMask.Instance.SwitchTouchMask(true, true);
            GameSceneManager.Instance.SceneTransedEvent += ReleaseControl;
            Instance = this;
            EasyTouch.On_DragStart += DragStart;
            EasyTouch.On_Drag += Dragging;
            EasyTouch.On_DragEnd += DragEnd;
            SignalManager.TouchMapIndexSignal.AddListener(SlideToMapByIndex);
            SignalManager.ExchangeModeSignal.AddListener(ExchangeNightDay);
            SignalManager.EnterMapSignal.AddListener(RandomPlayAnim);

            // The cloud prefab must be loaded before CheckAndMakeCloud can call MakeMaskCloud.
            cloudPref = Resources.Load<GameObject>(CloudPath);
      
            MapsNum = 8;
            mapRequestS = new ResourceRequest[MapsNum];
            // Starts async loads for every local map. Map 3 loads from "SectionMaps/UIMap_Day_3".
            for(int i = 0; i < mapRequestS.Length; ++i)
            {
                string filepath = DayMapsPath + i.ToString();
                mapRequestS[i] = Resources.LoadAsync<GameObject>(filepath);
            }


            AdaptCloudPos();
        }

        // Use this for initialization
        void Start()
        {
            // The starting index comes from BattleManager before the window is built around it.
            CurrentIndex = BattleManager.Instance.CurrentMap;
            CreateMaps();
            ReportScoreIfNeed();
        }

        private int _lastReportStarNum;
        private int _lastReportMoneyNum;
        private int _lastReportEndScore;

        /// <summary>
        /// Submits each score only when it exceeds the value last submitted by this instance. The
        /// trackers start at 0, so the first call submits any positive total.
        /// </summary>
        private void ReportScoreIfNeed()
        {
            if (PlayerModel.Instance.StarNum > _lastReportStarNum)
            {
                _lastReportStarNum = PlayerModel.Instance.StarNum;
                GameCenterManager.GetInstance().ReportScore(Tags.score_StarsID, PlayerModel.Instance.StarNum);

            }
            if (PlayerModel.Instance.MoneyNum > _lastReportMoneyNum)
            {
                _lastReportMoneyNum = PlayerModel.Instance.MoneyNum;
                GameCenterManager.GetInstance().ReportScore(Tags.score_Diamonds, PlayerModel.Instance.MoneyNum);
            }
            int endScore = PlayerPrefs.GetInt("HighScore", 0);
            if (endScore > _lastReportEndScore)
            {
                _lastReportEndScore = endScore;
                GameCenterManager.GetInstance().ReportScore(Tags.score_EndlessMode, endScore);
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the result is false while either existing tween is
        /// playing. Empty slots count as finished.
        /// </summary>
        private bool IsPullCloudsComplete()
        {
            if (cloudsPullTweenerS[0] != null &&
                cloudsPullTweenerS[0].IsPlaying() ||
                cloudsPullTweenerS[1] != null &&
                cloudsPullTweenerS[1].IsPlaying())
            {
                return false;
            }
            return true;
        }

        // OnDestroy is called when the MonoBehaviour will be destroyed.
        void OnDestroy()
        {
            // Clearing the static reference and the dictionary drops them without destroying the
            // map objects.
            Instance = null;
            CurrentMapDic.Clear();
            if (this.slipTweener != null && this.slipTweener.IsPlaying())
            {
                this.slipTweener.Kill();
            }
            // Kills the slide tween whether or not it is still playing.
            if (slipTweener != null)
            {
                slipTweener.Kill();
            }
            for (int i = 0; i < cloudsPullTweenerS.Length; ++i)
            {
                if (cloudsPullTweenerS[i] != null)
                {
                    cloudsPullTweenerS[i].Kill();
                }
            }

            // Removes every handler added in Awake, so static events do not keep calling a
            // destroyed controller.
            EasyTouch.On_DragStart -= DragStart;
            EasyTouch.On_Drag -= Dragging;
            EasyTouch.On_DragEnd -= DragEnd;
            SignalManager.TouchMapIndexSignal.RemoveListener(SlideToMapByIndex);
            SignalManager.ExchangeModeSignal.RemoveListener(ExchangeNightDay);
            SignalManager.EnterMapSignal.RemoveListener(RandomPlayAnim);

            GameSceneManager.Instance.SceneTransedEvent -= ReleaseControl;
        }

        #endregion
    }
}
