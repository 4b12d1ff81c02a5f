/*
 * Checks how the launched game reacts to a home-screen shortcut, the debug start, the back key and
 * a return from the background. The first three tests drive a HostRun with command scripts such as
 * wait, screen, resume, key and click, and search the printed text. Before launch they seed the
 * save folder with a FIRST_STORY_KEY file. The last test boots the game in process, backdates the
 * saved energy timestamps and sends a resume.
 */
using System;
using System.IO;
using DalneLio.Magnetism;
using Xunit;

namespace Tests
{
    public class AppLifecycleTests
    {
        /// <summary>
        /// Text the screen shows when night mode is asked for while locked; where it appears in the
        /// output shows which shortcut ran.
        /// </summary>
        private const string NightLocked = "Night mode is locked";

        [Fact]
        public void AHomeScreenShortcutRunsTheMenuActionAtLaunchAndOnResume()
        {
            using (var run = new HostRun())
            {
                Directory.CreateDirectory(run.SaveFolder);
                File.WriteAllText(Path.Combine(run.SaveFolder, "FIRST_STORY_KEY"), "FIRST_STORY_KEY\n");
                string plain = run.Play("wait 8", "screen", "resume NIGHT", "wait 1", "screen");
                // The last "scene " marks the start of the screen printed after the resume, so the
                // text before it covers the launch and the text after it covers the resume.
                int resumed = plain.LastIndexOf("scene ");
                Assert.DoesNotContain(NightLocked, plain.Substring(0, resumed));
                Assert.Contains(NightLocked, plain.Substring(resumed));

                // A second launch, with the shortcut given as a setting rather than a resume
                // command, must show the lock at once.
                run.Settings["QUICK_ACTION"] = "NIGHT";
                Assert.Contains(NightLocked, run.Play("wait 8", "screen"));
            }
        }

        // The debug start adds the status overlay before the boot scene, so the overlay, not the game, takes the
        // shortcut at launch and on resume.
        [Fact]
        public void TheDebugStartDrawsTheQuickActionStatusOverlay()
        {
            using (var run = new HostRun { Arguments = "debug" })
            {
                Directory.CreateDirectory(run.SaveFolder);
                File.WriteAllText(Path.Combine(run.SaveFolder, "FIRST_STORY_KEY"), "FIRST_STORY_KEY\n");
                run.Settings["QUICK_ACTION"] = "SHOP";
                string plain = run.Play("wait 8", "screen", "resume NIGHT", "wait 1", "screen");
                int resumed = plain.LastIndexOf("scene ");
                Assert.Contains("<b>Shortcut Used: </b>\n{\"type\":\"SHOP\",\"isAwakeFromBackground\":false}", plain.Substring(0, resumed));
                Assert.Contains("<b>Shortcut Used: </b>\n{\"type\":\"NIGHT\",\"isAwakeFromBackground\":true}", plain.Substring(resumed));
                Assert.DoesNotContain(NightLocked, plain);
            }
        }

        [Fact]
        public void TheBackKeyAsksToQuitAndOkQuits()
        {
            using (var run = new HostRun())
            {
                Directory.CreateDirectory(run.SaveFolder);
                File.WriteAllText(Path.Combine(run.SaveFolder, "FIRST_STORY_KEY"), "FIRST_STORY_KEY\n");
                // The click path runs from the window canvas down to the OK button of the cloned
                // confirm window that the back key opened.
                string screen = run.Play("wait 8", "key Escape", "wait 1", "screen",
                    "click WindowCanvas/OKCancelWindow(Clone)/Panel/WindowBG/BG/OKButton", "wait 1", "screen");
                Assert.Contains("\"Quit the game?\"", screen);
                // The quit is seen in the run's error output rather than in a printed screen.
                Assert.Contains("Application.Quit", run.Errors);
                // Exactly one Menu printout: the screen command after OK prints no second one.
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(screen, "scene Menu"));
            }
        }

        [Fact]
        public void RegainingFocusRecoversEnergy()
        {
            using (var game = new InProcessGame())
            {
                // Two hours back, in the current culture's date format, under both the last-use
                // and last-recovery tags, so the resume finds two hours passed since energy was
                // last used and last recovered.
                string twoHoursAgo = DateTime.Now.AddHours(-2).ToString();
                ES2.Save(twoHoursAgo, "UsePowerTimeTag");
                ES2.Save(twoHoursAgo, "LastRecoverPowerTimeTag");
                // Health 1 leaves room to see the refill to the configured maximum.
                PlayerModel.Instance.CurrentHealth = 1;
                // The resume goes through the host's command runner; one 0.1 s frame then lets the
                // game react before the check.
                Host.Program.Run("resume", Console.Out);
                game.Run(0.1f);
                Assert.Equal(GameConfigModel.Instance.HealthMax, PlayerModel.Instance.CurrentHealth);
            }
        }
    }
}
