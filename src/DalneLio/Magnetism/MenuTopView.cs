/*
 * Shows the player's stars, money and health in the top bar. Money and health stay current through
 * their change signals, while the star count is read only once in Start. A coroutine refreshes the
 * health-recovery mask each second. The bar's buttons open the diamond shop and the energy refill
 * window.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism
{
	public class MenuTopView : MonoBehaviour
	{

		public Text MoneyText;

		public Text HealthText;
		
		public Text StarText;

		public Image HealthMaskImage;

		void Start ()
		{
			ChangeStarNum (PlayerModel.Instance.StarNum);
			ChangeMoneyNum (PlayerModel.Instance.MoneyNum);
			ChangeHealthNum (PlayerModel.Instance.CurrentHealth);

			SignalManager.ChangeMoneyNumSignal.AddListener (ChangeMoneyNum);
			SignalManager.ChangeHealthNumSignal.AddListener (ChangeHealthNum);

			StartCoroutine (UpdateHealthRecoverMask ());
		}

		IEnumerator UpdateHealthRecoverMask(){
			// Loops for as long as the object keeps running coroutines, setting the fill to the
			// remaining recovery share once per second.
			while (true) {
				HealthMaskImage.fillAmount = TimeManager.GetHealthRecoverRemainPercent ();

				yield return new WaitForSeconds (1f);
			}
		}

		void ChangeMoneyNum (int value)
		{
			MoneyText.text = value.ToString ();
		}
		
		void ChangeHealthNum (int value)
		{
			HealthText.text = value.ToString ();
		}

		void ChangeStarNum (int value)
		{
			StarText.text = value.ToString ();
		}

		public void OnDestroy ()
		{
			SignalManager.ChangeMoneyNumSignal.RemoveListener (ChangeMoneyNum);
			
			SignalManager.ChangeHealthNumSignal.RemoveListener (ChangeHealthNum);
		}

		public void MoneyButtonAction ()
		{
			DisplayUtil.ShowDiamondShopWindow();
		}
	
		public void HealthButtonAction ()
		{
			DisplayUtil.OpenWindow(Resources.Load<GameObject> ("Window/FillEnergyWindow"));
		}
	}
}
