using System.Linq;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Special sections: their maps are prefabs (SpecialSections/SpecialSection{id}) that carry their own behaviours.
    public class SpecialSectionTests
    {
        private const string Next = "drag 4 0 -4 0 0.5";

        private static Transform Find(string name) =>
            GameObject.Find("NativeRoot").GetComponentsInChildren<Transform>().First(t => t.name == name);

        [Fact]
        public void SpecialSectionsDropTheirBodiesOneByOneStopAMovingHandAndWidenTheEndStone()
        {
            using (var game = new InProcessGame())
            {
                PlayerModel.Instance.NewDaySection = 414;
                PlayerModel.Instance.NewSectionMap = 3;
                BattleManager.Instance.CurrentPlayMode = PlayMode.Day;

                // 303 (third map): three bodies hang weightless and are dropped from the first one's place every 2.5 s
                game.Do("wait 1", Next, "wait 2", Next, "wait 2", "touch 2 1.6 0.1", "wait 3");
                Assert.Contains("SpecialSection303(Clone)", game.Do("screen"));
                Assert.True(Find("Box0").position.y < -1.5f, "the first body fell");
                Assert.Equal(2f, Find("Box1").position.y, 2);
                Assert.Equal(3f, Find("Box2").position.y, 2);
                game.Do("wait 2.5");
                Assert.True(Find("Box1").position.y < 0, "the second body fell from the first one's place");
                Assert.Equal(-3f, Find("Box1").position.x, 1);
                Assert.Equal(3f, Find("Box2").position.y, 2);
                game.Do("click DefaultCanvas/SectionUICanvas(Clone)/PauseButton", "wait 1", "click WindowCanvas/PauseWindow(Clone)/Panel/HomeButton", "wait 4");

                // 407 (fourth map): the hand moves right until its stop; the end stone's trigger is made larger at the start
                string screen = game.Do(Next, "wait 2", "touch 0 0 0.1", "wait 4", "screen");
                Assert.Contains("SpecialSection407(Clone)", screen);
                Assert.Equal(-2.3f, Find("Hand").position.x, 1);
                BoxCollider2D end = Find("End").GetComponent<BoxCollider2D>();
                Assert.Equal(new Vector2(1.5f, 2.4f), end.size);
                Assert.Equal(0.5f, end.offset.y, 3);
                Assert.Contains("WinWindow(Clone)", game.Do("touch 3.2 -1.95 3", "wait 8", "screen"));
                Assert.Equal(3, StorageDataUtil.LoadConfig<PlayerModel>().DayStarRecordDic[407]);

                // a separator of 708 that steps past its stop in one frame still turns back there
                var separator = new GameObject("Separate").AddComponent<SpecialSection708Separate>();
                separator.moveSpeed = 1.5f;
                game.Do("wait 3");
                Assert.InRange(separator.transform.localPosition.y, 0f, 0.35f);
            }
        }
    }
}
