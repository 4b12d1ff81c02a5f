/// <summary>
/// Global model.
/// Store infomation referenced in the whole game
/// </summary>
using UnityEngine;

namespace DalneLio.Magnetism
{
	public class GameConfigModel
	{
		/// <summary>
		/// Created lazily by Instance, and replaced by InitGameConfigModel.
		/// </summary>
		private static GameConfigModel instance;

		private GameConfigModel()
		{
		}

		public static GameConfigModel Instance 
		{
			get {
				// Before InitGameConfigModel runs, this returns an instance with all four values
				// at 0.
				if(instance == null)
				{
					instance = new GameConfigModel();
				}
				return instance;
			}
		}

		public int HealthRecoverDelay { get; set; }
		public int HealthMax { get; set; }
		public int OriginMoney { get; set; }
		public int SectionUnlockCost { get; set; }

		public static void InitGameConfigModel( int healthRecoverDelay,
											   int healthMax,
											   int originMoney,
											   int sectionUnlockCost)
		{
			// A new object replaces the old one, so references taken from Instance before this
			// call keep the old values.
			instance = new GameConfigModel();

			// config
			instance.HealthRecoverDelay = healthRecoverDelay;
			instance.HealthMax = healthMax;

			// money
			instance.OriginMoney = originMoney;

			// section cost
			instance.SectionUnlockCost = sectionUnlockCost;
		}
	}
}
