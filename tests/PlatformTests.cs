/*
 * Runs the game inside the test process to reach the ad, share, cloud save and analytics paths
 * that only code can call. Mission rows are built by hand under WindowCanvas and tapped through
 * EventSystem. Ad results come from Advertisement.StandInReady and StandInResult or from the
 * ADCOLONY_RESULT variable, and network replies come from StandInServer or the Parse server. The
 * asserts read the DailyMissionModel and PlayerModel singletons and the managers, objects in the
 * scene found by path, and files in the game's save folder. Each test disposes its game, and the
 * test that sets an environment variable clears it in finally.
 */
using System;
using System.IO;
using System.Linq;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Menu;
using I2.Loc;
using Parse;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PlatformTests
    {
        // The day's missions: watch ads (id 0), share (id 5) and one more, none done yet.
        private const string Missions = "3\n0\n0\n5\n0\n7\n0\n";

        /// <summary>
        /// Adds a new named child under parent, keeping the child's local transform because of the
        /// false argument, and returns the component it adds.
        /// </summary>
        private static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        // A mission row as the mission window holds it.
        private static MissionItemView MissionRow(int missionId)
        {
            // Sets every field the row view uses, in the same parent and child shape as the
            // window's rows, before InitMissionItemContent reads them for the given id. The row is
            // placed under WindowCanvas, so the game has to be booted first.
            var row = new GameObject("MissionItem");
            row.transform.SetParent(GameObject.Find("WindowCanvas").transform, false);
            MissionItemView view = row.AddComponent<MissionItemView>();
            view.content = Child<Text>(row, "Content");
            view.diamond = Child<Text>(row, "Diamond");
            view.submit = Child<Button>(row, "Submit");
            view.submitImg = view.submit.gameObject.AddComponent<Image>();
            view.submitText = Child<Text>(view.submit.gameObject, "Text");
            view.submitText.gameObject.AddComponent<Localize>();
            view.progressText = Child<Text>(row, "Progress");
            view.closeBgButton = Child<Button>(row, "CloseBG");
            view.InitMissionItemContent(missionId);
            return view;
        }

        /// <summary>
        /// Reads the live model, so an id that is not in today's list throws KeyNotFoundException;
        /// the Missions constant holds 0, 5 and 7.
        /// </summary>
        private static int Progress(int missionId) => DailyMissionModel.Instance.MissionShowedToday[missionId];

        [Fact]
        public void AWatchedAdCountsForTheWatchAdsMissionAndASkippedOneDoesNot()
        {
            using (var game = new InProcessGame(Missions))
            {
                MissionItemView row = MissionRow(0);
                // The ad is ready but the player skips it: the tap shows it, no progress is
                // counted, and the row's close button stays usable.
                Advertisement.StandInReady = true;
                Advertisement.StandInResult = ShowResult.Skipped;
                Assert.True(EventSystem.Tap(row.submit.gameObject));
                game.Run(0.1f);
                Assert.Equal(0, Progress(0));
                Assert.True(row.closeBgButton.interactable);

                // The same tap with a finished ad counts at once, before any frame runs, and the
                // saved list now has id 0 followed by progress 1.
                Advertisement.StandInResult = ShowResult.Finished;
                Assert.True(EventSystem.Tap(row.submit.gameObject));
                Assert.Equal(1, Progress(0));
                Assert.Contains("0\n1\n", File.ReadAllText(Path.Combine(game.SaveFolder, "MissionArrKey")).Replace("\r", ""));
            }
        }

        [Fact]
        public void WithoutUnityAdsAnAdColonyVideoCountsForTheWatchAdsMission()
        {
            // The variable is set before boot so the game sees it when it starts. Unity Ads
            // reports not ready, so the tap goes through the AdColony path.
            Environment.SetEnvironmentVariable("ADCOLONY_RESULT", "Finished");
            try
            {
                using (var game = new InProcessGame(Missions))
                {
                    Assert.False(Advertisement.IsReady());
                    MissionItemView row = MissionRow(0);
                    Assert.True(EventSystem.Tap(row.submit.gameObject));
                    Assert.Equal(1, Progress(0));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("ADCOLONY_RESULT", null);
            }
        }

        [Fact]
        public void EveryTenthLossOpensTheVideoNoticeOverTheLoseWindowAndAWatchedAdGrantsASkillPoint()
        {
            const string Lose = "WindowCanvas/LoseWindow(Clone)/Panel", Notice = "WindowCanvas/NoticeVideoAdsWindow(Clone)";
            // Runs as beforeBoot, after the save path variable points at the game's folder, so the
            // save is written where this start will read it.
            Action save = () => HostRun.SavePlayer(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH"), 0, 5, 0, 101, 100);
            using (var game = new InProcessGame(beforeBoot: save))
            {
                // Unlimited energy lets the section be restarted as often as the loop needs.
                PlayerModel.Instance.UnlimitedEnergy = true;
                Advertisement.StandInReady = true;
                // The touches and waits start the section and lose it, which opens the lose
                // window; this is loss 1.
                game.Do("wait 1", "touch -2 1.6 0.1", "wait 4", "touch 0.8 -1.95 2", "wait 3");
                // Each pass checks that the loss just played brought no notice, then restarts and
                // loses again, so the pass for loss n produces loss n + 1. With a gap of 10,
                // passes 1 to 9 run, and the last restart makes loss 10, the one the notice should
                // follow.
                for (int loss = 1; loss < Tags.SectionPlayVideoAdsGapNum; loss++)
                {
                    Assert.Null(GameObject.Find(Notice));
                    game.Do("click " + Lose + "/RestartButton", "wait 4", "touch 0.8 -1.95 2", "wait 3");
                }
                // GameObject.Find returns active objects only, so null here means the lose window
                // is hidden while the notice is up.
                Assert.Null(GameObject.Find(Lose));
                int before = PlayerModel.Instance.InvincibleNum;

                // Watching adds one InvincibleNum and shows the Gun object. Three seconds later
                // the notice has closed and the lose window is back.
                game.Do("click " + Notice + "/Panel/WatchButton");
                Assert.Equal(before + 1, PlayerModel.Instance.InvincibleNum);
                Assert.NotNull(GameObject.Find(Notice + "/Panel/Gun"));
                game.Do("wait 3");
                Assert.Null(GameObject.Find(Notice));
                Assert.NotNull(GameObject.Find(Lose));
            }
        }

        [Fact]
        public void WithNoAdServiceTheWatchButtonIsOff()
        {
            using (var game = new InProcessGame(Missions))
            {
                // Neither Unity Ads nor the AdColony variable is set here, so no ad service is
                // ready and the tap counts nothing.
                Assert.False(AdsTotalMgr.Instance.IsThereAnyAdsReady());
                MissionItemView row = MissionRow(0);
                Assert.True(EventSystem.Tap(row.submit.gameObject));
                Assert.Equal(0, Progress(0));
            }
        }

        [Fact]
        public void ANativeShareWritesTheShareImageAndCountsForTheShareMission()
        {
            using (var game = new InProcessGame(Missions))
            {
                MissionItemView row = MissionRow(5);
                // The share manager on the row has the world map condition, so tapping Submit
                // takes the native share path.
                row.gameObject.AddComponent<ShareSDKManager>().Condition = ShareSDKManager.SHARE_CONDITION.WORLD_MAP;
                Assert.True(EventSystem.Tap(row.submit.gameObject));
                // The native share leaves two files in the save folder: the screenshot, and
                // native_share.txt, which names the screenshot and the app link.
                Assert.True(File.Exists(Path.Combine(game.SaveFolder, ShareSDKManager.ScreenshotName)));
                string shared = File.ReadAllText(Path.Combine(game.SaveFolder, "native_share.txt"));
                Assert.Contains(ShareSDKManager.ScreenshotName, shared);
                Assert.Contains(Tags.appURL, shared);
                Assert.Equal(1, Progress(5));
            }
        }

        [Fact]
        public void AKakaoShareLogsInThroughTheWebViewThenPostsALinkAndAPhoto()
        {
            using (var server = new StandInServer())
            {
                server.PointGameHere();
                // Platform is set in beforeBoot so the Kakao manager exists once the start has
                // built the scene. A zero scale means its panel is hidden.
                using (var game = new InProcessGame(beforeBoot: () => Tags.Platform = ShareSDKManager.SHARE_PLATFORM.KAKAO))
                {
                    KakaoSDKMgr kakao = KakaoSDKMgr.Instance;
                    Assert.NotNull(kakao);
                    Assert.Equal(Vector3.zero, kakao.transform.localScale);
                    bool? shared = null;
                    kakao.KakaoShare(KakaoSDKMgr.SHARE_TYPE.LINK, "title", "a \"quoted\" line", ok => shared = ok);
                    Assert.True(EventSystem.Tap(kakao.shareBtn.gameObject));
                    // The web view calls back with an empty code, so the login fails: the panel
                    // hides again, a failure toast shows, and the share callback is never called,
                    // so shared stays null.
                    kakao.webview.CallFromJS(server.Url + "/oauth/?code=");
                    Assert.True(game.RunUntil(() => kakao.transform.localScale == Vector3.zero));
                    Assert.False(kakao.webview.Visibility);
                    Assert.Equal("작업이 실패", ToastView.Instance.MessageTxt.text);
                    Assert.Null(shared);

                    kakao.KakaoShare(KakaoSDKMgr.SHARE_TYPE.LINK, "title", "a \"quoted\" line", ok => shared = ok);
                    Assert.True(EventSystem.Tap(kakao.shareBtn.gameObject));
                    // This time the share opens the authorize page in a visible web view, and the
                    // code abc below completes the login.
                    Assert.StartsWith(server.Url + "/oauth/authorize?client_id=", kakao.webview.Url);
                    Assert.True(kakao.webview.Visibility);

                    kakao.webview.CallFromJS(server.Url + "/oauth/?code=abc");
                    Assert.True(game.RunUntil(() => shared != null));
                    Assert.True(shared);
                    Assert.False(kakao.webview.Visibility);
                    Assert.Equal(Vector3.zero, kakao.transform.localScale);
                    // The server answers the code abc with token-abc, which the link post sends as
                    // its bearer header.
                    var link = server.Requests.Single(r => r.path == "/v1/api/story/post/link");
                    Assert.Equal("bearer token-abc", link.authorization);
                    Assert.Contains("link_info=", link.body);
                    // Quotes in the text reach the post escaped with backslashes and then
                    // URL-encoded, so the expected text is escaped the same way.
                    Assert.Contains(Uri.EscapeDataString("a \\\"quoted\\\" line"), link.body);

                    // Not a story user: the panel closes and nothing is posted.
                    server.StoryUser = false;
                    kakao.KakaoShare(KakaoSDKMgr.SHARE_TYPE.LINK, "title", "line", ok => shared = ok);
                    Assert.True(EventSystem.Tap(kakao.shareBtn.gameObject));
                    Assert.True(game.RunUntil(() => kakao.transform.localScale == Vector3.zero));
                    // The short sleep gives any late post time to reach the server before the
                    // count confirms there is still only one link post.
                    System.Threading.Thread.Sleep(200);
                    Assert.Single(server.Requests, r => r.path == "/v1/api/story/post/link");
                    server.StoryUser = true;

                    shared = null;
                    // Frames run before the tap; the photo post carries the list of image paths,
                    // encoded, in its body.
                    kakao.KakaoShare(KakaoSDKMgr.SHARE_TYPE.SCREENSHOT, "title", "photo", ok => shared = ok);
                    game.Run(0.1f);
                    Assert.True(EventSystem.Tap(kakao.shareBtn.gameObject));
                    Assert.True(game.RunUntil(() => shared != null));
                    Assert.True(shared);
                    var photo = server.Requests.Single(r => r.path == "/v1/api/story/post/photo");
                    Assert.Contains(Uri.EscapeDataString("[\"/story/img/1.png\"]"), photo.body);
                    Assert.Equal(2, server.Requests.Count(r => r.path == "/oauth/token"));

                    // After a logout, the next share logs in again.
                    kakao.Logout();
                    kakao.KakaoShare(KakaoSDKMgr.SHARE_TYPE.LINK, "title", "line", ok => shared = ok);
                    Assert.True(EventSystem.Tap(kakao.shareBtn.gameObject));
                    Assert.True(kakao.webview.Visibility);
                    Assert.StartsWith(server.Url + "/oauth/authorize?client_id=", kakao.webview.Url);
                }
            }
        }

        /// <summary>
        /// Parse returns list fields as boxed objects, and Convert.ToInt32 turns each one into an
        /// int whatever its numeric type.
        /// </summary>
        private static int[] Ints(object list) => ((System.Collections.IEnumerable)list).Cast<object>().Select(Convert.ToInt32).ToArray();

        /// <summary>
        /// Counts every PlayerDataObject row on the server; Result blocks until the query returns.
        /// </summary>
        private static int CloudCopies() => ParseObject.GetQuery("PlayerDataObject").FindAsync().Result.Count();

        [Fact]
        public void CloudSaveRegistersThenMergesTheProgressWithTheCloudCopyBothWays()
        {
            using (var game = new InProcessGame())
            {
                Transform windows = GameObject.Find("WindowCanvas").transform;
                // Three stars on section 100 are set before the first upload, so the merge later
                // can be checked against them.
                PlayerModel.Instance.DayStarRecordDic[100] = 3;
                CloudDataManager.Instance.UpdateCloudData();
                // Parse answers off the main thread; the game takes each answer up in a frame.
                System.Threading.Thread.Sleep(200);
                // No frame has run since the call, so WindowCanvas still has one child; running
                // frames brings in the second, the OK window.
                Assert.Equal(1, windows.childCount);
                Assert.True(game.RunUntil(() => windows.childCount == 2));
                Assert.NotNull(GameObject.Find("EventSystem"));
                game.Run(1.5f);
                Assert.True(EventSystem.Tap(GameObject.Find("WindowCanvas/OKWindow(Clone)/Panel/WindowBG/OKButton")));
                game.Run(1f);

                ParseObject cloud = ParseObject.GetQuery("PlayerDataObject").WhereEqualTo("PlayerUserNameKey", ParseUser.CurrentUser.Username).FindAsync().Result.Single();
                Assert.Equal(new[] { 100 }, Ints(cloud["DayStarRecordDicKeys"]));
                // The cloud copy is edited to be ahead of the device: 100 more money, the next
                // map, and stars of 2 for section 100 and 1 for section 101.
                cloud["MoneyNum"] = PlayerModel.Instance.MoneyNum + 100;
                cloud["NewSectionMap"] = PlayerModel.Instance.NewSectionMap + 1;
                cloud["DayStarRecordDicKeys"] = new[] { 100, 101 };
                cloud["DayStarRecordDicValues"] = new[] { 2, 1 };
                cloud.SaveAsync().Wait();
                // The values the merge should produce, taken now, before the merge changes
                // PlayerModel.
                int money = PlayerModel.Instance.MoneyNum + 100, map = PlayerModel.Instance.NewSectionMap + 1;

                CloudDataManager.Instance.UpdateCloudData();
                Assert.True(game.RunUntil(() => windows.childCount == 2));
                Assert.Equal(money, PlayerModel.Instance.MoneyNum);
                Assert.Equal(map, PlayerModel.Instance.NewSectionMap);
                // A worked merge: section 100 has 3 stars on the device and 2 in the cloud and
                // keeps 3, and section 101, found only in the cloud, comes in with 1. The merged
                // stars and the map then go back up, so the cloud copy reads 3 and 1.
                Assert.Equal(3, PlayerModel.Instance.DayStarRecordDic[100]);
                Assert.Equal(1, PlayerModel.Instance.DayStarRecordDic[101]);
                cloud = ParseObject.GetQuery("PlayerDataObject").FindAsync().Result.Single();
                Assert.Equal(new[] { 3, 1 }, Ints(cloud["DayStarRecordDicValues"]));
                Assert.Equal(map, cloud.Get<int>("NewSectionMap"));
            }
        }

        // A second device on the same Parse server (the first one's store, without its login), then a user of it whose
        // first upload never landed.
        [Fact]
        public void CloudSaveOnASecondDeviceGetsAnAccountOfItsOwnAndAUserWithNoCloudCopyUploadsOne()
        {
            string store;
            using (var game = new InProcessGame())
            {
                CloudDataManager.Instance.UpdateCloudData();
                Assert.True(game.RunUntil(() => GameObject.Find("WindowCanvas").transform.childCount == 2));
                // Renaming currentUser in the stored Parse data keeps the first device's data but
                // leaves no logged-in user, so the second start has no CurrentUser.
                store = File.ReadAllText(Path.Combine(game.SaveFolder, "parse_store.json")).Replace("\"currentUser\"", "\"firstDevice\"");
            }
            using (var game = new InProcessGame(beforeBoot: () => File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH"), "parse_store.json"), store)))
            {
                Assert.Null(ParseUser.CurrentUser);
                CloudDataManager.Instance.UpdateCloudData();
                Assert.True(game.RunUntil(() => GameObject.Find("WindowCanvas").transform.childCount == 2));
                // The second device registers an account of its own, so the server now holds two
                // cloud copies.
                Assert.Equal(2, CloudCopies());

                // A user signed up outside CloudDataManager has no cloud copy, so the next update
                // uploads one, which makes three. The wait also requires an EventSystem to exist.
                new ParseUser { Username = "player", Password = "secret" }.SignUpAsync().Wait();
                CloudDataManager.Instance.UpdateCloudData();
                Assert.True(game.RunUntil(() => GameObject.Find("EventSystem") != null && CloudCopies() == 3));
            }
        }

        [Fact]
        public void AnalyticsPostsReachTheStandInServer()
        {
            using (var server = new StandInServer())
            {
                server.PointGameHere();
                using var game = new InProcessGame();
                // Gives the analytics the id device-1 through the notification controller, and
                // each post sends it as the imei field.
                game.Do("send NotificationController InGame device-1");
                DJTJMgr analytics = DJTJMgr.Instance;
                analytics.Purchase(2.5f);
                analytics.Consume();
                analytics.OutGame();
                // Frames run until four requests have arrived or 2000 frames have passed, with a 1
                // ms sleep after each frame.
                for (int i = 0; i < 2000 && server.Requests.Length < 4; i++)
                {
                    EngineLoop.Step();
                    System.Threading.Thread.Sleep(1);
                }
                string[] posts = server.Requests.Where(r => r.method == "POST" && r.path == "/q").Select(r => r.body).ToArray();
                Assert.Contains("act=in&imei=device-1", posts);
                // Purchase(2.5f) posts money=250, the amount times 100. The seconds in the out
                // post vary, so only its start is matched.
                Assert.Contains("act=pay&imei=device-1&money=250", posts);
                Assert.Contains("act=buy&imei=device-1", posts);
                Assert.Contains(posts, p => p.StartsWith("act=out&imei=device-1&second="));
            }
        }
    }
}
