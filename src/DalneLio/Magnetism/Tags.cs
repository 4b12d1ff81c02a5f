/*
 * Holds shared settings: window prefab paths, online asset prefixes and the manifest name, the
 * bundle identifiers that PublishBundleMgr switches on, ad and reward tuning numbers, leaderboard
 * and achievement keys, product prices and sharing options. Members marked const are compiled into
 * the code that reads them, so changing one requires rebuilding those callers. Static fields can
 * be reassigned at run time.
 */
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
	public class Tags
	{
		public Tags()
		{
		}

		/// <summary>
		/// Full progress is 1
		/// </summary>
		public const double FullProgress = 1.0f;

		public const int loadOnlineFromMapID = 9;

		public const string firstDownLoadFlag = "FirstDownLoad";

		public const string elementOnlinePrefix = "prefabs";

		public const string specialSectionOnlinePrefix = "specials";

		public const string winWindowPrefix = "window/WinMapMarkCanvas";

		public const string loseWindowPrefix = "window/LoseMapMarkCanvas";

		// The bundle server: MAGNETISM_ASSET_URL, else the stand-in server on this machine (README).
		public static string assetOnlineURI => System.Environment.GetEnvironmentVariable("MAGNETISM_ASSET_URL") ?? "http://127.0.0.1:8090/UnityFiles/iOS/";

		public const string assetManifestName = "iOS";

		/// <summary>
		/// Because this is const false, any code that branches on it is compiled out.
		/// </summary>
		public const bool EnableDebug = false;

		/// <summary>
		/// These three strings are compared exactly by PublishBundleMgr.SwitchChannel, so any
		/// change to their text changes which channel a build selects.
		/// </summary>
		public const string BId_zenvovex_mrq = "com.zenvovex.mrq";

		public const string Bid_zenvovex_amazing = "com.zenvovex.amazing";

		public const string BId_taldebex_mrq = "com.taldebex.mrq";

		// distinguish large section and small section
		public const int SectionPlayAdsWinGapNum = 10;
		public const int SectionPlayAdsLoseGapNum = 5;

		public const int SectionPlayVideoAdsGapNum = 10;

		public const float SectionInvincibleDuration = 6f;

		public const int GIVE_MONEY_NUM = 10;

		public const int GIVE_INVINCIBLE_NUM = 1;

		public const int APP_REQUEST_REWARD = 20;

		public const float PauseTimeScale = 0.00001f;

		public static string talkingDataChannelKey = "AndroidGoogle";

		// share mr.q url
		public static string appURL = "http://www.game-site.example/mrq/androidoutsade.html";

		// leaderboards
		public static string score_StarsID = "leaderboard_stars";
		public static string score_Stars_ID = "LEADERBOARD_STARS_ID_PLACEHOLDER";
		public static string score_EndlessMode = "leaderboard_endless_mode";
		public static string score_EndlessMode_ID = "LEADERBOARD_ENDLESS_MODE_ID_PLACEHOLDER";
		public static string score_Diamonds = "leaderboard_diamonds";
		public static string score_Diamonds_ID = "LEADERBOARD_DIAMONDS_ID_PLACEHOLDER";
		public static string score_ClearTime = "leaderboard_clear_time";
		public static string score_ClearTime_ID = "LEADERBOARD_CLEAR_TIME_ID_PLACEHOLDER";

		// achievements
		public static string achieve_HiMrQ = "achievement_himr.q";
		public static string achieve_HiMrq_ID = "ACHIEVEMENT_HI_MRQ_ID_PLACEHOLDER";
		/// <summary>
		/// Eight keys, kept in this order.
		/// </summary>
		public static string[] achieve_Maps = new string[] {
			"achievement_egypt",
			"achievement_japan",
			"achievement_vikings",
			"achievement_china",
			"achievement_britain",
			"achievement_usa",
			"achievement_s.a",
			"achievement_rocket_base"
		};
		public static string achieve_ALLCLEAR = "achievement_all_clear";
		public static string achieve_AllClear_ID = "ACHIEVEMENT_ALL_CLEAR_ID_PLACEHOLDER";
		public static string achieve_ALLSTARS = "achievement_all_stars";
		public static string achieve_AllStars_ID = "ACHIEVEMENT_ALL_STARS_ID_PLACEHOLDER";
		public static string achieve_EveryPenny = "achievement_every_penny";
		public static string achieve_EveryPenny_ID = "ACHIEVEMENT_EVERY_PENNY_ID_PLACEHOLDER";

		/// <summary>
		/// Eight prices, kept in this order.
		/// </summary>
		public static float[] productPrices = new float[] { 0.99f, 1.99f, 6.99f, 9.99f, 19.99f, 29.99f, 0.99f, 5.99f };

		/// <summary>
		/// Defaults to the NATIVE share platform; it is static, so it can be reassigned at run
		/// time.
		/// </summary>
		public static ShareSDKManager.SHARE_PLATFORM Platform = ShareSDKManager.SHARE_PLATFORM.NATIVE;

		public static string ShareImgPath
		{
			get
			{
				// Evaluated on every read, so a language change at run time picks the other image.
				if(LanguageHandler.IsCurrentChinese())
				{
					return "http://static.game-site.example/static/gn.png";
				}
				return "http://static.game-site.example/static/gw.png";
			}
		}
	}
}
