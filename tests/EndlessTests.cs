/*
 * Plays endless mode through the host and reads the results from text screen dumps. Splitting on a
 * lookahead for "scene " cuts the output into one part per dump, and the parts are counted from
 * the end. The first test checks a run's score, the HighScore in playerprefs.txt across two host
 * starts, and the result window's Replay and Back buttons. The second checks that pausing freezes
 * the score and that Continue lets the run finish.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class EndlessTests
    {
        private const string EndlessButton = "click MainUICanvas(Clone)/LeftTopAnchor/MenuList/EndlessButton";
        private const string Window = "WindowCanvas/EndlessWinWindow(Clone)/Panel/";

        // The score the result window counted up to, from the last screen in the output.
        private static int ResultScore(string screens)
        {
            MatchCollection found = Regex.Matches(screens, "Score \"([0-9,]+) <color");
            Assert.NotEmpty(found);
            // Takes the last match and strips the thousands commas, so "1,234 <color" gives 1234.
            // NotEmpty fails first if no result score was shown.
            return int.Parse(found[found.Count - 1].Groups[1].Value.Replace(",", ""));
        }

        private static string Last(string screens) => screens.Substring(screens.LastIndexOf("scene "));

        /// <summary>
        /// Reads the tab-separated HighScore entry, or returns an empty string if there is none.
        /// </summary>
        private static string HighScore(HostRun run) =>
            Regex.Match(File.ReadAllText(Path.Combine(run.SaveFolder, "playerprefs.txt")), "HighScore\t([0-9]+)").Groups[1].Value;

        [Fact]
        public void ARunEndsWithItsScoreKeepsTheHighScoreAcrossStartsAndReplayAndBackWork()
        {
            using (var run = new HostRun())
            {
                string waiting = run.Play("wait 15", "touch 0 0 0.1", "wait 3", "touch 0 0 0.1", "wait 5", EndlessButton, "wait 3", "screen",
                    "touch -3 -1.3 2", "wait 4", "screen");
                // Everything before the last dump is the dump taken while waiting on the ready
                // screen.
                string ready = waiting.Substring(0, waiting.LastIndexOf("scene "));
                Assert.Contains("scene EndlessBattle", ready);
                Assert.Contains("EndlessHero(Clone) spine:ani", ready);
                Assert.Contains("Score \"0 m\"", ready);
                string over = Last(waiting);
                int first = ResultScore(over);
                Assert.InRange(first, 100, 200);
                Assert.Contains("NewRecord", over);
                Assert.DoesNotContain("EndlessHero(Clone)", over);
                // The first run's score is a new record, so it must be the stored high score.
                Assert.Equal(first.ToString(), HighScore(run));

                string again = run.Play("wait 10", EndlessButton, "wait 3", "touch -3 -1.3 0.2", "wait 4", "screen",
                    "click " + Window + "ReplayButton", "wait 1", "screen", "touch -3 -1.3 3", "wait 4", "screen",
                    "click " + Window + "BackButton", "wait 4", "screen");
                // The lookahead keeps "scene " at the start of each part, and any text before the
                // first header becomes an extra leading part. Counting from the end avoids that
                // part.
                string[] parts = Regex.Split(again, "(?=scene )");
                // From the end, the parts are: after Back, after the long touch, after Replay, and
                // the short touch's result.
                string shorter = parts[parts.Length - 4], replayed = parts[parts.Length - 3], longer = parts[parts.Length - 2];
                Assert.InRange(ResultScore(shorter), 1, first - 1);
                Assert.DoesNotContain("NewRecord", shorter);
                Assert.DoesNotContain("EndlessWinWindow", replayed);
                Assert.Contains("EndlessHero(Clone) spine:ani", replayed);
                int second = ResultScore(longer);
                // The longer touch must beat the first run, so it sets a new record that replaces
                // the stored high score.
                Assert.True(second > first);
                Assert.Contains("NewRecord", longer);
                Assert.Equal(second.ToString(), HighScore(run));
                Assert.Contains("scene Menu", Last(again));
                Assert.Contains("SectionMapRoot(Clone)", Last(again));
            }
        }

        [Fact]
        public void PauseHoldsTheRunAndContinueResumesIt()
        {
            using (var run = new HostRun())
            {
                string screens = run.Play("wait 15", "touch 0 0 0.1", "wait 3", "touch 0 0 0.1", "wait 5", EndlessButton, "wait 3",
                    "touch -3 -1.3 1", "click NativeRoot/Endless(Clone)/UI/PauseButton", "wait 2", "screen", "wait 2", "screen",
                    "click WindowCanvas/PauseWindow(Clone)/Panel/ContinueButton", "wait 3", "screen");
                string[] parts = Regex.Split(screens, "(?=scene )");
                // The last three dumps are: while paused, two seconds later, and after Continue.
                string paused = parts[parts.Length - 3], later = parts[parts.Length - 2], resumed = parts[parts.Length - 1];
                Assert.Contains("PauseWindow(Clone)", paused);
                string score = Regex.Match(paused, "Score \"[0-9]+ m\"").Value;
                Assert.NotEqual("", score);
                // The score seen while paused must be unchanged two seconds later.
                Assert.Contains(score, later);
                Assert.DoesNotContain("PauseWindow(Clone)", resumed);
                Assert.Contains("EndlessWinWindow(Clone)", resumed);
                // After Continue, the run ends farther than the distance shown while paused.
                Assert.True(ResultScore(resumed) > int.Parse(Regex.Match(score, "[0-9]+").Value));
            }
        }
    }
}
