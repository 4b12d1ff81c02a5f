/*
 * Runs the achievement window. It ignores all three buttons until the background has waited half a
 * real second and then faded to the mask color. After that it can open the platform's achievement
 * or leaderboard screen, or close itself.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using I2.Loc;

namespace DalneLio.Magnetism
{
	public class AchievementWindowView : MonoBehaviour {

		public Image BGImage;
		
		public Button achieveBtn;
		
		public Button leaderBtn;
		
		
		
		
		/// <summary>
		/// Cleared only by the OnComplete of the color tween started in CoChangeBG, so clicks
		/// during the opening animation do nothing.
		/// </summary>
		private bool locked = true;
		
		
		public void OnClickClose()
		{
			if (!locked)
			{
				// The background is cleared to transparent before the window is handed to
				// DisplayUtil to close.
				BGImage.color=Color.clear;
				DisplayUtil.CloseWindow(gameObject);
			}
		}
		
		public void OnClickAchievements()
		{
			if (locked) return;
			Social.ShowAchievementsUI();
		}
		
		
		public void OnClickLeaderboards()
		{
			if (locked) return;
			Social.ShowLeaderboardUI();
		}
		
		
		private void Start()
		{
			StartCoroutine(CoChangeBG());
			
			LocalizationManager.AdjustTextPosition(this.transform.FindChild("TitleText"),new Vector3(0f,83,0f), 
			                                       new Vector3(0f,83,0f),new Vector3(0f,74,0f),new Vector3(0f,83,0f),new Vector3(0f,83,0f));
		}
		
		private IEnumerator CoChangeBG()
		{
            yield return CoroutineUtil.WaitForRealSeconds(0.5f);

			BGImage.DOColor(DisplayUtil.MaskBgColor, 0.30f).OnComplete(() =>
			{
				locked = false;
			});
		}
		
	}
}
