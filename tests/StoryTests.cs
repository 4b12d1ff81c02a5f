using System;
using System.IO;
using System.Linq;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The final story and the guides, played from the host. Sections 214 and 814 are 100's layout on their own maps:
    // a finger held at the end stone pulls the blue hero in.
    public class StoryTests
    {
        // A player who has seen the first story, with PlayerData.bytes as PlayerModel's ES2 type writes it.
        private static void SavePlayer(HostRun run, int newMap, int newDay)
        {
            HostRun.SavePlayer(run.SaveFolder, 30, 5, newMap, newDay, 100);
            File.WriteAllText(Path.Combine(run.SaveFolder, "FIRST_STORY_KEY"), "FIRST_STORY_KEY\n");
        }

        private static string[] Screens(string output) => output.Split(new[] { "scene " }, StringSplitOptions.RemoveEmptyEntries);

        [Fact]
        public void WinningTheNewest814PlaysTheFinalStoryOnceBeforeTheWinWindow()
        {
            using (var run = new HostRun())
            {
                SavePlayer(run, 7, 814);
                string[] screens = Screens(run.Play("wait 10", "touch 4 -1.6 0.1", "wait 4", "touch 3.2 -1.95 3", "wait 6", "screen",
                    "touch 0 0 0.1", "wait 3", "screen", "touch 0 0 0.1", "wait 4", "screen"));
                Assert.Contains("StoryFinal(Clone) spine:ani1", screens[0]);
                Assert.DoesNotContain("WinWindow", screens[0]);
                Assert.Contains("StoryFinal(Clone) spine:ani2", screens[1]);
                Assert.Contains("WinWindow(Clone)", screens[2]);
                Assert.DoesNotContain("StoryFinal", screens[2]);
                Assert.Contains("isPlayedFinalStory\t1", File.ReadAllText(Path.Combine(run.SaveFolder, "playerprefs.txt")));

                string again = run.Play("wait 10", "touch 4 -1.6 0.1", "wait 4", "touch 3.2 -1.95 3", "wait 6", "screen");
                Assert.Contains("WinWindow(Clone)", again);
                Assert.DoesNotContain("StoryFinal", again);
            }
        }

        // A new player's first day play of 100 (the mode never chosen, so PlayMode.FirstPlay) shows the guide's three steps,
        // each ended with a "Click to continue" toast; the clock starts only when the guide is gone, and the win counts.
        // A later first play of 306 shows that section's guide too.
        [Fact]
        public void Section100sFirstPlayShowsItsGuideAndTheClockStartsWhenItEnds()
        {
            using (var run = new HostRun())
            {
                Directory.CreateDirectory(run.SaveFolder);
                File.WriteAllText(Path.Combine(run.SaveFolder, "FIRST_STORY_KEY"), "FIRST_STORY_KEY\n");
                string[] screens = Screens(run.Play("wait 10", "touch -4 1.6 0.1", "wait 4", "screen", "touch 0 0 0.1", "wait 3",
                    "touch 0 0 0.1", "wait 3", "screen", "touch 0 0 0.1", "wait 4", "screen", "touch 3.2 -1.95 3", "wait 8", "screen"));
                Assert.Contains("Guide100(Clone) spine:11", screens[0]);
                Assert.Contains("Message \"Click to continue\"", screens[0]);
                Assert.Contains("Guide100(Clone) spine:13", screens[1]);
                Assert.Contains("TimeCountText\n", screens[1]);
                Assert.DoesNotContain("Guide100", screens[2]);
                Assert.Contains("TimeCountText \"00 : 0", screens[2]);
                Assert.Contains("WinWindow(Clone)", screens[3]);
                Assert.Equal("101", File.ReadAllLines(Path.Combine(run.SaveFolder, "PlayerData.bytes"))[5]);

                // 306 (PowerLimit, 100's layout on map 2): its hint goes beside the HUD's count and leaves with the guide.
                SavePlayer(run, 2, 306);
                screens = Screens(run.Play("wait 10", "touch -2 0 0.1", "wait 3", "screen", "touch 0 0 0.1", "wait 2", "screen"));
                Assert.Contains("Guide306(Clone)", screens[0]);
                Assert.Contains("TimeCountText \"10\"\n      Hint", screens[0].Replace("\r", ""));
                Assert.DoesNotContain("Guide306", screens[1]);
                Assert.DoesNotContain("Hint", screens[1]);
            }
        }

        // The first map's guide drops the UFO and points a finger, whose line blinks and goes, while the newest section is
        // 100. Winning the newest 214 greys out restart and go-on and points home; on map 1 a tap on the mode button
        // (top left, here its lower part, level with the Night button) opens the modes and a tap below it picks Night, once.
        [Fact]
        public void TheFirstMapGuidesToSection100AndWinning214GuidesToTheNightButton()
        {
            using (var run = new HostRun())
            {
                Directory.CreateDirectory(run.SaveFolder);
                File.WriteAllText(Path.Combine(run.SaveFolder, "FIRST_STORY_KEY"), "FIRST_STORY_KEY\n");
                string[] menu = Screens(run.Play("wait 11", "screen", "wait 2", "screen"));
                Assert.Contains("Ufo spine:in", menu[0]);
                Assert.Contains("GuideFinger(Clone)\n          Line", menu[0].Replace("\r", ""));
                Assert.Contains("GuideFinger(Clone)", menu[1]);
                Assert.DoesNotContain("Line", menu[1]);
            }
            using (var run = new HostRun())
            {
                SavePlayer(run, 1, 214);
                string[] screens = Screens(run.Play("wait 10", "touch 4 -1.6 0.1", "wait 4", "touch 3.2 -1.95 3", "wait 6", "screen",
                    "click WindowCanvas/WinWindow(Clone)/Panel/HomeButton", "wait 6", "screen", "touch -5 2.2 0.1", "wait 1", "screen",
                    "touch -4.5 0.64 0.1", "wait 3", "screen"));
                Assert.Contains("GoonButton [button, off]", screens[0]);
                Assert.Contains("RestartButton [button, off]", screens[0]);
                Assert.Contains("GuideClickUFO(Clone)", screens[0]);
                Assert.Contains("GuideClickUFO(Clone)", screens[1]);
                Assert.DoesNotContain("GuideFinger", screens[1]);
                Assert.Contains("GuideClickUFO(Clone)", screens[2]);
                Assert.Contains("MapDayGround(Clone)", screens[2]);
                Assert.DoesNotContain("GuideClickUFO", screens[3]);
                Assert.Contains("MapNightGround(Clone)", screens[3]);
                Assert.Contains("isGuidedNightModel\t1", File.ReadAllText(Path.Combine(run.SaveFolder, "playerprefs.txt")));
            }
        }

        // Going home leaves the battle one frame without its windows; the night guide looks for the greyed buttons
        // every third frame, so the Home tap is timed to put that frame on it.
        [Fact]
        public void TheNightGuideOutlivesTheWinWindowGoingHome()
        {
            using var game = new InProcessGame(beforeBoot: () =>
            {
                HostRun.SavePlayer(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH"), 30, 5, 1, 214, 100);
                BattleManager.Instance.CurrentPlayMode = PlayMode.Day;
            });
            game.Do("wait 1", "touch 4 -1.6 0.1", "wait 4", "touch 3.2 -1.95 3", "wait 6");
            while (Time.frameCount % 3 != 1)
            {
                EngineLoop.Step();
            }
            EngineLoop.Errors.Clear();
            string screen = game.Do("click WindowCanvas/WinWindow(Clone)/Panel/HomeButton", "wait 6", "screen");
            Assert.Empty(EngineLoop.Errors);
            Assert.Contains("GuideClickUFO(Clone)", screen);
        }
    }
}
