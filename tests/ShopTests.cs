/*
 * Drives the shop, the diamond and skill-point shops and the energy window with scripted commands,
 * then checks the text screen dump and the fields of PlayerModel. The first three tests run
 * through HostRun from a new player, so their scripts start with the Story commands, and they
 * search the output that Play returns. The other tests use InProcessGame: they set
 * PlayerModel.Instance and ShopModel.Instance fields directly, call shop methods or components,
 * and use game.Do only where a window must be clicked. The tests expect purchases that need
 * payment to be refused while CarrierBilling.Paid is false.
 */
using System;
using System.Collections;
using System.IO;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;
using DalneLio.Magnetism.Shop;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Paths are scene-object paths that "click" commands resolve; the constants are prefixes
        /// joined to a child path.
        /// </summary>
        private const string Menu = "DefaultCanvas/MainUICanvas(Clone)/";
        private const string Shop = "DefaultCanvas/ShopCanvas(Clone)/";
        /// <summary>
        /// Full path of the OK button in the confirm-or-cancel window, used to accept a purchase
        /// prompt.
        /// </summary>
        private const string OkCancel = "WindowCanvas/OKCancelWindow(Clone)/Panel/WindowBG/BG/OKButton";

        // a new player taps through the first story (loading takes a random time) to the map
        internal static readonly string[] Story = { "wait 15", "touch 0 0 0.1", "wait 3", "touch 0 0 0.1", "wait 5" };

        /// <summary>
        /// Prepends the Story commands to the given commands. For example, two commands give a
        /// seven-entry array whose first five entries are Story.
        /// </summary>
        private static string[] FirstStart(params string[] commands)
        {
            var all = new string[Story.Length + commands.Length];
            Story.CopyTo(all, 0);
            commands.CopyTo(all, Story.Length);
            return all;
        }

        [Fact]
        public void AnItemIsBoughtWithDiamondsAndWornAfterARestart()
        {
            using (var run = new HostRun())
            {
                // A new player has 30 diamonds, and Item101 costs 20. The first "screen" captures
                // the purchase prompt and the second captures the shop after OK.
                string screen = run.Play(FirstStart("click " + Menu + "RightAnchor/ShopButton", "wait 1",
                    "click " + Shop + "RoleButton", "click " + Shop + "Garment/Grid/Item101", "click " + Shop + "BuyButton", "wait 1",
                    "screen", "click " + OkCancel, "wait 1", "screen"));
                int confirm = screen.IndexOf("Buy Outfit 1 for 20 diamonds?");
                Assert.True(confirm > 0, screen);
                // Only the text after the prompt is searched, so values from screens dumped before
                // the purchase cannot satisfy the checks. 30 − 20 leaves MoneyText "10".
                string bought = screen.Substring(confirm);
                Assert.Contains("MoneyText \"10\"", bought);
                Assert.Contains("Hero sprite:HeroBlueCircle", bought);
                Assert.Contains("Skin sprite:CircleSkin1", bought);
                // Carriage returns are stripped so the expected parent/child layout, joined with
                // "\n", matches whatever line endings the dump uses.
                Assert.Contains("Item101 [button]\n          Wear \"Equipped\"", bought.Replace("\r", ""));

                // The second Play in the same run carries no Story commands, because the first
                // story has already been seen. Item100 is still owned but no longer worn, and
                // Item101 stays equipped with 10 diamonds.
                string again = run.Play("wait 12", "click " + Menu + "RightAnchor/ShopButton", "wait 1", "screen").Replace("\r", "");
                Assert.Contains("MoneyText \"10\"", again);
                Assert.Contains("Item100 [button]\n          Own \"Owned\"", again);
                Assert.Contains("Item101 [button]\n          Wear \"Equipped\"", again);
            }
        }

        [Fact]
        public void StarLockedItemsAreRefusedAndShortOfDiamondsTheDiamondShopRefusesAnUnpaidPurchase()
        {
            using (var run = new HostRun())
            {
                // Item102 is star-locked and is refused with an OK window. Item207 costs more than
                // 30 diamonds, so OK on its prompt opens the diamond shop, where Pack2 is tapped
                // without payment.
                string screen = run.Play(FirstStart("click " + Menu + "RightAnchor/ShopButton", "wait 1",
                    "click " + Shop + "Garment/Grid/Item102", "click " + Shop + "BuyButton", "wait 1", "screen",
                    "click WindowCanvas/OKWindow(Clone)/Panel/WindowBG/OKButton", "wait 1",
                    "click " + Shop + "OrnamentButton", "click " + Shop + "Ornament/Grid/Item207", "click " + Shop + "BuyButton", "wait 1",
                    "click " + OkCancel, "wait 2", "click WindowCanvas/BuyDiamondCanvas(Clone)/Shop/Pack2", "wait 1", "screen"));
                int refused = screen.IndexOf("Not enough stars.");
                Assert.True(refused > 0, screen);
                // Only the last screen dump is searched, because it is the one taken after Pack2
                // was tapped.
                string last = screen.Substring(screen.LastIndexOf("scene "));
                Assert.Contains("Pack2 \"80 Diamonds\"", last);
                Assert.Contains("Connection failed.", last);
                Assert.Contains("MoneyText \"30\"", last);
                // The refused Pack2 still lists 80 diamonds, and the balance stays at the starting
                // 30.
                Assert.Contains("Sell sprite:Diamond\n            Money \"80\"", last.Replace("\r", ""));
            }
        }

        [Fact]
        public void TheEnergyWindowsFreeRefillIsRefusedUnpaid()
        {
            using (var run = new HostRun())
            {
                string screen = run.Play(FirstStart("click " + Menu + "TopAnchor/HealthButton", "wait 1",
                    "click WindowCanvas/FillEnergyWindow(Clone)/Panel/FreeButton", "wait 1", "screen"));
                // The energy window must still be open in the last dump, showing the refusal
                // instead of closing after a refill.
                string last = screen.Substring(screen.LastIndexOf("scene "));
                Assert.Contains("FillEnergyWindow(Clone)", last);
                Assert.Contains("Connection failed.", last);
            }
        }

        [Fact]
        public void PaidPurchasesGrantDiamondsAnEnergyRefillAndASkillPoint()
        {
            // The in-process game shares the PlayerModel.Instance set below, so purchases change
            // these fields directly.
            using var game = new InProcessGame();
            PlayerModel player = PlayerModel.Instance;
            player.MoneyNum = 30;
            player.CurrentHealth = 1;
            // Paid is static, so the finally block sets it back to false even when an assertion
            // throws.
            CarrierBilling.Paid = true;
            try
            {
                game.Do("click " + Menu + "TopAnchor/MoneyButton", "wait 1", "click WindowCanvas/BuyDiamondCanvas(Clone)/Shop/Pack1");
                // Pack1 raises 30 to 52, which is 22 diamonds.
                Assert.Equal(52, player.MoneyNum);
                game.Do("click WindowCanvas/BuyDiamondCanvas(Clone)/Shop", "wait 1",
                    "click " + Menu + "TopAnchor/HealthButton", "wait 1", "click WindowCanvas/FillEnergyWindow(Clone)/Panel/FreeButton");
                // The free refill fills energy to HealthMax without charging diamonds, so the
                // balance stays 52.
                Assert.Equal(GameConfigModel.Instance.HealthMax, player.CurrentHealth);
                Assert.Equal(52, player.MoneyNum);
                Assert.Contains("MoneyText \"52\"", game.Do("screen"));

                // with no skill point left, section 104's invincible button opens the skill-point shop, which sells one
                player.InvincibleNum = 0;
                // Setting the newest day section to 104 makes the map tap at 4, 1.6 enter that
                // section in day mode.
                player.NewDaySection = 104;
                BattleManager.Instance.CurrentPlayMode = PlayMode.Day;
                game.Do("click WindowCanvas/FillEnergyWindow(Clone)/Panel/CloseButton", "wait 1", "touch 4 1.6 0.1", "wait 4",
                    "click DefaultCanvas/SectionUICanvas(Clone)/InvincibleButton", "wait 1", "click WindowCanvas/BuySkillPointCanvas(Clone)/Shop/Pack7");
                // The model is reloaded from storage, which proves the skill point was saved and
                // not only held in memory. Diamonds are again untouched.
                Assert.Equal(1, StorageDataUtil.LoadConfig<PlayerModel>().InvincibleNum);
                Assert.Equal(52, player.MoneyNum);
                Assert.Contains("InvincibleButton [button]\n      Text \"1\"", game.Do("screen").Replace("\r", ""));
            }
            finally
            {
                CarrierBilling.Paid = false;
            }
        }

        /// <summary>
        /// Item ids here follow slots: 100s set CurrentSkinId, 200s set CurrentClothingId and 300s
        /// set CurrentFingerFXId, as the assertions below trace.
        /// </summary>
        [Fact]
        public void ShopRulesPricesStarUnlockAndEquip()
        {
            using var game = new InProcessGame();
            ShopModel shop = ShopModel.Instance;
            PlayerModel player = PlayerModel.Instance;
            // Clearing DecorationList means no item starts out bought, so ownership comes only
            // from stars or purchase.
            player.DecorationList.Clear();
            player.CurrentSkinId = 100;
            player.CurrentClothingId = 200;
            player.CurrentFingerFXId = 301;

            // a star-unlock item is owned once the stars reach its limit, and then it is worn
            player.StarNum = 29;
            // 29 stars leaves 102 for sale and 30 makes it owned, so 30 is 102's star limit.
            Assert.Equal(ShopModel.ItemShopState.Sell, shop.GetItemShopState(102));
            player.StarNum = 30;
            Assert.Equal(ShopModel.ItemShopState.Own, shop.GetItemShopState(102));
            shop.OnSelectedItem(102);
            shop.OnBuyOrEquipItem();
            Assert.Equal(102, player.CurrentSkinId);
            Assert.Equal(ShopModel.ItemShopState.Wear, shop.GetItemShopState(102));

            // the price is the item's limit; with too few diamonds nothing is charged
            player.MoneyNum = 39;
            shop.OnSelectedItem(203);
            shop.OnBuyOrEquipItem();
            // The "Not enough diamonds" prompt is a window, so a frame must pass before the dump
            // shows it.
            string screen = game.Do("wait 1", "screen");
            Assert.Contains("Not enough diamonds. Go to the diamond shop?", screen);
            game.Do("click WindowCanvas/OKCancelWindow(Clone)/Panel/WindowBG/BG/CancelButton", "wait 1");
            // Cancel leaves the balance at 39, so nothing is charged before confirmation.
            Assert.Equal(39, player.MoneyNum);
            player.MoneyNum = 40;
            // Item 203 is still selected after the cancel, so it is not selected again.
            shop.OnBuyOrEquipItem();
            Assert.Contains("Buy Headwear 3 for 40 diamonds?", game.Do("wait 1", "screen"));
            game.Do("click " + OkCancel, "wait 1");
            // 40 − 40 = 0, and the bought id is added to DecorationList.
            Assert.Equal(0, player.MoneyNum);
            Assert.Contains(203, player.DecorationList);

            // equipping changes only the slot of the item's kind
            Assert.Equal(203, player.CurrentClothingId);
            Assert.Equal(102, player.CurrentSkinId);
            shop.OnSelectedItem(300);
            shop.OnBuyOrEquipItem();
            Assert.Equal(300, player.CurrentFingerFXId);
            Assert.Equal(203, player.CurrentClothingId);
        }

        [Fact]
        public void TheItemListShowsNineItemsAPage()
        {
            using var game = new InProcessGame();
            // Ten children make nine on the first page and one on the second.
            var grid = new GameObject("Grid").AddComponent<UnityEngine.UI.GridLayoutGroup>();
            for (int i = 0; i < 10; i++)
            {
                new GameObject("Item" + i).transform.SetParent(grid.transform, false);
            }
            ShopListManager list = new GameObject("Garment").AddComponent<ShopListManager>();
            list.Grid = grid;
            // Running briefly lets the list lay out its first page before the checks.
            game.Run(0.1f);
            // Child 8, the ninth item, is the last one on page one, and child 9 is hidden until
            // NextPage.
            Assert.True(grid.transform.GetChild(8).gameObject.activeSelf);
            Assert.False(grid.transform.GetChild(9).gameObject.activeSelf);
            list.NextPage();
            Assert.False(grid.transform.GetChild(8).gameObject.activeSelf);
            Assert.True(grid.transform.GetChild(9).gameObject.activeSelf);
        }

        [Fact]
        public void TheHeroInBattleWearsTheEquippedSkinAndClothing()
        {
            using var game = new InProcessGame();
            PlayerModel.Instance.CurrentSkinId = 102;
            PlayerModel.Instance.CurrentClothingId = 205;
            var hero = new GameObject("Hero");
            HeroVisualAdapter adapter = hero.AddComponent<HeroVisualAdapter>();
            adapter.HeroType = SectionHeroType.BlueCircle;
            // Skin 102 uses CircleSkinSprites[2], so the array only needs index 2 filled.
            adapter.CircleSkinSprites = new Sprite[3];
            adapter.CircleSkinSprites[2] = new Sprite { name = "CircleSkin2" };
            adapter.HeroSprite = new GameObject("Body").AddComponent<SpriteRenderer>();
            adapter.SkinSprite = new GameObject("Skin").AddComponent<SpriteRenderer>();
            adapter.EyeRender = new GameObject("Eye").AddComponent<SpriteRenderer>();
            // InitHeroVisual is a coroutine, so it is started on the adapter, and the wait lets it
            // finish.
            adapter.StartCoroutine(adapter.InitHeroVisual(10));
            game.Do("wait 0.2");

            Assert.Equal("CircleSkin2", adapter.SkinSprite.sprite.name);
            // Clothing 205 instantiates Decoration5 as a child of the hero.
            Transform decoration = hero.transform.Find("Decoration5(Clone)");
            Assert.NotNull(decoration);
            // The decoration sorts at 14, one above the skin at 13, so it is drawn over the skin.
            Assert.Equal(14, decoration.GetComponent<Renderer>().sortingOrder);
            Assert.Equal(13, adapter.SkinSprite.sortingOrder);
            UnityEngine.Object.Destroy(hero);
        }
    }
}
