using System;
using DalneLio.Magnetism;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ForceTouchTests
    {
        private const string MapButton = "DefaultCanvas/MainUICanvas(Clone)/SelectMapPopUpButton";

        private static string Held(string screen) => screen.Substring(0, screen.LastIndexOf("scene "));

        [Fact]
        public void AForcePressOnTheMapButtonOpensTheMapList()
        {
            using (var run = new HostRun())
            {
                System.IO.Directory.CreateDirectory(run.SaveFolder);
                System.IO.File.WriteAllText(System.IO.Path.Combine(run.SaveFolder, "FIRST_STORY_KEY"), "FIRST_STORY_KEY\n");
                string[] commands = { "wait 8", "press " + MapButton, "wait 0.5", "screen", "release " + MapButton + "/Container/0", "wait 1", "screen" };
                string plain = run.Play(commands);
                Assert.DoesNotContain("      Container\n", Held(plain).Replace("\r", ""));

                run.Settings["FORCE_TOUCH_PRESSURE"] = "3";
                string forced = run.Play(commands);
                Assert.Contains("    SelectMapPopUpButton [button]\n      Mask\n      Container\n", Held(forced).Replace("\r", ""));
                Assert.DoesNotContain("      Container\n", forced.Substring(Held(forced).Length).Replace("\r", ""));
            }
        }

        [Fact]
        public void AForcePressOnASectionButtonOpensItsPreviewAndATapRunsItsAction()
        {
            Environment.SetEnvironmentVariable("FORCE_TOUCH_PRESSURE", "3");
            try
            {
                using (var game = new InProcessGame())
                {
                    var go = new GameObject("Section101");
                    go.transform.SetParent(GameObject.Find("DefaultCanvas").transform, false);
                    go.AddComponent<Button>();
                    int taps = 0;
                    go.AddComponent<ForceTouchSectionButton>().InitForceButton(101, () => taps++);
                    game.Run(0.1f);

                    Assert.True(EventSystem.Tap(go));
                    Assert.Equal(1, taps);

                    Assert.True(EventSystem.Press(go));
                    Input.SetFinger(0, Vector2.zero);
                    game.Run(0.5f);
                    EventSystem.Release(null);
                    Input.ReleaseFinger(0);
                    game.Run(0.5f);
                    GameObject preview = GameObject.Find("WindowCanvas/SectionPreviewWindow(Clone)/Window/Preview");
                    Assert.NotNull(preview);
                    Assert.Equal("Section_101", preview.GetComponent<Image>().sprite.name);
                    Assert.Equal(1, taps);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("FORCE_TOUCH_PRESSURE", null);
            }
        }
    }
}
