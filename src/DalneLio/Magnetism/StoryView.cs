/*
 * Plays a two-part Spine story animation, waiting for a click after each part. When a transition
 * into the Story scene ends, the first animation starts on track 0. Its Complete handler removes
 * itself and shows a pulsing prompt through PlayGoOn, and the click starts the second animation
 * with its own one-shot handler. After the second click the story key is saved. The view then
 * changes to EndlessBattle and consumes the quick action if the pending action is ENDLESS,
 * otherwise it changes to NextScene.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

namespace DalneLio.Magnetism
{
    public class StoryView : MonoBehaviour
    {
        private const string ModeSelectWindowPath = "Window/ChooseControlWindow";

        public GameScene NextScene;
        public StoryKey KeyToSave;
        public SkeletonAnimation StoryAnimation;
        public Transform goOnImg;

        public string AnimationName1 = "ani1";
        public string AnimationName2 = "ani2";
        private Tweener tween;

        void Awake()
        {
            // Subscribed in Awake and removed in OnDestroy, so the Story scene start is caught.
            GameSceneManager.Instance.SceneTransedEvent += OnSceneTransed;   
        }

        void Start () 
        {
            // Complete fires for any animation on this state, so each handler removes itself
            // before the next one is attached.
            StoryAnimation.state.Complete += OnAnimationComplete1;
			// The prompt stays hidden at zero scale until PlayGoOn grows it.
			goOnImg.localScale = Vector3.zero;
        }

        void OnSceneTransed(GameScene scene)
        {
            if (scene == GameScene.Story)
            {
                StoryAnimation.state.SetAnimation(0, AnimationName1, false);
            }
        }

        void OnAnimationComplete1(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            StoryAnimation.state.Complete -= OnAnimationComplete1;
			PlayGoOn(delegate {
				StoryAnimation.state.Complete += OnAnimationComplete2;
				StoryAnimation.state.SetAnimation(0, AnimationName2, false);
			});
        }

        void OnAnimationComplete2(Spine.AnimationState state, int trackIndex, int loopCount)
        {
			StoryAnimation.state.Complete -= OnAnimationComplete2;

			PlayGoOn(delegate {
	            // The enum name is stored as both the key and the value, so its presence in ES2
	            // records the story.
	            ES2.Save(KeyToSave.ToString(), KeyToSave.ToString());
	            if (QuickActionManager.Instance.QuickAction != QickActionEnum.ENDLESS)
	            {
	                GameSceneManager.Instance.ChangeScene(NextScene);
	            }
	            else
	            {
	                GameSceneManager.Instance.ChangeScene(GameScene.EndlessBattle);
	                QuickActionManager.Instance.MarkAsConsumed();
	            }
			});
        }
		private void PlayGoOn(System.Action playOkBlock)
		{
			// The prompt grows 0→1 over 0.5 s, then pulses between 1 and 0.9 indefinitely. Clicks
			// are polled only during the pulse, and the first one runs playOkBlock, hides the
			// prompt and kills the loop.
			goOnImg.transform.DOScale (1f, 0.5f).SetAutoKill (true).OnComplete (() => {

				tween = goOnImg.transform.DOScale (0.9f, 0.5f).SetLoops (-1, LoopType.Yoyo).OnUpdate (() => {

					if (Input.GetMouseButtonDown (0)) {
						if (playOkBlock != null) {
							playOkBlock ();
						}
						tween.Pause ();
						goOnImg.localScale = Vector3.zero;
						tween.Kill (false);
					}
				});
			});
		}

		void OnDestroy()
        { 
            GameSceneManager.Instance.SceneTransedEvent -= OnSceneTransed;  
        }
    }
	
}
