/*
 * Destroys the EnterSpineAnimator component, but not its GameObject, on Awake once NewDaySection
 * exceeds 100.
 */
using UnityEngine;

namespace DalneLio.Magnetism
{
	public class FirstSectionView : MonoBehaviour {

		public EnterSpineAnimator AnimationView;


        private void Awake()
        {
            if (PlayerModel.Instance.NewDaySection > 100)
            {
                Destroy(AnimationView);
            }
        }

		
		
	}
}
