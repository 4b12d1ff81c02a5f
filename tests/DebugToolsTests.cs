using System.IO;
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
                player.CurrentHealth = 3;
                int money = player.MoneyNum, guns = player.InvincibleNum;

                game.Do("send GameTotalManager AddOneEnergy", "send GameTotalManager AddOneGun");
                Assert.Throws<System.InvalidOperationException>(() => game.Do("send GameTotalManager AddDiamond 002"));
                Assert.Equal(money, StorageDataUtil.LoadConfig<PlayerModel>().MoneyNum);
                CarrierBilling.Paid = true;
                try
                {
                    game.Do("send GameTotalManager AddDiamond 002");
                }
                finally
                {
                    CarrierBilling.Paid = false;
                }
                Assert.DoesNotContain("Lock", game.Do("send DebugManager OpenAllSections", "screen"));

                PlayerModel saved = StorageDataUtil.LoadConfig<PlayerModel>();
                Assert.Equal(4, saved.CurrentHealth);
                Assert.Equal(guns + 1, saved.InvincibleNum);
                Assert.Equal(money + DalneLio.Magnetism.Shop.ShopModel.Instance.ChargeItems[2].PayBack, saved.MoneyNum);
                Assert.Equal(7, saved.NewSectionMap);
                Assert.Equal(814, saved.NewDaySection);
                Assert.Equal(814, saved.NewNightSection);
                Assert.Equal(3, saved.DayStarRecordDic[814]);
                Assert.Equal(8 * 15 * 3, saved.StarNum);
            }
        }

        [Fact]
        public void TheForceTestPanelsTuneTheRedHeroesAndTheRenderQueueIsSet()
        {
            EngineLoop.Reset();
            try
            {
                GameObject Make(string name, Transform parent) { var go = new GameObject(name); go.transform.SetParent(parent, false); return go; }
                var panel = new GameObject("ForceTest");
                panel.SetActive(false);
                ForceTestScript force = panel.AddComponent<ForceTestScript>();
                force.nativeRoot = new GameObject("NativeRoot").transform;
                NegativeIron hero = Make("RedHero", force.nativeRoot).AddComponent<NegativeIron>();
                force.tRoot = new Transform[3];
                for (int i = 0; i < 3; i++)
                {
                    force.tRoot[i] = Make("Row" + i, panel.transform).transform;
                    for (int j = 0; j < 6; j++)
                    {
                        GameObject cell = Make("Cell" + j, force.tRoot[i]);
                        if (j % 3 == 0) { cell.AddComponent<InputField>(); } else { cell.AddComponent<Button>(); }
                    }
                }
                force.initButton = Make("Init", panel.transform).AddComponent<Button>();
                Make("Text", force.initButton.transform).AddComponent<Text>();
                force.ToogleButton = Make("Toogle", panel.transform).AddComponent<Button>();
                ForceTestScript2 rate = Make("Rate", panel.transform).AddComponent<ForceTestScript2>();
                rate.rateText = Make("RateText", rate.transform).AddComponent<Text>();
                rate.slider = Make("Slider", rate.transform).AddComponent<Slider>();
                panel.SetActive(true);
                EngineLoop.Step();

                force.initButton.onClick.Invoke();
                Assert.Equal(hero.ForceT0.ToString(), force.tRoot[0].GetChild(0).GetComponent<InputField>().text);
                force.tRoot[0].GetChild(1).GetComponent<Button>().onClick.Invoke();
                force.tRoot[1].GetChild(4).GetComponent<Button>().onClick.Invoke();
                Assert.Equal(0.6f, hero.ForceT0, 3);
                Assert.Equal(hero.TimeT1.ToString(), force.tRoot[1].GetChild(3).GetComponent<InputField>().text);
                float time = hero.TimeT1;
                force.tRoot[1].GetChild(5).GetComponent<Button>().onClick.Invoke();
                Assert.Equal(time - 1f, hero.TimeT1, 3);

                rate.slider.value = 0.5f;
                Assert.Equal(0.5f, NegativeIron.FullForceFixRate);
                Assert.Equal("0.5", rate.rateText.text);

                var sprite = new GameObject("Sprite");
                sprite.SetActive(false);
                sprite.AddComponent<SpriteRenderer>().sharedMaterial = new Material();
                sprite.AddComponent<SetMaterialRenderQueue>().RenderQueueValue = 3100;
                sprite.SetActive(true);
                Assert.Equal(3100, sprite.GetComponent<SpriteRenderer>().sharedMaterial.renderQueue);
            }
            finally
            {
                NegativeIron.FullForceFixRate = 0.85f;
                EngineLoop.Reset();
            }
        }
    }
}
