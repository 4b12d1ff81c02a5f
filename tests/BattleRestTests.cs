/*
 * Plays sections in process with InProcessGame, mostly entering each by touching a section button
 * on the day map, then checks the battle scene's objects, timers, saved player data and engine
 * state. Enter sets the reached section and day mode, then taps and asserts that the battle scene
 * is open. Saved writes a player save before boot for tests that need other maps or star counts.
 * Find searches every Transform under NativeRoot by name, so it throws when none matches and takes
 * the first of several. Each Do command's waits advance the game clock, so later checks depend on
 * the timing of earlier commands.
 */
using System;
using System.IO;
using System.Linq;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The rest of a section's play, from the map's section buttons: the HUD, restart in place, night mode and the
    // element kinds beyond the plain ones (section maps 104, 105, 108, 110, 111, 205).
    public class BattleRestTests
    {
        /// <summary>
        /// Click path prefix for the in-battle HUD; a button name is appended.
        /// </summary>
        private const string Hud = "click DefaultCanvas/SectionUICanvas(Clone)/";
        /// <summary>
        /// Click path prefix for buttons of the pause window cloned into the window canvas.
        /// </summary>
        private const string Pause = "click WindowCanvas/PauseWindow(Clone)/Panel/";

        // A player who has reached section 114 taps a section of the first map in day mode (the play mode outlives a
        // game booted earlier in this process).
        private static InProcessGame Enter(InProcessGame game, float x, float y)
        {
            PlayerModel.Instance.NewDaySection = 114;
            BattleManager.Instance.CurrentPlayMode = PlayMode.Day;
            // A touch gives a point and a hold time in seconds; 4 s lets the battle load, and the
            // assertion makes a missed button fail here rather than later.
            game.Do("wait 1", "touch " + x + " " + y + " 0.1", "wait 4");
            Assert.Equal(GameScene.Battle, GameSceneManager.Instance.CurrentScene);
            return game;
        }

        // A saved player, booted in day mode.
        private static InProcessGame Saved(int newMap, int newDay, params int[] dayStars) => new InProcessGame(beforeBoot: () =>
        {
            // Writes the save into the folder named by PERSISTENT_DATA_PATH before boot; newMap,
            // newDay and the day stars are passed through beside the fixed values 30, 5 and 100.
            HostRun.SavePlayer(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH"), 30, 5, newMap, newDay, 100, dayStars);
            BattleManager.Instance.CurrentPlayMode = PlayMode.Day;
        });

        private static Transform Find(string name) =>
            GameObject.Find("NativeRoot").GetComponentsInChildren<Transform>().First(t => t.name == name);

        [Fact]
        public void PauseStopsTimeTheFreezeSkillTurnsTrapsToIceForSixSecondsAndWithNoPointLeftOpensTheShop()
        {
            using (var game = new InProcessGame())
            {
                Enter(game, 4, 1.6f);
                string screen = game.Do("screen");
                Assert.Contains("InvincibleButton [button]", screen);
                // The single skill point, which reads "0" once the freeze is used.
                Assert.Contains("Text \"1\"", screen);
                Assert.Contains("GunFx", screen);

                game.Do(Hud + "PauseButton", "wait 1");
                // Paused time is checked as near zero rather than exactly zero; a 2 s touch must
                // then leave the hero where it was.
                Assert.True(Time.timeScale < 0.001f);
                Vector3 hero = Find("BlueCube(Clone)").position;
                game.Do("touch 3.2 -1.95 2");
                Assert.Equal(hero, Find("BlueCube(Clone)").position);
                // Continue must bring the time scale back to 1 and close the pause window.
                game.Do(Pause + "ContinueButton", "wait 1");
                Assert.Equal(1f, Time.timeScale);
                Assert.DoesNotContain("PauseWindow", game.Do("screen"));

                string frozen = game.Do(Hud + "InvincibleButton", "wait 1", "screen");
                // Four traps turn to ice, each with an IceCover line in the printed screen, and
                // the saved count of skill points drops to zero at once.
                Assert.Equal(4, frozen.Split('\n').Count(l => l.Trim() == "IceCover"));
                Assert.Contains("FX_Ice(Clone)", frozen);
                Assert.Contains("Text \"0\"", frozen);
                Assert.Equal(0, StorageDataUtil.LoadConfig<PlayerModel>().InvincibleNum);
                // While frozen, every trap's collider is solid rather than a trigger.
                Assert.All(GameObject.Find("NativeRoot").GetComponentsInChildren<SectionTrap>(), t => Assert.False(t.GetComponent<BoxCollider2D>().isTrigger));

                // Four seconds into the six-second freeze the ice is fading; after two more it is
                // gone.
                game.Do("wait 4");
                Assert.True(Find("Ice").GetComponent<SpriteRenderer>().color.a < 0.5f, "the ice flashes before it thaws");
                string thawed = game.Do("wait 2", "screen");
                Assert.DoesNotContain("IceCover", thawed);

                // With no point left, using the skill opens the window for buying one.
                Assert.Contains("BuySkillPointCanvas(Clone)", game.Do(Hud + "InvincibleButton", "wait 1", "screen"));

                // the clock has run some 14 s of play; past 20 s the first star goes
                Assert.Contains("TimeCountText \"00 : 1", screen = game.Do("screen"));
                Assert.Contains("Star2", screen);
                screen = game.Do("wait 8", "screen");
                Assert.Contains("TimeCountText \"00 : 2", screen);
                Assert.DoesNotContain("Star2", screen);
                // One start has used one of five energy; the life button, with energy missing,
                // opens the refill window.
                Assert.Contains("LifeCountText \"4 / 5\"", screen);
                Assert.Contains("FillEnergyWindow(Clone)", game.Do(Hud + "LifeButton", "wait 1", "screen"));
            }
        }

        [Fact]
        public void RestartPutsEveryBodyBackWithoutRebuildingTheSectionAndTheRestartedSectionCanBeWon()
        {
            using (var game = new InProcessGame())
            {
                Enter(game, -4, 1.6f);
                Vector3 start = Find("BlueCube(Clone)").position;
                // A 1.2 s hold at (0.4, -1.95) must pull the hero more than half a unit to the
                // left.
                game.Do("touch 0.4 -1.95 1.2");
                Assert.True(Find("BlueCube(Clone)").position.x < start.x - 0.5f);

                // After the restart, the scene still holds one hero and one SectionElement, so
                // nothing was built twice, a second energy is spent (3 / 5), and the hero is back
                // within 0.05 of its start.
                string screen = game.Do(Hud + "ResetButton", "wait 4", "screen");
                Assert.Equal(1, screen.Split('\n').Count(l => l.Trim() == "BlueCube(Clone)"));
                Assert.Equal(1, screen.Split('\n').Count(l => l.Trim() == "SectionElement"));
                Assert.Contains("LifeCountText \"3 / 5\"", screen);
                Assert.True((Find("BlueCube(Clone)").position - start).magnitude < 0.05f);
                Assert.True(AudioManager.Instance.MusicSource.volume > 0.9f, "the section's music fades back in");

                // The same end-stone hold as in a fresh start then wins.
                screen = game.Do("touch 3.2 -1.95 3", "wait 8", "screen");
                Assert.Contains("WinWindow(Clone)", screen);
            }
        }

        // Section 100 held with two fingers, its end count broken off and begun again, and pieces a map may hold: an end
        // stone that needs to lie level, tilted a little below it, and a hero with a single sprite
        [Fact]
        public void TwoFingersEachPullTheirOwnWayAndTheEndCountAndFingerRingsStartAfresh()
        {
            using (var game = new InProcessGame())
            {
                Enter(game, -4, 1.6f);
                Transform hero = Find("BlueCube(Clone)");
                float x = hero.position.x;
                // Eight frames with finger 0 one unit right of the hero and finger 1 far off at x
                // -4; each Step runs one engine frame with both fingers down.
                for (int i = 0; i < 8; i++)
                {
                    Input.SetFinger(0, Camera.main.WorldToScreenPoint(new Vector3(x + 1, -1.95f, 0)));
                    Input.SetFinger(1, Camera.main.WorldToScreenPoint(new Vector3(-4, -1.95f, 0)));
                    EngineLoop.Step();
                }
                Input.ReleaseFinger(0);
                Input.ReleaseFinger(1);
                game.Do("wait 0.1");
                Assert.True(hero.position.x > x, "the far finger does not turn the near one's pull");

                // Built inactive so that EndCollider and NeedHorizontal are set before the
                // component's start-up code runs on SetActive(true); it is then tilted by -5
                // degrees.
                var stone = new GameObject("Thin");
                stone.SetActive(false);
                var level = stone.AddComponent<EndCollision>();
                level.EndCollider = stone.AddComponent<BoxCollider2D>();
                level.NeedHorizontal = true;
                stone.transform.eulerAngles = new Vector3(0, 0, -5);
                stone.SetActive(true);
                // A hero with one SpriteRenderer and a Lightning child whose script starts as
                // BlueCube; after 0.2 s the hero's renderer must have sorting order 10.
                var single = new GameObject("Hero");
                single.AddComponent<SpriteRenderer>();
                var arc = new GameObject("Lightning");
                arc.transform.SetParent(single.transform);
                arc.AddComponent<LineRenderer>();
                arc.AddComponent<LightningScript>().InitLightning(SectionHeroType.BlueCube);
                game.Do("wait 0.2");
                Assert.True(level.EndCollider.enabled);
                Assert.Equal(10, single.GetComponent<SpriteRenderer>().sortingOrder);
                // Removed so they take no part in the rest of the section.
                UnityEngine.Object.Destroy(stone);
                UnityEngine.Object.Destroy(single);

                // A 1.5 s hold brings the hero onto the end stone and starts the end count.
                game.Do("touch 3.2 -1.95 1.5", "wait 1");
                Assert.True(BattleController.Instance.IsEndCount);
                // The count's first digit is kept to check that it shows again once the count
                // starts over.
                GameObject first = UnityEngine.Object.FindObjectOfType<SectionUIView>().EndCounts[0];
                Vector3 end = hero.position;
                // Moving the hero off the stone breaks the count; putting it back starts it
                // afresh, and 4 s more win the section.
                hero.position = new Vector3(0, -1.95f, 0);
                game.Do("wait 0.2");
                Assert.False(BattleController.Instance.IsEndCount);
                hero.position = end;
                game.Do("wait 1.5");
                Assert.True(first.activeSelf, "the first digit shows again");
                game.Do("wait 4");
                Assert.Contains("WinWindow(Clone)", game.Do("screen"));
                // fingerFXList is private, so it is read by reflection; equal counts before and
                // after Distinct mean no finger ring object is listed twice.
                var rings = (System.Collections.Generic.List<GameObject>)typeof(BattleController)
                    .GetField("fingerFXList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(BattleController.Instance);
                Assert.Equal(rings.Count, rings.Distinct().Count());
            }
        }

        [Fact]
        public void ANightSectionDarkensAndBlinksWithPointLightsAndItsStarsAreKeptApartFromTheDays()
        {
            using (var game = new InProcessGame())
            {
                PlayerModel.Instance.NewDaySection = 214;
                // NightButton switches the map to night mode before the tap at (-4, 1.6).
                game.Do("click DefaultCanvas/MainUICanvas(Clone)/LeftTopAnchor/MenuList/NightButton", "wait 1", "touch -4 1.6 0.1", "wait 4");
                Assert.Equal(PlayMode.Night, BattleManager.Instance.CurrentPlayMode);
                string screen = game.Do("screen");
                Assert.Contains("PointLights(Clone)", screen);
                Assert.Contains("FX_endlight_blue(Clone)", screen);

                // section 100 turns the light off and on every 3 s; the heroes' point lights do the opposite
                Light light = LightManager.Instance.Lights[0], point = Find("PointLights(Clone)").GetComponent<PointLighter>().Lights[0];
                var seen = new System.Collections.Generic.List<(float, float)>();
                // Twelve samples 0.75 s apart span 9 s, three 3 s phases, four samples each, so
                // both the off and the on phase are caught.
                for (int i = 0; i < 12; i++)
                {
                    game.Do("wait 0.75");
                    seen.Add((light.intensity, point.intensity));
                }
                // At least one sample with the light off and the point light on, and at least one
                // the other way round.
                Assert.Contains(seen, s => s.Item1 < 0.05f && s.Item2 > 0.95f);
                Assert.Contains(seen, s => s.Item1 > 0.95f && s.Item2 < 0.05f);

                game.Do("touch 3.2 -1.95 3", "wait 8");
                Assert.Contains("WinWindow(Clone)", game.Do("screen"));
                // Read back from storage: 3 stars under 100 in the night record only, and the next
                // night section is 101.
                PlayerModel saved = StorageDataUtil.LoadConfig<PlayerModel>();
                Assert.Equal(3, saved.NightStarRecordDic[100]);
                Assert.False(saved.DayStarRecordDic.ContainsKey(100));
                Assert.Equal(101, saved.NewNightSection);
            }
        }

        [Fact]
        public void MovingAxleAreaAndIronBarElementsFromTheirSectionMaps()
        {
            using (var game = new InProcessGame())
            {
                // 105: a platform goes from x -3 to 0 and back (PingPong, 1/s), one goes to -1 and stops (Once), one turns round a point
                Enter(game, -4, 0);
                // The indexes below take the three as PingPong, Once, then the one on a RotateAxle
                // parent.
                SectionMovement[] movers = GameObject.Find("NativeRoot").GetComponentsInChildren<SectionMovement>();
                Assert.Equal(3, movers.Length);
                game.Do("wait 2.5");
                // For a platform leaving -3 at 1 unit per second, 2.5 s falls before its turn at 0
                // and 4.5 s after it, so the second reading must lie further left; the Once
                // platform sits at -1 both times.
                float there = movers[0].transform.localPosition.x, once = movers[1].transform.localPosition.x;
                Quaternion turned = movers[2].transform.parent.rotation;
                game.Do("wait 2");
                Assert.True(movers[0].transform.localPosition.x < there - 0.3f, "the PingPong platform comes back");
                // The 2 asks for equality to two decimals.
                Assert.Equal(-1f, once, 2);
                Assert.Equal(-1f, movers[1].transform.localPosition.x, 2);
                Assert.Equal("RotateAxle", movers[2].transform.parent.name);
                Assert.NotEqual(turned, movers[2].transform.parent.rotation);
                // Pause, then Home from the pause window, returns to the map for the next section.
                game.Do(Hud + "PauseButton", "wait 1", Pause + "HomeButton", "wait 4");

                // 110: the box on the plank's right end tips it round its axle, which stays where it is
                Enter(game, -4, -1.6f);
                Transform plank = Find("ElementRoot");
                Vector3 axle = plank.position;
                // The hinge sits on the plank's parent; ElementRoot is the first transform of that
                // name under NativeRoot.
                Assert.NotNull(plank.parent.GetComponent<HingeJoint2D>());
                game.Do("wait 2");
                // Tilt is judged by the sine of the z angle, so 350 degrees counts the same as 10;
                // 0.15 is about 8.6 degrees either way.
                Assert.True(Math.Abs(Math.Sin(plank.eulerAngles.z * Math.PI / 180)) > 0.15, "the plank tilts");
                // The plank's position moves less than 0.01, so it turns in place.
                Assert.True((plank.position - axle).magnitude < 0.01f);
                game.Do(Hud + "PauseButton", "wait 1", Pause + "HomeButton", "wait 4");

                // 108: the area is sized to its radius; a finger outside it does nothing, one inside pulls the hero, and one
                // held at its middle, over the end stone, wins
                Enter(game, 2, 0);
                Transform hero = Find("BlueCube(Clone)"), area = Find("Area0(Clone)");
                Assert.NotNull(area.GetComponent<MagnetismArea>());
                Assert.Equal(1.6f, area.localScale.x, 2);
                float x = hero.position.x;
                // A 1 s touch at x 1.4 leaves the hero's x unchanged to two decimals; the same
                // touch at 1.1 must move it more than 0.05 to the left.
                game.Do("touch 1.4 -1.95 1");
                Assert.Equal(x, hero.position.x, 2);
                game.Do("touch 1.1 -1.95 1");
                Assert.True(hero.position.x < x - 0.05f, "a finger inside the area pulls the hero");
                Assert.Contains("WinWindow(Clone)", game.Do("touch 0.4 -1.95 3", "wait 6", "screen"));
                // This section ends on the win window, so Home is clicked there rather than from
                // pause.
                game.Do("click WindowCanvas/WinWindow(Clone)/Panel/HomeButton", "wait 4");

                // 111: the iron bar follows a finger as a blue hero does
                Enter(game, -2, -1.6f);
                Transform bar = Find("ZeroIronBar(Clone)");
                x = bar.position.x;
                // A 1 s touch must move the bar more than 0.3 to the right.
                game.Do("touch -1.2 -2.2 1");
                Assert.True(bar.position.x > x + 0.3f);
            }
        }

        // 205 is 102's layout on map 1, a red-hero section with full force: the hero is pushed at once, not after a ramp
        [Fact]
        public void ARedHeroInAFullForceSectionIsPushedFromTheFirstFrame()
        {
            // Saves map 1 with 214 reached, and the tap at (-4, 0) must then open section 205.
            Action save = () => HostRun.SavePlayer(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH"), 30, 5, 1, 214, 100);
            using (var game = new InProcessGame(beforeBoot: save))
            {
                game.Do("wait 1", "touch -4 0 0.1", "wait 4");
                Assert.Equal(205, BattleManager.Instance.CurrentSection);
                Transform hero = Find("RedCube(Clone)");
                float x = hero.position.x;
                // Only 0.15 s of touch; more than 0.05 of movement in that time shows full force
                // from the first frame.
                game.Do("touch 0.8 -1.95 0.15");
                Assert.True(hero.position.x > x + 0.05f, "a ramp would have moved it about 0.005");
                Assert.Contains("WinWindow(Clone)", game.Do("touch 0.8 -1.95 3", "wait 6", "screen"));
            }
        }

        // 214 is the last section of map 1: going on from it leads back to the world map, which plays the unlock on map 2
        [Fact]
        public void GoingOnFromAMapsLastSectionShowsTheNextMapsUnlockOnTheWorldMap()
        {
            // The only day-star entry passed is 214; the commands pick entry 1 of the bottom
            // section list, enter at (4, -1.6), hold at the end stone and go on from the win
            // window, with 6 s for the menu to load.
            using (var game = Saved(2, 300, 214))
            {
                game.Do("wait 1", "click BottomAnchor/SectionList/1", "wait 3", "touch 4 -1.6 0.1", "wait 4", "touch 3.2 -1.95 3", "wait 6",
                    "click WindowCanvas/WinWindow(Clone)/Panel/GoonButton", "wait 6");
                Assert.Equal(GameScene.Menu, GameSceneManager.Instance.CurrentScene);
                Assert.Contains("UnlockSkeletonAnimation(Clone)", game.Do("screen"));
            }
        }

        // With 814 reached and 360 stars the map opens the hidden section 815 beside it, which plays and is won as 814
        [Fact]
        public void The360StarHiddenSection815OpensBeside814AndCanBeWon()
        {
            // One entry per section, 15 to a map for eight maps: i 0 to 14 give 100 to 114, i 15
            // to 29 give 200 to 214, and so on up to 814, 120 in all, which at three stars each
            // makes 360.
            using (var game = Saved(7, 814, Enumerable.Range(0, 120).Select(i => 100 * (i / 15 + 1) + i % 15).ToArray()))
            {
                game.Do("wait 1", "touch 5 -2.6 0.1", "wait 4");
                Assert.Equal(815, BattleManager.Instance.CurrentSection);
                Assert.Contains("WinWindow(Clone)", game.Do("touch 3.2 -1.95 3", "wait 6", "screen"));
            }
        }
    }
}
