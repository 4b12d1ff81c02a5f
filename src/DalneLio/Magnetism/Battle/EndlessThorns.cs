/*
 * Ends the endless game when the hero touches this object. The object named by dropDetector ends
 * the game at once. A black-hole obstacle freezes the hero's body, plays the heiDong Spine
 * animation and sets the state to Over. It then pins the hero to the hole until the animation
 * completes, and only then calls OverGame. Any other obstacle calls OverGame directly.
 */
namespace DalneLio.Magnetism.Battle
{
    using UnityEngine;
    using Spine;
    using Spine.Unity;
    using System;

    public class EndlessThorns :MonoBehaviour {
        private const string heroName = "EndlessHero(Clone)";

		private const string heiDong = "heidong";

        private const string dropDetector = "ObstacleList";

        
        private EndlessBattleObstacle ebo;
        private GameObject hero;
        private SkeletonAnimation heroSkeleAnim;
        private Rigidbody2D heroBody;

        private bool heroFollowHole = false;


        private void Awake(){
            ebo = this.GetComponent<EndlessBattleObstacle>();

            hero = GameObject.Find(heroName);
            // Short-circuiting means the drop detector never reads ebo. Only black holes cache the
            // hero's skeleton and body, and without a skeleton the trigger falls back to OverGame.
            if (!this.name.Equals(dropDetector) && ebo.obstaleType == EndlessBattleObstacle.OBSTACLE_TYPE.BLACKHOLE)
            {
                heroSkeleAnim = hero.GetComponent<SkeletonAnimation>();
                heroBody = hero.GetComponent<Rigidbody2D>();
            }
        }

        public void OnTriggerEnter2D(Collider2D collision){
            if (collision.gameObject == EndlessBattleController.Instance.Hero)
            {
                if (this.name.Equals(dropDetector))
                {
                    EndlessBattleController.Instance.OverGame();
                }
                else if (ebo.obstaleType == EndlessBattleObstacle.OBSTACLE_TYPE.BLACKHOLE && heroSkeleAnim!=null)
                {
                    heroBody.isKinematic = true;
                    heroSkeleAnim.state.SetAnimation(0, heiDong, false); 
                    // The handler removes itself when called, so OverGame runs once.
                    heroSkeleAnim.state.Complete += heroDieAnimComplete;
                    heroFollowHole = true;
                    EndlessBattleController.Instance.gameState = EndlessBattleController.GameState.Over;
                }
                else
                {
                    EndlessBattleController.Instance.OverGame();
                }
            }
        }

        private void heroDieAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
                heroSkeleAnim.state.Complete -= heroDieAnimComplete;
                heroFollowHole = false;
                EndlessBattleController.Instance.OverGame();
        }

        private void Update()
        {
                if (heroFollowHole)
                {
                    // Copies the hole's localPosition each frame, so the hero tracks the hole as
                    // it moves.
                    hero.transform.localPosition = this.transform.localPosition;
                }
        }

    }
}
