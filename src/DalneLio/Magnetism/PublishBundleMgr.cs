/*
 * Picks one of three channel setup methods by comparing a bundle identifier with the bundle id
 * constants in Tags; an identifier that matches none of them does nothing.
 */
using System;
using System.Collections.Generic;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
	public class PublishBundleMgr
	{
		public PublishBundleMgr ()
		{
		}

		private static Dictionary<String, int> nr;

		/// <summary>
		/// Switch the channel
		/// </summary>
		/// <param name="bundleId">Bundle identifier.</param>
		public static void SwitchChannel(string bundleId)
		{
			// A string switch compares exact, case-sensitive text; a null bundleId goes to
			// default.
			switch(bundleId)
			{
			case Tags.BId_zenvovex_mrq:
				// inland
				SetAsInland();
				break;
			case Tags.Bid_zenvovex_amazing:
				// out land
				SetAsOverseas();
				break;
			case Tags.BId_taldebex_mrq:
				SetAsTaldebex();
				break;
			default:
				break;

			}
		}

		private static void SetAsInland()
		{
		}

		private static void SetAsOverseas()
		{
		}

		private static void SetAsTaldebex()
		{
		}
	}
}
