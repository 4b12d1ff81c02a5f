/*
 * Checks force presses, with the pressure set through FORCE_TOUCH_PRESSURE. In a host run, the map
 * button's Container list appears while pressed only under pressure 3, and it is gone after
 * releasing on its first entry. In process, a pressure-3 press on Section100 opens its preview,
 * and a ThreeDTouchCtr added later survives a step and reads TouchForce -1. A pressure-1 press
 * then enters the battle for section 100.
 */
using System;
using DalneLio.Magnetism;
using UnityEngine;
using DalneLio.Magnetism.Battle;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ForceTouchTests
    {
        private const string MapButton = "DefaultCanvas/MainUICanvas(Clone)/SelectMapPopUpButton";

        /// <summary>
        /// The output before the last dump header is the dump taken while the button is still held.
        /// </summary>
        private static string Held(string screen) => screen.Substring(0, screen.LastIndexOf("scene "));

        [Fact]
        public void AForcePressOnTheMapButtonOpensTheMapList()
        {
            using (var run = new HostRun())
            {
                System.IO.Directory.CreateDirectory(run.SaveFolder);
                // Writing FIRST_STORY_KEY up front makes the run start the way a run after a
                // finished first run does.
                System.IO.File.WriteAllText(System.IO.Path.Combine(run.SaveFolder, "FIRST_STORY_KEY"), "FIRST_STORY_KEY\n");
                string[] commands = { "wait 8", "press " + MapButton, "wait 0.5", "screen", "release " + MapButton + "/Container/0", "wait 1", "screen" };
                // This run has no pressure setting, so the held button shows no Container.
                string plain = run.Play(commands);
                Assert.DoesNotContain("      Container\n", Held(plain).Replace("\r", ""));

                // Settings become environment variables of the host process.
                run.Settings["FORCE_TOUCH_PRESSURE"] = "3";
                string forced = run.Play(commands);
                Assert.Contains("    SelectMapPopUpButton [button]\n      Mask\n      Container\n", Held(forced).Replace("\r", ""));
                // After the release on the first entry, the list is closed.
                Assert.DoesNotContain("      Container\n", forced.Substring(Held(forced).Length).Replace("\r", ""));
            }
        }

        [Fact]
        public void AForcePressOnASectionOfTheMapShowsItsPreviewAndALightPressEntersIt()
        {
            const string Section = "NativeRoot/SectionMapRoot(Clone)/UIMaps/UIMap_Day_0(Clone)/Section100";
            // The in-process game reads the pressure from this process's environment, so it is
            // cleared in finally.
            Environment.SetEnvironmentVariable("FORCE_TOUCH_PRESSURE", "3");
            try
            {
                using (var game = new InProcessGame())
                {
                    game.Do("wait 1", "press " + Section, "wait 0.5", "release", "wait 0.5");
                    GameObject preview = GameObject.Find("WindowCanvas/SectionPreviewWindow(Clone)/Window/Preview");
                    Assert.Equal("Section_100", preview.GetComponent<Image>().sprite.name);

                    // the pressure-touch controller a scene brings stays, and reads the finger's pressure
                    var pressure = new GameObject("ThreeDTouch");
                    pressure.AddComponent<InputManager>();
                    pressure.AddComponent<ThreeDTouchCtr>();
                    game.Do("wait 0.1");
                    Assert.True(ThreeDTouchCtr.Instance != null, "the controller is destroyed");
                    // With no finger down, the controller reports -1.
                    Assert.Equal(-1f, ThreeDTouchCtr.Instance.TouchForce);
                    Assert.Equal(GameScene.Menu, GameSceneManager.Instance.CurrentScene);

                    // A pressure of 1 counts as a light press, which enters the section instead of
                    // opening the preview.
                    Environment.SetEnvironmentVariable("FORCE_TOUCH_PRESSURE", "1");
                    game.Do("press " + Section, "release", "wait 4");
                    Assert.Equal(GameScene.Battle, GameSceneManager.Instance.CurrentScene);
                    Assert.Equal(100, BattleManager.Instance.CurrentSection);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("FORCE_TOUCH_PRESSURE", null);
            }
        }
    }
}
