using System.Collections.Generic;
using UnityEngine;
using DalneLio.Magnetism.Battle;
namespace DalneLio.Magnetism
{
	public class PlayerModel : IStorable
	{
		#region singleton
		private static PlayerModel instance = null;
		public static PlayerModel Instance 
		{
			get {
				if(instance == null)
				{
					instance = new PlayerModel();
				}
				return instance; 
			}
		}

		public static bool IsInited
		{
			get {
				return instance != null;
			}
		}

		#endregion

		#region member
		private int moneyNum;

		public int MoneyNum { 
			get {return moneyNum;} 
			set {
				moneyNum = value;
				SignalManager.ChangeMoneyNumSignal.Dispatch(MoneyNum);
			} 
		}

		private int currentHealth;
		private int starNum;
		private int invincibleNum;

		public int StarNum { 
			get { return starNum;} 
			set { starNum = value;} 
		}

		public int InvincibleNum {
			get {return invincibleNum;} 
			set {invincibleNum = value <= 0 ? 0 : value;} 
		}

		public int CurrentHealth
		{
			get { return currentHealth; }
			set {
				// set current health
				currentHealth = value;

				// add health check
				if(currentHealth < GameConfigModel.Instance.HealthMax)
				{
					// start count time
					TimeManager.StartCountTime();
				}
				else
				{
					currentHealth = GameConfigModel.Instance.HealthMax;
				}

				SignalManager.ChangeHealthNumSignal.Dispatch(currentHealth);
			}
		}

		/// <summary>
		/// Gets or sets the new day map. unlocked map
		/// </summary>
		/// <value>The new map ID.</value>
		private int newDayMap;
		public int NewSectionMap
		{
			get { return newDayMap; }
			set { if(value < 10)
					newDayMap = value; }
		}

		private int newDaySection;
		/// <value>The new section day.</value>
		public int NewDaySection
		{
			get { return newDaySection; }
			set { if(value < 10000)
					newDaySection = value; }
		}

		private int newNightSection;
		/// <value>The new section night.</value>
		public int NewNightSection
		{ 
			get { return newNightSection; }
			set { newNightSection = value;}
		}

		public bool RemovedAds { get; set; }
		public bool UnlimitedEnergy { get; set; }

		/// <summary>
		/// Gets or sets the day section time record dic.
		/// 
		/// key = sectionId,
		/// value = minimum time
		/// </summary>
		/// <value>The day section time record dic.</value>
		public Dictionary<int, int> DayTimeRecordDic { get; set; }

		/// <summary>
		/// <see cref="DayTimeRecordDic"/>
		/// </summary>
		/// <value>The day section star record dic.</value>
		public Dictionary<int, int> DayStarRecordDic { get; set; }

		/// <summary>
		/// Gets or sets the night section time record dic.
		/// <see cref="DayTimeRecordDic"/>
		/// </summary>
		/// <value>The night section time record dic.</value>
		public Dictionary<int, int> NightTimeRecordDic { get; set; }

		/// <summary>
		/// Gets or sets the night section star record dic.
		/// <see cref="DayTimeRecordDic"/>
		/// </summary>
		/// <value>The night section star record dic.</value>
		public Dictionary<int, int> NightStarRecordDic { get; set; }

		/// <summary>
		/// Gets or sets the decoration list.
		/// byte parse decoration id
		/// </summary>
		/// <value>The decoration list.</value>
		public List<int> DecorationList{ get; set; }

		/// <summary>
		/// Gets or sets the current skin identifier.
		/// skin id used for changed the Player's sprite
		/// </summary>
		/// <value>The current skin identifier.</value>
		public int CurrentSkinId { get; set; }

		public int CurrentClothingId { get; set; }

		/// <summary>
		/// Gets or sets the current fingerI d.
		/// used to create the skin 
		/// <see cref="DalneLio.Magnetism.Battle.ParticleEffectConfig"/>
		/// </summary>
		/// <value>The current fingerI d.</value>
		public int CurrentFingerFXId { get; set; }


		#endregion

		#region method
		#region IStorable
		public string SavePath
		{
			get
			{
				return "PlayerData.bytes";
			}
		}

		public string LoadPath
		{
			get
			{
				return "PlayerData.bytes";
			}
		}
		#endregion

		/// <summary>
		/// Updates the star number.
		/// </summary>
		public void UpdateStarNum()
		{
			StarNum = 0;
			foreach(var item in DayStarRecordDic)
			{
				StarNum += item.Value;
			}
			foreach(var item in NightStarRecordDic)
			{
				StarNum += item.Value;
			}

			// save when refresh star
			SavePlayerModel();
		}

		public static void InitPlayerModel()
		{
			// load local data
			instance = StorageDataUtil.LoadConfig<PlayerModel>();
			// if no data archived
			if(instance == null)
			{
				instance = new PlayerModel();
				// base data
				instance.currentHealth = GameConfigModel.Instance.HealthMax;
				instance.InvincibleNum = 1;
			
				instance.NewDaySection = 100;

				instance.NewNightSection = 100;

				instance.CurrentSkinId = 100;

				instance.CurrentClothingId = 200;

				instance.CurrentFingerFXId = 300;
			}

			// check nullable field
			if(instance.DayTimeRecordDic == null)
			{
				instance.DayTimeRecordDic = new Dictionary<int, int>();
			}

			if(instance.DayStarRecordDic == null)
			{
				instance.DayStarRecordDic = new Dictionary<int, int>();
			}

			if(instance.NightTimeRecordDic == null)
			{
				instance.NightTimeRecordDic = new Dictionary<int, int>();
			}

			if(instance.NightStarRecordDic == null)
			{
				instance.NightStarRecordDic = new Dictionary<int, int>();
			}

			if(instance.DecorationList == null)
			{
				instance.DecorationList = new List<int>();
			}

			instance.UpdateStarNum();
		}

		/// <summary>
		/// Save the instance to local file
		/// </summary>
		public void SavePlayerModel()
		{
			if(GameTotalManager.Instance != null)
				StorageDataUtil.SaveConfig<PlayerModel>(Instance);
		}

		#region override
		/// <summary>
		/// Debug use
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString()
		{
			// lock map
			string descr = string.Format("mapDay:{0},secDay{1},secNight{2},money{3},star{4},health{5}", 
			                             newDayMap,
			                             NewDaySection,
			                             NewNightSection,
			                             MoneyNum,
			                             StarNum,
			                             CurrentHealth);
			return descr;
		}
		#endregion
		#endregion
	}
}
