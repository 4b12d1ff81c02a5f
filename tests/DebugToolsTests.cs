/*
 * Two in-process tests of the debug tools. The first sends native messages to GameTotalManager and
 * DebugManager, then reads PlayerModel back from storage to check each change. A diamond purchase
 * goes through only while CarrierBilling.Paid is set. The second boots with a saved player and
 * debug on and drives ForceTestPanel inside section 205. It restores the static full-force rate
 * afterwards, then checks that SetMaterialRenderQueue sets a sprite material's render queue.
 */
using System;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class DebugToolsTests
    {
        [Fact]
        public void TheNativeMessagesSentFromTheHostChangeAndSaveThePlayerData()
        {
            using (var game = new InProcessGame())
            {
                PlayerModel player = PlayerModel.Instance;
                // Health starts at 3 so that AddOneEnergy leads to the 4 asserted on the saved
                // data.
                player.CurrentHealth = 3;
                int money = player.MoneyNum, guns = player.InvincibleNum;

                game.Do("send GameTotalManager AddOneEnergy", "send GameTotalManager AddOneGun");
                // While unpaid, AddDiamond throws, and the saved money must stay as it was.
                Assert.Throws<System.InvalidOperationException>(() => game.Do("send GameTotalManager AddDiamond 002"));
                Assert.Equal(money, StorageDataUtil.LoadConfig<PlayerModel>().MoneyNum);
                // Paid is static, so it is reset in finally and later tests never see it set.
                CarrierBilling.Paid = true;
                try
                {
                    game.Do("send GameTotalManager AddDiamond 002");
                }
                finally
                {
                    CarrierBilling.Paid = false;
                }
                // After OpenAllSections, no "Lock" object may be left on the screen dump.
                Assert.DoesNotContain("Lock", game.Do("send DebugManager OpenAllSections", "screen"));

                PlayerModel saved = StorageDataUtil.LoadConfig<PlayerModel>();
                Assert.Equal(4, saved.CurrentHealth);
                Assert.Equal(guns + 1, saved.InvincibleNum);
                // The money grows by exactly the PayBack of ChargeItems[2], the item the "002"
                // argument is expected to pick.
                Assert.Equal(money + DalneLio.Magnetism.Shop.ShopModel.Instance.ChargeItems[2].PayBack, saved.MoneyNum);
                Assert.Equal(7, saved.NewSectionMap);
                Assert.Equal(814, saved.NewDaySection);
                Assert.Equal(814, saved.NewNightSection);
                Assert.Equal(3, saved.DayStarRecordDic[814]);
                Assert.Equal(8 * 15 * 3, saved.StarNum);
            }
        }

        // The debug start's force-test panel in section 205, a red-hero section: init finds the red hero and shows its
        // forces and times, the fields and their buttons tune it, the toggle hides and shows the end stones, the slider
        // sets the full-force rate.
        [Fact]
        public void TheDebugStartsForceTestPanelTunesTheRedHeroesAndTheRenderQueueIsSet()
        {
            const string Panel = "ForceTestPanel/";
            // Arguments to SavePlayer: money 30, health 5, new map 1, new day section 214, new
            // night section 100, and no star records.
            Action save = () => HostRun.SavePlayer(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH"), 30, 5, 1, 214, 100);
            using (var game = new InProcessGame(beforeBoot: save, debug: true))
            {
                try
                {
                    // Before any battle has started, init reports its failure text.
                    Assert.Contains("Text \"初始失败\"", game.Do("click " + Panel + "InitButton", "screen"));
                    // This touch on the map enters section 205, as the next line asserts.
                    game.Do("wait 1", "touch -4 0 0.1", "wait 4");
                    Assert.Equal(205, BattleManager.Instance.CurrentSection);
                    NegativeIron hero = UnityEngine.Object.FindObjectOfType<NegativeIron>();
                    string screen = game.Do("click " + Panel + "InitButton", "screen");
                    Assert.Contains("Text \"初始成功:1红英雄\"", screen);
                    Assert.Contains("Force \"" + hero.ForceT0 + "\"", screen);
                    Assert.Contains("Time \"" + hero.TimeT1 + "\"", screen);

                    // ForceUp moves ForceT0 to 0.6. Setting Time to 3 and pressing TimeDown leaves
                    // TimeT1 at 2.
                    game.Do("click " + Panel + "T0/ForceUp", "set " + Panel + "T1/Time 3", "click " + Panel + "T1/TimeDown");
                    Assert.Equal(0.6f, hero.ForceT0, 3);
                    Assert.Equal(2f, hero.TimeT1, 3);

                    // The toggle hides the end stones on the first click and shows them again on
                    // the second.
                    Assert.DoesNotContain("EndStone0(Clone)", game.Do("click " + Panel + "ToogleButton", "screen"));
                    Assert.Contains("EndStone0(Clone)", game.Do("click " + Panel + "ToogleButton", "screen"));

                    Assert.Contains("RateText \"0.5\"", game.Do("set " + Panel + "Slider 0.5", "screen"));
                    Assert.Equal(0.5f, NegativeIron.FullForceFixRate);
                }
                finally
                {
                    // FullForceFixRate is static, so it is put back to 0.85 even if an assertion
                    // fails.
                    NegativeIron.FullForceFixRate = 0.85f;
                }

                var sprite = new GameObject("Sprite");
                // RenderQueueValue is set while the object is inactive, and the queue is checked
                // only after the object turns active.
                sprite.SetActive(false);
                sprite.AddComponent<SpriteRenderer>().sharedMaterial = new Material();
                sprite.AddComponent<SetMaterialRenderQueue>().RenderQueueValue = 3100;
                sprite.SetActive(true);
                Assert.Equal(3100, sprite.GetComponent<SpriteRenderer>().sharedMaterial.renderQueue);
            }
        }
    }
}
