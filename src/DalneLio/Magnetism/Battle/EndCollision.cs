/*
 * Tracks which SectionHero objects are inside an end point's trigger and tells each one when it
 * enters or leaves, with the trigger gated on the stone's rotation. The collider stays off from
 * Awake until two fixed steps after GameStartEvent. At that point ResetColliderAndInEndHeroS turns
 * it on for stones that don't need to be level and leaves it off for those that do. For those,
 * Update turns it on once the adjusted angle is near level. In sections whose ID is in
 * fixHorizontalSectionS, Update also turns it off and pushes out every tracked hero when the stone
 * tilts too far.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;



namespace DalneLio.Magnetism.Battle
{
    public class EndCollision : MonoBehaviour
    {
        /// <summary>
        /// Set by InitEndCollision outside special sections; inside special sections it keeps
        /// whatever value it already had.
        /// </summary>
        public bool NeedHorizontal;

        #region UnityObjects
        public Collider2D EndCollider;
        #endregion //UnityObjects

        #region Private Variables
        private EndPointColorType endColorType;
        private EndPointStoneType endStoneType;
        /// <summary>
        /// Added to the Z angle before the level test. For a Stick stone, 90 makes z = 270 read as
        /// 0, so it counts as level.
        /// </summary>
        private float rotateDelta = 0;
        private List<SectionHero> inEndHeroS;
        /// <summary>
        /// Compared against BattleController's SectionConfig.ID once the game starts.
        /// </summary>
        private int[] fixHorizontalSectionS = new int[] { 409, 709 };
        /// <summary>
        /// When true, Update also disables the collider and ejects heroes when the stone leaves the
        /// wider ±30 band.
        /// </summary>
        private bool shouldFixHorizontalRealtime = false;
        #endregion //Private Variables


        #region Public Functions
        /// <summary>
        /// Clearing the list does not call SetHeroExit on the heroes it held.
        /// </summary>
        public void ResetColliderAndInEndHeroS()
        {
            if (!NeedHorizontal)
            {
                EndCollider.enabled = true;
            }
            else
            {
                EndCollider.enabled = false;
            }
            inEndHeroS.Clear();
        }
        #endregion //Public Functions


        #region Private Functions
        private void Awake()
        {
            // Off until the game has started, so heroes placed inside at load are not counted.
            EndCollider.enabled = false;
            inEndHeroS = new List<SectionHero>();

            BattleController.Instance.GameStartEvent += OnGameStart;
        }

        private void OnGameStart()
        {
            StartCoroutine(CoActiveCollider());
        }

        private IEnumerator CoActiveCollider()
        {
            // Two fixed steps pass before the collider state is applied.
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();

            //开始后初始化碰撞体状态
            ResetColliderAndInEndHeroS();

            // Array.Exists returns true when any listed ID equals the current section's ID.
            if (Array.Exists<int>(fixHorizontalSectionS, delegate(int id)
            {
                return BattleController.Instance.SectionConfig.ID == id;
            }))
            {
                shouldFixHorizontalRealtime = true;
            }
        }

        private void Update()
        {
            // Runs the rotation check only on every fifth frame.
            if (Time.frameCount % 5 == 0)
            {
                if (NeedHorizontal && BattleController.Instance.IsPlaying)
                {
                    float rotateZ = (this.transform.eulerAngles.z + rotateDelta) % 360;
                    // This block only enables the collider. Outside the listed sections it stays
                    // on until ResetColliderAndInEndHeroS runs again.
                    if ((rotateZ >= 0 && rotateZ <= 10) || (rotateZ <= 360 && rotateZ >= 350))
                    {
                        EndCollider.enabled = true;
                    }
                    if (shouldFixHorizontalRealtime)
                    {
                        if ((rotateZ >= 0 && rotateZ <= 30) || (rotateZ <= 360 && rotateZ >= 330))
                        {
                            EndCollider.enabled = true;
                        }
                        else
                        {
                            EndCollider.enabled = false;
                            // Iterates backwards so removing the current entry does not skip the
                            // next one.
                            for (int i = inEndHeroS.Count - 1; i >= 0; i--)
                            {
                                inEndHeroS[i].SetHeroExit(endColorType);
                                inEndHeroS.Remove(inEndHeroS[i]);
                            }
                        }
                    }
                }
            }
        }
        #endregion //Private Functions

        #region Public Functions
        /// <summary>
        /// Normal and SnowCovered stones keep rotateDelta at its current value. Outside special
        /// sections only Stick and Thin stones require a level stone.
        /// </summary>
        public void InitEndCollision(EndPointColorType colorType, EndPointStoneType stoneType)
        {
            this.endColorType = colorType;
            this.endStoneType = stoneType;
            switch (endStoneType)
            {
                case EndPointStoneType.Normal:
                case EndPointStoneType.SnowCovered:
                    if (!BattleController.Instance.IsSpecialSection)
                    {
                        NeedHorizontal = false;
                    }
                    break;
                case EndPointStoneType.Stick:
                    if (!BattleController.Instance.IsSpecialSection)
                    {
                        NeedHorizontal = true;
                    }
                    rotateDelta = 90;
                    break;
                case EndPointStoneType.Thin:
                    if (!BattleController.Instance.IsSpecialSection)
                    {
                        NeedHorizontal = true;
                    }
                    rotateDelta = 0;
                    break;
            }
        }

        /// <summary>
        /// Adds the hero to the tracked list and tells it which end color it entered.
        /// </summary>
        public void OnTriggerEnter2D(Collider2D coll)
        {
            SectionHero hero = coll.gameObject.GetComponent<SectionHero>();
            if (hero != null)
            {
                inEndHeroS.Add(hero);
                hero.SetHeroEnter(this.endColorType);
            }
        }

        public void OnTriggerExit2D(Collider2D coll)
        {
            SectionHero hero = coll.gameObject.GetComponent<SectionHero>();
            if (hero != null)
            {
                hero.SetHeroExit(this.endColorType);
                inEndHeroS.Remove(hero);
            }
        }

        /// <summary>
        /// Unsubscribes so the controller's event does not call into a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            BattleController.Instance.GameStartEvent -= OnGameStart;
        }
        #endregion //Public Functions
    }
}
