/*
 * Right-side menu buttons that open the mission window, the shop and the app-request window, while
 * the app-request button itself is kept hidden.
 */
using UnityEngine;

using I2.Loc;

namespace DalneLio.Magnetism
{
	public class MenuRightView : MonoBehaviour
	{
		public GameObject ShopPrefab;

		public GameObject MissionPrefab;

		public GameObject appRequestBtn;

		GameObject menuGo;

		void Awake ()
		{
			menuGo = GameObject.Find ("DefaultCanvas");
		}

		void Start()
		{
			ResetAppRequestBtnState ();
			// The button is hidden again after every language change, as well as at start.
			LocalizationManager.OnLocalizeEvent += ResetAppRequestBtnState;
		}

		void OnDestroy(){
			LocalizationManager.OnLocalizeEvent -= ResetAppRequestBtnState;
		}

		private void ResetAppRequestBtnState (){
			appRequestBtn.SetActive (false);
		}

		public void NotifyButtonAction()
		{
			DisplayUtil.OpenWindow (MissionPrefab);
		}

		public void ShopButtonAction()
		{
			GameObject shopGo = GameObject.Instantiate (ShopPrefab);
			
			// Parented without keeping its world position, so the shop lays out by its own local
			// values inside the DefaultCanvas found in Awake.
			shopGo.transform.SetParent (menuGo.transform, false);
		}

		public void ApprequestButtonAction()
		{
			DisplayUtil.OpenWindow (Resources.Load<GameObject>("Window/AppRequestWindow"), null, 0.5f);
		}
	}
}
