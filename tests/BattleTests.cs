/*
 * Runs the game as a separate HostRun, gets from launch to the day map with the fixed ToTheMap
 * commands, plays sections through touches and window clicks and checks the printed screens.
 * Output is cut apart at each "scene " marker, so the parts are the screens in the order the
 * screen commands printed them. Block then narrows a screen to one object and its nested lines
 * before stars, lights or locks are counted. The third test calls Play again with no commands on
 * the same run to check that stars and unlocks were kept.
 */
using System;
using System.Linq;
using Xunit;

namespace Tests
{
    // A day section played from its map button: section 100 pulls a blue hero into the end stone beside it, 101 has a
    // trap between the hero and the end, 102 pushes a red hero, 103 is 100 mirrored (its clock runs, unlike 100-102's).
    public class BattleTests
    {
        /// <summary>
        /// Commands from launch to the day map; Play puts them before every test's own commands.
        /// </summary>
        private static readonly string[] ToTheMap = { "wait 15", "touch 0 0 0.1", "wait 3", "touch 0 0 0.1", "wait 5" };
        private const string Win = "WindowCanvas/WinWindow(Clone)/Panel/";

        private static string[] Play(params string[] commands) => ToTheMap.Concat(commands).ToArray();

        // The object's line and its children's lines in a printed screen.
        private static string Block(string screen, string name)
        {
            string[] lines = screen.Split('\n');
            // Matches the name alone or the name followed by a space, as in a text line, so
            // "Section10" does not match "Section100".
            int at = Array.FindIndex(lines, l => l.Trim() == name || l.Trim().StartsWith(name + " "));
            Assert.True(at >= 0, name + " is not on the screen");
            // Depth is the count of leading whitespace; the block is the matched line plus each
            // following line indented deeper, stopping at the first line that is as shallow or
            // shallower, an empty line included.
            int indent = lines[at].Length - lines[at].TrimStart().Length;
            var block = lines.Skip(at).Take(1).Concat(lines.Skip(at + 1).TakeWhile(l => l.Length - l.TrimStart().Length > indent));
            return string.Join("\n", block);
        }

        [Fact]
        public void TappingSection100EntersItsBattleAndHoldingAFingerAtTheEndStoneWinsWithStarsTheMapShows()
        {
            using (var run = new HostRun())
            {
                string screens = run.Play(Play("touch -4 1.6 0.1", "wait 4", "screen", "touch 3.2 -1.95 3", "wait 8", "screen",
                    "click " + Win + "HomeButton", "wait 4", "screen"));
                // Each printout begins with "scene " and its name, so the parts are the battle,
                // the win and the map, in that order.
                string[] parts = screens.Split("scene ", StringSplitOptions.RemoveEmptyEntries);
                Assert.StartsWith("Battle", parts[0]);
                Assert.Contains("BlueCube(Clone)", parts[0]);
                Assert.Contains("LifeCountText \"4 / 5\"", parts[0]);

                string win = Block(parts[1], "WinWindow(Clone)");
                // The three lit stars of the win.
                Assert.Equal(3, win.Split('\n').Count(l => l.Trim() == "Light"));
                Assert.Contains("TimeText \"00 : 00\"", win);

                Assert.StartsWith("Menu", parts[2]);
                // Back on the map, one energy is gone and the 3 stars count in the total.
                Assert.Contains("HealthText \"4\"", parts[2]);
                Assert.Contains("StarText \"3\"", parts[2]);
                Assert.Equal(3, Block(parts[2], "Section100").Split('\n').Count(l => l.Trim().StartsWith("Star")));
                // Winning 100 unlocks 101 only; 102 keeps its Lock.
                Assert.DoesNotContain("Lock", Block(parts[2], "Section101"));
                Assert.Contains("Lock", Block(parts[2], "Section102"));
            }
        }

        [Fact]
        public void GoingOnToSection101AndPullingTheHeroOntoTheTrapLosesWithoutAnotherEnergy()
        {
            using (var run = new HostRun())
            {
                string screens = run.Play(Play("touch -4 1.6 0.1", "wait 4", "touch 3.2 -1.95 3", "wait 8", "click " + Win + "GoonButton",
                    "wait 4", "screen", "touch 0.8 -1.95 2", "wait 3", "screen", "click WindowCanvas/LoseWindow(Clone)/Panel/HomeButton", "wait 4", "screen"));
                string[] parts = screens.Split("scene ", StringSplitOptions.RemoveEmptyEntries);
                Assert.Contains("Trap0(Clone)", parts[0]);
                // Going on from the win into 101 spends no energy: 4 / 5, as the map still shows
                // after the loss.
                Assert.Contains("LifeCountText \"4 / 5\"", parts[0]);

                Assert.Contains("LoseWindow(Clone)", parts[1]);
                // The Eye's spine plays its die animation on the loss.
                Assert.Contains("Eye spine:die", parts[1]);
                Assert.DoesNotContain("WinWindow", parts[1]);

                Assert.StartsWith("Menu", parts[2]);
                Assert.Contains("HealthText \"4\"", parts[2]);
                // A lost section earns no stars but stays unlocked.
                Assert.DoesNotContain("Star", Block(parts[2], "Section101"));
                Assert.DoesNotContain("Lock", Block(parts[2], "Section101"));
            }
        }

        [Fact]
        public void StarsFallWithTheClockAndTheRecordsOfEachSectionAreKeptForTheNextStart()
        {
            using (var run = new HostRun())
            {
                // Wins 100, then 101 with a touch and a drag, then 102, going on each time, and
                // then waits 25 s in 103 before the end-stone hold, so its running clock passes 20
                // s.
                string screens = run.Play(Play("touch -4 1.6 0.1", "wait 4", "touch 3.2 -1.95 3", "wait 8", "click " + Win + "GoonButton",
                    "wait 4", "touch -0.6 -0.6 1.5", "drag -0.6 -0.6 2.6 -0.6 2", "wait 8", "click " + Win + "GoonButton",
                    "wait 4", "touch 0.8 -1.95 2", "wait 8", "click " + Win + "GoonButton",
                    "wait 25", "touch -3.2 -1.95 3", "wait 8", "screen"));
                string win = Block(screens, "WinWindow(Clone)");
                // With the clock past 20 s, only two stars are lit.
                Assert.Equal(2, win.Split('\n').Count(l => l.Trim() == "Light"));
                Assert.Contains("TimeText \"00 : 2", win);
                Assert.Contains("LifeCountText \"4 / 5\"", screens);

                // A second Play with no commands starts over on the same save; its text holds the
                // map.
                string map = run.Play();
                // 3 + 3 + 3 + 2 = 11 stars in all.
                Assert.Contains("StarText \"11\"", map);
                foreach (string section in new[] { "Section100", "Section101", "Section102" })
                {
                    Assert.Equal(3, Block(map, section).Split('\n').Count(l => l.Trim().StartsWith("Star")));
                }
                Assert.Equal(2, Block(map, "Section103").Split('\n').Count(l => l.Trim().StartsWith("Star")));
                // Winning 103 unlocks 104, while 105 stays locked.
                Assert.DoesNotContain("Lock", Block(map, "Section104"));
                Assert.Contains("Lock", Block(map, "Section105"));
            }
        }
    }
}
