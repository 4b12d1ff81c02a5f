/*
 * Drives the world map through the host, one fresh game start per Menu call, and checks the
 * printed screen dumps and the save files. Before a start, a test writes save keys into the run's
 * folder, so the start finds a player past the first story with the money, energy and progress the
 * test wants. Screens cuts the printed output into one piece per screen command, and the asserts
 * look for object names, texts, sprites and playing music in each piece. Every call on one HostRun
 * uses the same folder, so a later Menu call sees what an earlier start saved.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    // The world map and its menu, played from the host as a player who has seen the first story.
    public class MenuTests
    {
        /// <summary>
        /// Marks the first story as seen before every start, so the run lands on the world map. The
        /// leading wait 10 lets the boot reach the menu before the test's own commands run. The
        /// folder is created here because a test may call this before anything else has touched it.
        /// </summary>
        private static string Menu(HostRun run, params string[] commands)
        {
            Directory.CreateDirectory(run.SaveFolder);
            File.WriteAllText(Path.Combine(run.SaveFolder, "FIRST_STORY_KEY"), "FIRST_STORY_KEY\n");
            return run.Play(new[] { "wait 10" }.Concat(commands).ToArray());
        }

        /// <summary>
        /// Each dump begins with "scene " and the scene's name, so splitting on that text gives one
        /// piece per dump. RemoveEmptyEntries drops the empty piece in front of the first dump,
        /// which makes screens[0] the first dump and lets a test match the scene name at the start
        /// of a piece.
        /// </summary>
        private static string[] Screens(string output) =>
            output.Split(new[] { "scene " }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// Trim drops the line end after the saved value, so a key holding zh-CN compares equal to
        /// "zh-CN".
        /// </summary>
        private static string Save(HostRun run, string key) => File.ReadAllText(Path.Combine(run.SaveFolder, key)).Trim();

        [Fact]
        public void DraggingTheIndexBarAndThePopUpSlideTheMapAndKeepThreeLoaded()
        {
            // Each drag goes from x 3 to x -3 in half a second and slides the map one place.
            // screens[0] is before any drag, screens[1] after the first drag, screens[2] after
            // entry 6 of the section list and screens[3] after entry 0 of the pop-up.
            using (var run = new HostRun())
            {
                // every map open, as the debug hook opens them
                string[] screens = Screens(Menu(run, "screen", "send DebugManager OpenAllSections",
                    "drag 3 0 -3 0 0.5", "wait 1", "screen", "drag 3 0 -3 0 0.5", "wait 2",
                    "click BottomAnchor/SectionPopButton", "click BottomAnchor/SectionList/6", "wait 2", "screen",
                    "click SelectMapPopUpButton", "wait 1", "click SelectMapPopUpButton/Container/0", "wait 2", "screen"));
                Assert.Contains("FirstSectionGuide spine:ani", screens[0]);
                Assert.Contains("playing:MapIn1", screens[1]);
                Assert.Contains("Music playing:MapDayBGM1_loop", screens[1]);
                Assert.Contains("Music playing:MapDayBGM6_loop", screens[2]);
                Assert.Contains("UIMap_Day_7(Clone)", screens[2]);
                Assert.DoesNotContain("UIMap_Day_4(Clone)", screens[2]);
                Assert.Contains("Music playing:MapDayBGM0_loop", screens[3]);
                // Splitting on the prefix gives one more piece than there are matches: three
                // UIMap_Day_ clones give four pieces, and 4 - 1 = 3.
                Assert.Equal(3, screens[3].Split("UIMap_Day_").Length - 1);
                // No Container in the dump means that picking an entry also closed the pop-up.
                Assert.DoesNotContain("Container", screens[3]);
            }
        }

        [Fact]
        public void InDayModeALockedMapIsRefusedByDragAndBySectionList()
        {
            using (var run = new HostRun())
            {
                HostRun.SavePlayer(run.SaveFolder, 30, 5, 0, 105, 100);
                // The mode menu is opened and Day picked first, so both the drag and the list run
                // in day mode. The OK click between them closes the first refusal, so its window
                // is not left in the second dump.
                string[] screens = Screens(Menu(run, "click LeftTopAnchor/ModeButton", "click LeftTopAnchor/MenuList/DayButton", "wait 2",
                    "drag 3 0 -3 0 0.5", "wait 2", "screen", "click WindowCanvas/OKWindow(Clone)/Panel/WindowBG/OKButton", "wait 1",
                    "click BottomAnchor/SectionPopButton", "click BottomAnchor/SectionList/3", "wait 2", "screen"));
                // Both refusals leave the player on map 0, as the unchanged music loop in each
                // dump shows, and the two locked maps ask for different star counts.
                Assert.Contains("\"Collect 30 stars to open this map.\"", screens[0]);
                Assert.Contains("Music playing:MapDayBGM0_loop", screens[0]);
                Assert.Contains("\"Collect 90 stars to open this map.\"", screens[1]);
                Assert.Contains("Music playing:MapDayBGM0_loop", screens[1]);
            }
        }

        [Fact]
        public void NightIsRefusedUntilReachedThenDayNightAndEndlessSwitchTheMode()
        {
            using (var run = new HostRun())
            {
                // This start has no player save, so Night is refused with a message and the day
                // ground stays.
                string locked = Menu(run, "click LeftTopAnchor/ModeButton", "click LeftTopAnchor/MenuList/NightButton", "wait 2", "screen");
                Assert.Contains("\"Night mode is locked. Clear more day sections first.\"", locked);
                Assert.Contains("MapDayGround(Clone)", locked);

                // The same folder now gets a player save that opens night mode, and the next start
                // reads it.
                HostRun.SavePlayer(run.SaveFolder, 30, 5, 2, 314, 100);
                string[] screens = Screens(Menu(run, "click LeftTopAnchor/ModeButton", "click LeftTopAnchor/MenuList/NightButton", "wait 2", "screen",
                    "drag 3 0 -3 0 0.5", "wait 2", "drag 3 0 -3 0 0.5", "wait 2", "screen", "click WindowCanvas/OKWindow(Clone)/Panel/WindowBG/OKButton", "wait 1",
                    "click LeftTopAnchor/ModeButton", "click LeftTopAnchor/MenuList/DayButton", "wait 2", "screen",
                    "click LeftTopAnchor/MenuList/EndlessButton", "wait 3", "screen"));
                Assert.Contains("MapNightGround(Clone)", screens[0]);
                Assert.Contains("Background sprite:map_night_0", screens[0]);
                // No OK window here means the switch to night went through without a refusal.
                Assert.DoesNotContain("OKWindow", screens[0]);
                // day progress 314 opens night map 1 alone, though day map 2 is open
                Assert.Contains("\"This night map is still locked. Clear more day sections first.\"", screens[1]);
                // One drag went through and the second was refused, so the map stays on the slide
                // whose music loop is numbered 1.
                Assert.Contains("Music playing:MapDayBGM1_loop", screens[1]);
                Assert.Contains("MapDayGround(Clone)", screens[2]);
                Assert.Contains("Background sprite:map_day_2", screens[2]);
                // Endless leaves the world map, so the piece starts with the EndlessBattle scene
                // name.
                Assert.StartsWith("EndlessBattle", screens[3]);
            }
        }

        [Fact]
        public void The360StarsPastSection814OpenTheHiddenSection()
        {
            using (var run = new HostRun())
            {
                // Builds 120 ids as map * 100 + index, for maps 1 to 8 and indexes 0 to 14: 100 to
                // 114, 200 to 214, up to 800 to 814.
                int[] all = Enumerable.Range(1, 8).SelectMany(map => Enumerable.Range(0, 15).Select(i => map * 100 + i)).ToArray();
                HostRun.SavePlayer(run.SaveFolder, 30, 5, 7, 814, 100, all);
                string menu = Menu(run, "screen");
                Assert.Contains("Section815", menu);
                // The sixth line of PlayerData.bytes was saved as 814 above and now reads 815, so
                // the hidden section is written to the save as well as shown.
                Assert.Equal("815", File.ReadAllLines(Path.Combine(run.SaveFolder, "PlayerData.bytes"))[5]);

                // night mode on the same map, with no night stars: the hidden section goes
                HostRun.SavePlayer(run.SaveFolder, 30, 5, 7, 814, 800, all);
                string night = Menu(run, "click LeftTopAnchor/ModeButton", "click LeftTopAnchor/MenuList/NightButton", "wait 2", "screen");
                Assert.Contains("MapNightGround(Clone)", night);
                Assert.DoesNotContain("Section815", night);
            }
        }

        [Fact]
        public void SettingsTurnTheSoundOffForGoodSwitchTheLanguageForGoodAndOpenTheWindows()
        {
            using (var run = new HostRun())
            {
                Directory.CreateDirectory(run.SaveFolder);
                // Gives the social screen one achievement and one score to print, so the dumps can
                // tell the achievements view from the leaderboards view by their text.
                File.WriteAllText(Path.Combine(run.SaveFolder, "social.json"), "{\"achievements\":{\"HiMrQ\":100},\"scores\":{\"ClearTime\":42}}");
                string[] screens = Screens(Menu(run, "click LeftBottomAnchor/SettingButton", "click LeftBottomAnchor/SettingList/SoundButton", "wait 1",
                    "click LeftBottomAnchor/SettingList/LanguageButton", "wait 1.5", "click LanguageWindow(Clone)/Panel/ChineseButton", "wait 1",
                    "click LeftBottomAnchor/SettingList/LanguageButton", "wait 1.5", "screen",
                    "click LanguageWindow(Clone)/Panel/CloseButton", "wait 1", "click LeftBottomAnchor/SettingList/DeveloperButton", "wait 1.5",
                    "click DeveloperWindow(Clone)/BG", "wait 1", "click LeftBottomAnchor/SettingList/GameCenterButton", "wait 1.5",
                    "click GooglePlayWindow(Clone)/Panel/AchievementsButton", "screen", "click SocialUI", "click GooglePlayWindow(Clone)/Panel/LeaderboardsButton", "screen",
                    "click SocialUI", "click GooglePlayWindow(Clone)/Panel/CloseButton", "wait 1", "screen"));
                // screens[0] is taken with the language window opened a second time after the
                // language was picked, so its title text and image already show the new language.
                // The LANGUAGE_KEY check shows the choice reached the save.
                Assert.Contains("SoundButton sprite:btn_sound_off", screens[0]);
                Assert.DoesNotContain("Music playing", screens[0]);
                Assert.Contains("TitleText \"语言\"", screens[0]);
                Assert.Contains("TitleImage sprite:title_zh-CN", screens[0]);
                Assert.Equal("zh-CN", Save(run, "LANGUAGE_KEY"));
                // The developer window closed on its background click. Each SocialUI click closes
                // the list the button before it opened, so screens[1] holds only the achievements
                // and screens[2] only the scores.
                Assert.DoesNotContain("DeveloperWindow", screens[1]);
                Assert.Contains("GooglePlayWindow(Clone)", screens[1]);
                // Carriage returns are removed so that the two-line expectation, a button line
                // followed by its indented Text child, matches whatever line ending the dump uses.
                Assert.Contains("SocialUI [button]\n  Text \"achievements\\nHiMrQ 100\"", screens[1].Replace("\r", ""));
                Assert.Contains("Text \"scores\\nClearTime 42\"", screens[2]);
                Assert.DoesNotContain("achievements", screens[2]);
                Assert.DoesNotContain("GooglePlayWindow", screens[3]);

                // A second start in the same folder still has the sound off, and the quit prompt
                // opened by Escape is in the chosen language, so both settings were saved and read
                // back.
                string second = Menu(run, "key Escape", "wait 1", "screen");
                Assert.Contains("SoundButton sprite:btn_sound_off", second);
                Assert.DoesNotContain("Music playing", second);
                Assert.Contains("Text \"退出游戏吗？\"", second);
            }
        }

        [Fact]
        public void EnergyRefillsWithDiamondsIsRefusedShortOfThemAndRecoversAcrossStarts()
        {
            using (var run = new HostRun())
            {
                // The first argument is the money and the second the energy, as the dumps below
                // show: HealthText 2 at the start, and MoneyText 20 after a 10-diamond refill.
                HostRun.SavePlayer(run.SaveFolder, 30, 2, 0, 100, 100);
                File.WriteAllText(Path.Combine(run.SaveFolder, "UsePowerTimeTag"), DateTime.Now.ToString() + "\n");
                string[] screens = Screens(Menu(run, "screen", "click TopAnchor/HealthButton", "wait 1.5", "click FillEnergyWindow(Clone)/Panel/CostButton", "wait 1.5",
                    "screen", "click OKCancelWindow(Clone)/Panel/WindowBG/BG/OKButton", "wait 0.6", "screen", "wait 3", "screen"));
                // A worked refill at 10 diamonds: money goes from 30 to 20 and energy from 2 to 5.
                // screens[2] is taken 0.6 s after OK, while the confirmation text is up;
                // screens[3] is three seconds later, with every window gone.
                Assert.Contains("HealthText \"2\"", screens[0]);
                Assert.Contains("\"Refill your energy for 10 diamonds?\"", screens[1]);
                Assert.Contains("\"Energy refilled!\"", screens[2]);
                Assert.Contains("MoneyText \"20\"", screens[3]);
                Assert.Contains("HealthText \"5\"", screens[3]);
                Assert.DoesNotContain("Window(Clone)", screens[3]);
                // The first three lines of PlayerData.bytes hold the new money, an unchanged 0 and
                // the new energy, so the refill is saved at once.
                Assert.Equal(new[] { "20", "0", "5" }, File.ReadAllLines(Path.Combine(run.SaveFolder, "PlayerData.bytes")).Take(3));

                // The second start has only 5 diamonds, fewer than a refill costs.
                // LastRecoverPowerTimeTag is set 25 minutes back, and the first dump shows energy
                // 4: the start added 2 to the saved 2.
                HostRun.SavePlayer(run.SaveFolder, 5, 2, 0, 100, 100);
                File.WriteAllText(Path.Combine(run.SaveFolder, "LastRecoverPowerTimeTag"), DateTime.Now.AddMinutes(-25).ToString() + "\n");
                screens = Screens(Menu(run, "screen", "click TopAnchor/HealthButton", "wait 1.5", "click FillEnergyWindow(Clone)/Panel/CostButton", "wait 1.5",
                    "click OKCancelWindow(Clone)/Panel/WindowBG/BG/CancelButton", "wait 1", "screen"));
                Assert.Contains("HealthText \"4\"", screens[0]);
                // Cancelling the confirm dialog keeps the money at 5 and leaves the fill window
                // open; only the dialog closes.
                Assert.Contains("MoneyText \"5\"", screens[1]);
                Assert.Contains("FillEnergyWindow(Clone)", screens[1]);
                Assert.DoesNotContain("OKCancelWindow", screens[1]);
            }
        }

        [Fact]
        public void WindowsMaskTouchesWhileTheyOpenAndTheBadgesFollowTheMissions()
        {
            using (var run = new HostRun())
            {
                // screens[1] is 0.1 s after the Night click, while the refusal window is still
                // opening, and screens[2] is a second later, once it is open.
                string[] screens = Screens(Menu(run, "screen", "click LeftTopAnchor/MenuList/NightButton", "wait 0.1", "screen", "wait 1", "screen",
                    "click OKWindow(Clone)/Panel/WindowBG/OKButton", "wait 1", "screen"));
                // On a fresh start no mission is finished, so ExclamatoryImage shows and
                // NoticeImage does not.
                Assert.Contains("ExclamatoryImage", screens[0]);
                Assert.DoesNotContain("NoticeImage", screens[0]);
                // The indent shows Mask as a child of TouchMask: touches are masked while the
                // window opens, and the mask is gone once the window is open.
                Assert.Contains("  TouchMask\n    Mask", screens[1].Replace("\r", ""));
                Assert.DoesNotContain("  TouchMask\n    Mask", screens[2].Replace("\r", ""));
                Assert.Contains("OKWindow(Clone)", screens[2]);
                Assert.DoesNotContain("OKWindow", screens[3]);

                string[] missions = File.ReadAllLines(Path.Combine(run.SaveFolder, "MissionArrKey"));
                for (int i = 2; i < missions.Length; i += 2)
                {
                    missions[i] = "-1";
                }
                // A progress of 99 on the first mission makes it finished but not claimed, and
                // that brings up NoticeImage.
                missions[2] = "99";
                File.WriteAllLines(Path.Combine(run.SaveFolder, "MissionArrKey"), missions);
                string finished = Menu(run, "screen");
                Assert.Contains("NoticeImage", finished);
                Assert.Contains("ExclamatoryImage", finished);

                // With every mission at -1, both badges are gone on the next start.
                missions[2] = "-1";
                File.WriteAllLines(Path.Combine(run.SaveFolder, "MissionArrKey"), missions);
                string rewarded = Menu(run, "screen");
                Assert.DoesNotContain("NoticeImage", rewarded);
                Assert.DoesNotContain("ExclamatoryImage", rewarded);
            }
        }

        [Fact]
        public void ASecondTouchMaskLeavesTheFirstToMaskTheWindows()
        {
            // This test uses InProcessGame instead of HostRun because it adds a second TouchMask
            // object straight into the running scene after boot.
            using var game = new InProcessGame();
            new UnityEngine.GameObject("TouchMask2").AddComponent<DalneLio.Magnetism.TouchMask>();
            string screen = game.Do("wait 0.1", "click LeftTopAnchor/MenuList/NightButton", "wait 0.1", "screen");
            // The window still opens under the first TouchMask's Mask, so the added object did not
            // take the masking over.
            Assert.Contains("  TouchMask\n    Mask", screen.Replace("\r", ""));
        }

        [Fact]
        public void TheAnnouncementRemovesItselfAfterItsFinalDate()
        {
            using (var run = new HostRun())
            {
                // A plain start reaches the map root with no AnnounceManager left in the scene.
                string menu = Menu(run, "screen");
                Assert.Contains("SectionMapRoot(Clone)", menu);
                Assert.DoesNotContain("AnnounceManager", menu);
            }
        }
    }
}
