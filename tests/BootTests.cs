/*
 * Drives the host program twice over one save folder. The first run's output holds two screen
 * dumps, and it is cut at the last "scene " header into the story dump and the menu dump. The
 * second run gets no commands and must open straight on the menu, still showing the money and
 * health from the first run.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class BootTests
    {
        [Fact]
        public void FirstRunPlaysTheStoryThenTheMapAndASecondRunGoesStraightToTheMap()
        {
            using (var run = new HostRun())
            {
                string screens = run.Play("wait 15", "screen", "touch 0 0 0.1", "wait 2", "touch 0 0 0.1", "wait 5", "screen");
                // The first dump ends where the last "scene " header starts, so everything before
                // that header is the story screen.
                string story = screens.Substring(0, screens.LastIndexOf("scene "));
                Assert.Contains("scene Story", story);
                Assert.Contains("StoryAnimation spine:ani1", story);
                string menu = screens.Substring(story.Length);
                Assert.Contains("scene Menu", menu);
                Assert.Contains("MoneyText \"30\"", menu);
                Assert.Contains("UIMap_Day_0(Clone)", menu);
                // Both Play calls share SaveFolder, so this file is still there when the second
                // run starts.
                Assert.True(File.Exists(Path.Combine(run.SaveFolder, "FIRST_STORY_KEY")));

                // With no commands, standard input closes at once, and the output is whatever the
                // host writes on its own before it stops.
                string second = run.Play();
                Assert.Contains("scene Menu", second);
                Assert.DoesNotContain("Story0", second);
                Assert.Contains("MoneyText \"30\"", second);
                Assert.Contains("HealthText \"5\"", second);
            }
        }
    }
}
