/*
 * Checks the daily missions both on the model inside this process and through the host's mission
 * window. For the model tests, InSaveFolder points the save path at a new temp folder, loads the
 * model, runs the test and deletes the folder, so each of them starts with no saved missions. The
 * host tests write MissionArrKey by hand, as a count followed by an id and a progress line for
 * each mission, and read it back after playing. A progress of -1 marks a claimed mission.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalneLio;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Menu;
using Xunit;

namespace Tests
{
    public class MissionTests
    {
        /// <summary>
        /// The scene path of the button that opens the mission window; Window is the path under
        /// which its rows, such as Mission2, are found.
        /// </summary>
        private const string Menu = "DefaultCanvas/MainUICanvas(Clone)/RightAnchor/NotifyButton";
        private const string Window = "WindowCanvas/MissionWindow(Clone)";

        /// <summary>
        /// Writes each value on a line of its own, the format the save keys use.
        /// </summary>
        private static void WriteLines(HostRun run, string key, params object[] lines)
        {
            Directory.CreateDirectory(run.SaveFolder);
            File.WriteAllLines(Path.Combine(run.SaveFolder, key), lines.Select(l => l.ToString()));
        }

        private static int[] ReadLines(HostRun run, string key)
        {
            return File.ReadAllLines(Path.Combine(run.SaveFolder, key)).Select(int.Parse).ToArray();
        }

        // Model rules in this process, with their own save folder, as the game start and BattleController call them.
        private static void InSaveFolder(Action test)
        {
            string folder = Path.Combine(Path.GetTempPath(), "magnetism-" + Guid.NewGuid().ToString("N"));
            // Set before InitDailyMissionModel so the model loads from and saves to this folder.
            // The finally block clears the variable and deletes the folder even when an assert
            // fails.
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
            try
            {
                DailyMissionModel.InitDailyMissionModel(10, 3, 24);
                test();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", null);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheDayDrawOffersWatchAdsAndShareAndOneOtherMissionOncePerDay()
        {
            InSaveFolder(() =>
            {
                TimeUtility.InitTimeUtility(5);
                TimeUtility.Instance.CheckTimeRefresh(DailyMissionModel.Instance.RefreshDailyMission);
                Dictionary<int, int> today = DailyMissionModel.Instance.MissionShowedToday;
                // The draw gives exactly three missions: ids 0 and 5 at progress 0, plus one more
                // id between 1 and the last template index.
                Assert.Equal(3, today.Count);
                Assert.Equal(0, today[0]);
                Assert.Equal(0, today[5]);
                int other = today.Keys.Single(id => id != 0 && id != 5);
                Assert.InRange(other, 1, DailyMissionModel.Instance.MissionTemplates.Length - 1);

                // Progress on id 0 is followed by a second refresh check on the same day and a
                // fresh load from the save. Id 0 still reads 1, so the second check drew nothing
                // new and the progress had been saved.
                DailyMissionModel.Instance.ProceedWatchAds(0);
                TimeUtility.Instance.CheckTimeRefresh(DailyMissionModel.Instance.RefreshDailyMission);
                DailyMissionModel.InitDailyMissionModel(10, 3, 24);
                Assert.Equal(1, DailyMissionModel.Instance.MissionShowedToday[0]);
            });
        }

        [Fact]
        public void ProgressCountsTheNewestSectionAtTheMissionsStarsAndStopsOnceRewarded()
        {
            InSaveFolder(() =>
            {
                DailyMissionModel missions = DailyMissionModel.Instance;
                // Five missions at progress 0, inserted as ids 1, 2, 3, 4 and 6; the Values checks
                // below compare in that order. Setting the newest day and night sections gives the
                // completion calls something to measure against.
                missions.MissionShowedToday = new Dictionary<int, int> { { 1, 0 }, { 2, 0 }, { 3, 0 }, { 4, 0 }, { 6, 0 } };
                PlayerModel.Instance.NewDaySection = 105;
                PlayerModel.Instance.NewNightSection = 103;

                // Day section 104 is older than the newest day section, 105.
                missions.ProceedCompleteNewSection(104, 3, PlayMode.Day);
                missions.ProceedCompleteNewSection(105, 2, PlayMode.Day);
                missions.ProceedCompleteNewSection(103, 3, PlayMode.Night);
                missions.ProceedFinishSections(4);
                missions.ProceedFinishSections(4);
                // After these five calls, ids 2 and 6 read 1, id 4 reads 2, and ids 1 and 3 are
                // still at 0.
                Assert.Equal(new[] { 0, 1, 0, 2, 1 }, missions.MissionShowedToday.Values);
                Assert.True(missions.HasMissionFinished());

                // After the claim, id 1 reads -1, and the repeated completion of 105 at three
                // stars leaves it at -1, while id 3 has moved from 0 to 1. Reloading shows these
                // values came from the save.
                missions.ProceedCompleteNewSection(105, 3, PlayMode.Day);
                missions.GetMissionReward(1);
                missions.ProceedCompleteNewSection(105, 3, PlayMode.Day);
                DailyMissionModel.InitDailyMissionModel(10, 3, 24);
                Assert.Equal(new[] { -1, 1, 1, 2, 1 }, DailyMissionModel.Instance.MissionShowedToday.Values);
                // Only id 1 is at -1, so not every mission is claimed.
                Assert.False(DailyMissionModel.Instance.AreAllMissionRewarded());
            });
        }

        [Fact]
        public void AFinishedMissionIsClaimedInTheWindowTheBadgesFollowAndTheDiamondsStay()
        {
            using (var run = new HostRun())
            {
                // A first start runs before MissionArrKey is written, so the next start loads this
                // list as saved: ids 0 and 5 already claimed and id 4 at 5.
                WriteLines(run, "FIRST_STORY_KEY", "FIRST_STORY_KEY");
                run.Play();
                WriteLines(run, "MissionArrKey", 3, 0, -1, 5, -1, 4, 5);

                string screens = run.Play("wait 8", "screen", "click " + Menu, "wait 2", "screen",
                    "click " + Window + "/Mission2/Submit", "wait 2", "screen");
                // Splitting on the menu scene's header makes parts[1] to parts[3] the three dumps.
                string[] parts = screens.Split("scene Menu");
                Assert.Contains("MoneyText \"0\"", parts[1]);
                Assert.Contains("NoticeImage", parts[1]);
                Assert.Contains("ExclamatoryImage", parts[1]);
                Assert.Contains("Content \"Clear 5 sections\"", parts[2]);
                Assert.Contains("Text \"Claim\"", parts[2]);
                // Claiming the finished "Clear 5 sections" row takes the money from 0 to 5 and
                // turns the button off with the claimed sprite. Both badges clear, since every
                // mission is now claimed.
                Assert.Contains("MoneyText \"5\"", parts[3]);
                Assert.Contains("Submit sprite:btn_geted [button, off]", parts[3]);
                Assert.DoesNotContain("NoticeImage", parts[3]);
                Assert.DoesNotContain("ExclamatoryImage", parts[3]);

                string again = run.Play("wait 8", "screen");
                Assert.Contains("MoneyText \"5\"", again);
                // The new start keeps the 5 diamonds, and the saved list shows the last progress
                // changed from 5 to -1.
                Assert.Equal(new[] { 3, 0, -1, 5, -1, 4, -1 }, ReadLines(run, "MissionArrKey"));
            }
        }

        [Fact]
        public void ANewDayDrawsNewMissions()
        {
            using (var run = new HostRun())
            {
                WriteLines(run, "FIRST_STORY_KEY", "FIRST_STORY_KEY");
                run.Play();
                WriteLines(run, "MissionArrKey", 3, 0, -1, 5, -1, 4, -1);
                // A refresh day in the past makes this start draw new missions over a list that is
                // fully claimed.
                WriteLines(run, "TIME_REFRESH_DAY_KEY", "2000-01-01");

                string screen = run.Play("wait 8", "click " + Menu, "wait 2", "screen");
                Assert.Contains("Text \"Watch Ads\"", screen);
                Assert.Contains("Text \"Share\"", screen);
                Assert.Contains("ExclamatoryImage", screen);
                int[] saved = ReadLines(run, "MissionArrKey");
                // The new draw keeps a count of 3, with ids 0 and 5 at progress 0. The third id
                // can change from draw to draw, so only its progress at index 6 is checked, and
                // the refresh day has been rewritten.
                Assert.Equal(new[] { 3, 0, 0, 5, 0 }, saved.Take(5));
                Assert.Equal(0, saved[6]);
                Assert.NotEqual("2000-01-01", File.ReadAllText(Path.Combine(run.SaveFolder, "TIME_REFRESH_DAY_KEY")).Trim());
            }
        }
    }
}
