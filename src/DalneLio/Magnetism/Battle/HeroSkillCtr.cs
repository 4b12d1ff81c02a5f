/*
 * Lazily created MonoBehaviour singleton with two jobs. First, it runs a timed trap immunity.
 * Invincible(true) spends one stored charge from PlayerModel, stacks duration onto
 * invincibleTimer, plays an ice effect and schedules warnings on registered ice cover views;
 * Update counts the timer down and ends immunity at zero. Second, it counts trap losses reported
 * through LoseGameSignal against a threshold that grows from 0 to 3 to 6. InitHeroSkill, including
 * its one-frame wait, must finish before immunity starts, since that is where sectionUI is found.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace DalneLio.Magnetism.Battle
{
    public class HeroSkillCtr : MonoBehaviour
    {
        #region 推送技能等级

        private PUSH_STEP_LEVEL currentLevel;

        #endregion

        public SectionUIView sectionUI;

        /// <summary>
        /// The values are loss thresholds: at L1 the first trap loss already meets 0, at L2 every
        /// third loss does, and at L3 every sixth.
        /// </summary>
        private enum PUSH_STEP_LEVEL
        {
            L1 = 0,
            L2 = 3,
            L3 = 6
        }

        /// <summary>
        /// Instances come from AddComponent in Instance, not from new.
        /// </summary>
        private HeroSkillCtr()
        {
        }

        #region singleton
        private static HeroSkillCtr instance = null;
        public static HeroSkillCtr Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("DefautSkillMgr");
                    instance = go.AddComponent<HeroSkillCtr>();
                }
                return instance;
            }
        }
        #endregion

        #region 补充失败回合次数
        private int loseCounter;
        private int currentLevelTimesCounter;
        #endregion

        #region 有效状态
        private bool isTrapEffective = true;
        public bool TrapEffective
        {
            get 
            {
                return isTrapEffective;
            }
            // Setting false plays the ice effect and spends and saves one charge. Either way the
            // button is refreshed, so sectionUI must already be set.
            private set
            {
                isTrapEffective = value;
                
                if (value==false)
                {
                    ShowSnowFx();
                    PlayerModel.Instance.InvincibleNum--;
                    PlayerModel.Instance.SavePlayerModel();
                }
                

                sectionUI.SetInvincibleButtonState();
            }
        }

        private float invincibleTimer;

        private GameObject iceFXPref;
        private GameObject iceFx;
        private ParticleSystem[] iceParticleFX;

        private void ShowSnowFx()
        {
            // The first call only creates the effect and caches its particle systems; later calls
            // replay those systems.
            if (iceParticleFX == null)
            {
                if (iceFXPref == null)
                {
                    iceFXPref = Resources.Load<GameObject>("Common/FX_Ice");
                }

                if (iceFx == null)
                {
                    iceFx = GameObject.Instantiate(iceFXPref);
                    iceFx.transform.SetParent(GameTotalManager.Instance.nativeRoot.transform);
                    iceParticleFX = iceFx.GetComponentsInChildren<ParticleSystem>();
                }
            }
            else
            {
                for (int i = 0; i < iceParticleFX.Length; i++)
                {
                    iceParticleFX[i].Play();
                }
            }

        }

        private List<BattleIceCoverView> iceAnimS;
        #endregion
        
        private void Awake()
        {
            loseCounter = 0;
            currentLevel = PUSH_STEP_LEVEL.L1;
            SetSignalListener(true);
        }

        public IEnumerator InitHeroSkill()
        {
			// Clearing sectionUI forces a fresh lookup on every call. The lookup waits one frame
			// and stops if the manager or its canvas is missing.
			sectionUI = null;

            if (iceFx!=null)
            {
                GameObject.Destroy(iceFx);
            }
            iceFx = null;
            iceParticleFX = null;

            isTrapEffective = true;
            
            iceAnimS = null;
            
            invincibleTimer = 0f;

            if (sectionUI == null)
            {
                yield return null;
                if (GameTotalManager.Instance == null)
                {
                    yield break;
                }
                if (GameTotalManager.Instance.defaulCanvas == null)
                {
                    yield break;
                }
                sectionUI = GameTotalManager.Instance.defaulCanvas.GetComponentInChildren<SectionUIView>();
            }

            sectionUI.SetInvincibleButtonState();

            SignalManager.InvincibleSignal.Dispatch(false);
            // Cancels any pending warning coroutine from an earlier immunity.
            StopAllCoroutines();
        }

        public void RegisterIceAnims(BattleIceCoverView bcv)
        {
            if (iceAnimS==null)
            {
                iceAnimS = new List<BattleIceCoverView>();
            }

            // Duplicates are ignored; InitHeroSkill drops the whole list.
            if (!iceAnimS.Contains(bcv))
            {
                iceAnimS.Add(bcv);
            }
        }

        public void Invincible(bool invincible)
        {
            if (invincible)
            {
                HeroSkillCtr.Instance.TrapEffective = false;
                SignalManager.InvincibleSignal.Dispatch(true);
				// Durations add up, so triggering again while active extends immunity, and each
				// call spends another charge through TrapEffective.
				invincibleTimer += Tags.SectionInvincibleDuration;
                if (iceAnimS != null)
                {
                    for (int i = 0; i < iceAnimS.Count; i++)
                    {
                        if (iceAnimS[i] != null)
                        {
                            iceAnimS[i].ResetWarningAnim();
                        }
                    }
                }
                
                // Only the newest warning schedule survives.
                StopAllCoroutines();
                StartCoroutine(CoShowDisableIceAnims());
            }
            else
            {
                HeroSkillCtr.Instance.TrapEffective = true;
                SignalManager.InvincibleSignal.Dispatch(false);
            }
           
        }

        private IEnumerator CoShowDisableIceAnims()
        {
            
            // Computed before the first yield, so the warning shows 2.4 s before the timer runs
            // out, as that timer stood at activation; for example, 10 s left gives a 7.6 s wait.
            float startTime = invincibleTimer - 2.4f;
            yield return new WaitForSeconds(startTime);
            var bcvs = iceAnimS;
            if (bcvs != null)
            {
                for (int i = 0; i < bcvs.Count; i++)
                {
                    if (bcvs[i] != null)
                    {
                        bcvs[i].DisplayDisableWarning();
                    }
                }
            }
        }

        public bool WillPushBuySkill()
        {
            // Predicts whether the next trap loss would trigger: at L2 with two losses counted, 3
            // >= 3 gives true.
            int thisLoseCounter = loseCounter + 1;
            if (thisLoseCounter >= (int)currentLevel)
            {
                return true;
            }
            return false;
        }

        private void SetSignalListener(bool add)
        {
            if (add)
            {
                SignalManager.LoseGameSignal.AddListener(CheckAndPushBuyFreezeIfNeeded);
            }
            else
            {
                SignalManager.LoseGameSignal.RemoveListener(CheckAndPushBuyFreezeIfNeeded);
            }
        }


        private void CheckAndPushBuyFreezeIfNeeded()
        {
            // Only losses where SectionHero.IsDieOfTrap is set are counted.
            if (!SectionHero.IsDieOfTrap)
            {
                return;
            }
            loseCounter++;
            if (loseCounter >= (int)currentLevel)
            {
                Debug.Log("show push!");
                loseCounter = 0;
                ShouldUpLevel();
            }
        }

        private void ShouldUpLevel()
        {				
            currentLevelTimesCounter ++;
            // L1 moves to L2 after one trigger and L2 moves to L3 after five; L3 has no case and
            // stays.
            switch (currentLevel)
            {
                case PUSH_STEP_LEVEL.L1:
                    if (currentLevelTimesCounter >= 1)
                    {                       
                        currentLevel = PUSH_STEP_LEVEL.L2;
                        currentLevelTimesCounter = 0;
                    }
                    break;
                case PUSH_STEP_LEVEL.L2:
                    if (currentLevelTimesCounter >= 5)
                    {
                        currentLevel = PUSH_STEP_LEVEL.L3;
                        currentLevelTimesCounter = 0;
                    }
                    break;
            }
        }

        private void Update()
        {
            // Zero means no immunity is running.
            if (invincibleTimer==0f)
            {
                return;
            }
            
            // Once the countdown reaches zero or below, the next frame clamps it to 0 and ends
            // immunity, so the text may show a slightly negative value for one frame.
            if (invincibleTimer <= 0)
            {
                invincibleTimer = 0;
                Invincible(false);
            }
            else
            {
                invincibleTimer -= Time.deltaTime;
            }

            if (sectionUI != null)
            {
                sectionUI.SetInvincibleTimerText(invincibleTimer);
            }
        }
        
        private void OnDestroy()
        {
            // Pairs with the listener added in Awake.
            SetSignalListener(false);
        }
    }
}
