/*
 * Window that lists today's missions in its child item views and refreshes them on
 * RefreshMissionSignal. Closing is allowed only once its background mask has faded in.
 */
using DalneLio.Magnetism;
using DalneLio.Magnetism.Menu;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

namespace DalneLio.Magnetism
{
	public class MissionView : MonoBehaviour
	{
		MissionItemView[] missionItems;

		Image bgMaskImage;

		Button closeButton;

		bool canCloseWindow = false;

		void Awake ()
		{
			missionItems = GetComponentsInChildren<MissionItemView> ();
			bgMaskImage = GetComponent<Image> ();
			closeButton = GetComponent<Button> ();
			closeButton.interactable = false;

			SignalManager.RefreshMissionSignal.AddListener (InitMissionList);
			
			InitMissionList ();
		}

		void InitMissionList ()
		{
			int index = 0;

			// Entries fill the item views in dictionary order, so there must be at least as many
			// item views as entries.
			foreach (var item in DailyMissionModel.Instance.MissionShowedToday) {
				missionItems [index].InitMissionItemContent (item.Key);

				index++;
			}
		}

		IEnumerator Start ()
		{
			yield return CoroutineUtil.WaitForRealSeconds (0.5f);

			bgMaskImage.DOColor (DisplayUtil.MaskBgColor, 0.3f);

			// Closing is enabled once the 0.3 s fade has ended.
			Invoke ("MakeWindowCanClose", 0.3f);
		}

		void MakeWindowCanClose()
		{			
			// Until this runs, the button has no click handler and is not interactable.
			closeButton.onClick.AddListener (delegate() {

				closeButton.interactable = false;

				bgMaskImage.color = new Color(0, 0, 0, 0);

				DisplayUtil.CloseWindow(this.gameObject);
			});

			closeButton.interactable = true;
		}

		void OnDestroy ()
		{
			SignalManager.RefreshMissionSignal.RemoveListener (InitMissionList);
		}
	}
}
