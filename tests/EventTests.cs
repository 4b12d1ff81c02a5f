using System;
using System.IO;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;
using Xunit;

namespace Tests
{
    // The event chapter from the menu's drop-down: 10000-10004 open one after another, and winning 10004 gives decoration 206.
    public class EventTests
    {
        private const string Items = "HollowmasDropDownButton/Items/";

        [Fact]
        public void AnEventSectionOpensOnceThePreviousHasARecordAndWinningTheLastGivesDecoration206()
        {
            // a 3-star record for 10003 alone
            Action save = () => HostRun.SavePlayer(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH"), 30, 5, 0, 100, 100, 10003);
            using (var game = new InProcessGame(beforeBoot: save))
            {
                game.Do("click HollowmasDropDownButton", "wait 1", "click " + Items + "Item3", "wait 3");
                Assert.Equal(GameScene.Menu, GameSceneManager.Instance.CurrentScene);

                game.Do("click HollowmasDropDownButton", "wait 1", "click " + Items + "Item4", "wait 4");
                Assert.Equal(GameScene.Battle, GameSceneManager.Instance.CurrentScene);
                Assert.Contains("SpecialSection10004(Clone)", game.Do("screen"));

                // a finger inside the section's magnetism area pulls the hero into the end stone
                string won = game.Do("touch 3.2 -1.95 3", "wait 8", "screen");
                Assert.Contains("WinWindow(Clone)", won);
                Assert.Contains("\"Event cleared! You got a reward item.\"", won);
                PlayerModel saved = StorageDataUtil.LoadConfig<PlayerModel>();
                Assert.Contains(206, saved.DecorationList);
                Assert.Equal(3, saved.DayStarRecordDic[10004]);
            }
        }
    }
}
