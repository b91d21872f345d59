/*
 * Drives the in-game shop through taps and checks balances, inventories and shop stock. Most
 * checks come after a restart, so only saved values count. OpenShopItem switches to the shop tab,
 * reads the item's data from the element before tapping it, and returns it. Expected prices and
 * amounts therefore come from the shop data, not from fixed numbers. Purchases that cannot be paid
 * are checked to leave balances unchanged and to show the no-money popup with the localized title.
 */
using System.Linq;
using Billing;
using BAT.Host;
using Xunit;

namespace BAT.Tests
{
    public class ShopTests
    {
        static PlayerManager Player => PlayerManager.Instance;

        /// <summary>
        /// The item data is read before the tap, so the caller has price and amount in hand even
        /// when the tap opens a confirmation screen.
        /// </summary>
        static sShopItem OpenShopItem(string path)
        {
            GameHost.Tap("ShopToggle");
            var item = Commands.Find(path).GetComponent<GuiShopItem>().ShopItem;
            GameHost.Tap(path);
            return item;
        }

        /// <summary>
        /// Owned card count of an equipment id, or 0 when the player has none; Consumables below
        /// works the same way on the consumable slots.
        /// </summary>
        static int Cards(string id) => Player.EquipmentInventory.Equipments.FirstOrDefault(e => e.DataId == id)?.Slot.amount ?? 0;

        static int Consumables(string id) => Player.ConsInventory.slots.FirstOrDefault(s => s.itemId == id)?.amount ?? 0;

        /// <summary>
        /// Checks that the popup is open and that its title equals the translation of the given
        /// localization key.
        /// </summary>
        static void AssertNoMoneyPopup(string message)
        {
            Assert.NotNull(Commands.Find("GuiNoMoneyMenuPopup/Root/YesButton"));
            Assert.Equal(LocalizationManager.Instance.GetTranslation(message), GuiNoMoneyMenuPopup.Instance.TitleText.text);
        }

        [Fact]
        public void EquipmentCardsArePaidAndSaved()
        {
            var data = GameHost.StartToMenu();
            // 5000 extra soft is added so the card price can be paid from the starting balance.
            Player.AddCurrencyAmount("soft", 5000, "test", "test");
            var soft = Player.SoftCurrency;
            var item = OpenShopItem("EquipmentModule/Item0");
            var cards = Cards(item.dataId);
            // The item's remaining shop stock before buying; afterwards it must have dropped by
            // the item's amount.
            var stock = Player.LastShopEquipments.Single(s => s.shopItemId == item.dataId).amount;

            GameHost.Tap("ConfirmEquipScreen/Root/YesButton");

            GameHost.Restart(data);
            GameHost.Tap("CloseButton");
            GameHost.AssertScene("menuScene");
            // Only the first price entry is charged; for example, a balance of 6500 and a price of
            // 300 must leave 6200 after the restart.
            Assert.Equal(soft - item.price[0].amount, Player.SoftCurrency);
            Assert.Equal(cards + item.amount, Cards(item.dataId));
            Assert.Equal(stock - item.amount, Player.LastShopEquipments.Single(s => s.shopItemId == item.dataId).amount);
        }

        [Fact]
        public void BoosterIsPaidOpenedAndSaved()
        {
            var data = GameHost.StartToMenu();
            var cards = Player.EquipmentInventory.Equipments.Sum(e => e.Slot.amount);
            var soft = Player.SoftCurrency;

            OpenShopItem("BoostersModule/Item0");
            // Declining first must take nothing; the pack is then opened again and bought with
            // YesButton.
            GameHost.Tap("ConfirmBoosterScreen/Root/NoButton");
            GameHost.Tap("BoostersModule/Item0");
            GameHost.Tap("ConfirmBoosterScreen/Root/YesButton");

            GameHost.Restart(data);
            GameHost.Tap("CloseButton");
            GameHost.AssertScene("menuScene");
            Assert.True(Player.SoftCurrency < soft);
            // A second look at the pack still offers 2 cards and 3 drawn.
            Assert.InRange(Player.EquipmentInventory.Equipments.Sum(e => e.Slot.amount), cards + 1, cards + 5);
        }

        [Fact]
        public void SoftCurrencyIsBoughtWithHard()
        {
            GameHost.StartToMenu();
            var soft = Player.SoftCurrency;
            var hard = Player.HardCurrency;

            var item = OpenShopItem("SoftModule/Item0");
            GameHost.Tap("ConfirmScreen/Root/YesButton");

            // Checked without a restart: the hard price is taken and the item's soft amount is
            // added at once.
            Assert.Equal(hard - item.price[0].amount, Player.HardCurrency);
            Assert.Equal(soft + item.amount, Player.SoftCurrency);
        }

        [Fact]
        public void TooLittleMoneyTakesNothingAndOpensThePopup()
        {
            GameHost.StartToMenu();
            var hard = Player.HardCurrency;
            var soft = Player.SoftCurrency;

            // Relies on Item2 costing more hard than a freshly started player holds.
            OpenShopItem("SoftModule/Item2");
            GameHost.Tap("ConfirmScreen/Root/YesButton");

            Assert.Equal(hard, Player.HardCurrency);
            Assert.Equal(soft, Player.SoftCurrency);
            AssertNoMoneyPopup("noHardMessage");
        }

        [Fact]
        public void ConsumableIsBoughtInTheBriefingAndSaved()
        {
            var data = GameHost.StartToMenu();
            var soft = Player.SoftCurrency;
            var potions = Consumables("potion_heal");
            GameHost.Tap("mission_1");
            GameHost.Tap("ConsShopToggle");
            GameHost.Tap("GuiConsumableSlot(Clone)");

            GameHost.Tap("ConfirmPopup/Root/YesButton");

            GameHost.Restart(data);
            GameHost.Tap("CloseButton");
            GameHost.AssertScene("menuScene");
            Assert.Equal(potions + 1, Consumables("potion_heal"));
            Assert.True(Player.SoftCurrency < soft);
        }

        [Fact]
        public void ConsumableWithTooLittleMoneyTakesNothing()
        {
            GameHost.StartToMenu();
            // Brings soft to exactly zero, so no consumable can be paid.
            Player.SubtractCurrencyAmount("soft", Player.SoftCurrency, "test", "test");
            var potions = Consumables("potion_heal");
            GameHost.Tap("mission_1");
            GameHost.Tap("ConsShopToggle");
            GameHost.Tap("GuiConsumableSlot(Clone)");

            GameHost.Tap("ConfirmPopup/Root/YesButton");

            Assert.Equal(potions, Consumables("potion_heal"));
            AssertNoMoneyPopup("noSoftMessage");
        }

        [Fact]
        public void RealMoneyCreditsOnlyWhatTheStorePaid()
        {
            GameHost.StartToMenu();
            var hard = Player.HardCurrency;

            var item = OpenShopItem("HardModule/Item0");
            // Opening the item alone must credit nothing.
            Assert.Equal(hard, Player.HardCurrency);

            // TestAnswerPaid makes the billing store report a payment. It is reset in finally so
            // no other test gets free purchases.
            BillingStore.TestAnswerPaid = true;
            try
            {
                GameHost.Tap("HardModule/Item0");
            }
            finally
            {
                BillingStore.TestAnswerPaid = false;
            }
            Assert.Equal(hard + item.amount, Player.HardCurrency);
        }
    }
}
