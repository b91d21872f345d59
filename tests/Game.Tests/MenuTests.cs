/*
 * Drives the menu through GameHost taps, starting from a new player who skipped the tutorial. Each
 * test then checks the player's state through the PlayerManager singleton and the screen
 * singletons. Tests about saving call Reopen, which restarts on the same data folder, so their
 * later assertions read what was loaded back rather than what was still held in memory. Spend sets
 * a currency to an exact balance, so each shortfall case starts from a known amount. Tests run one
 * at a time because every helper reads shared singletons.
 */
using System.Linq;
using BAT.Host;
using Xunit;

namespace BAT.Tests
{
    /// <summary>
    /// The menu's tabs, missions list, energy refill, character and equipment, abilities and currency packs,
    /// and what happens when the money falls short.
    /// </summary>
    public class MenuTests
    {
        static PlayerManager Player => PlayerManager.Instance;

        static IGuiScreen Current => GuiMenuManager.Instance.CurrentScreen;

        /// <summary>
        /// The popup counts as shown when its first child is active, so the check reads that
        /// child's activeSelf, not the popup object's own.
        /// </summary>
        static bool NoMoneyShown => GuiNoMoneyMenuPopup.Instance.transform.GetChild(0).gameObject.activeSelf;

        static int Hard => Player.GetCurrencyBalance("hard");

        /// <summary>
        /// First throws when no item matches, so these helpers rely on a new player already holding
        /// a drum_shield and a sword_rusty.
        /// </summary>
        static Equipment Shield => Player.EquipmentInventory.Equipments.First(e => e.DataId == "drum_shield");

        static Equipment Sword => Player.EquipmentInventory.Equipments.First(e => e.DataId == "sword_rusty");

        /// <summary>
        /// An empty slot reads back as a null or empty itemId, which is what the last check of
        /// EquipTakeOffAndSeenMarksAreSaved accepts.
        /// </summary>
        static string Slot3 => Player.EquipmentInventory.ActiveSlots.First(s => s.slotId == "slot3").itemId;

        static void Spend(string currency, int left)
        {
            // Subtracts the difference so the balance ends at exactly left; for example, 35 hard
            // with left 10 subtracts 25.
            Player.SubtractCurrencyAmount(currency, Player.GetCurrencyBalance(currency) - left, "test", "test");
        }

        /// <summary>A returning player, back in the menu on the same data.</summary>
        static void Reopen(string data)
        {
            GameHost.Restart(data);
            // Unlike StartToMenu, there is no SkipTutorialToggle tap: a returning player on the
            // same data is expected to see only the close button.
            GameHost.Tap("CloseButton");
            GameHost.AssertScene("menuScene");
        }

        /// <summary>The popup of the equipped sword: three cards, two and 100 soft to upgrade.</summary>
        static void OpenSword()
        {
            GameHost.Tap("CharacterToggle");
            GameHost.Tap("ActiveSlots/Slot0");
            // InfoButton shows only while an item in the list is selected, and opening Slot0's
            // list selects the equipped sword.
            GameHost.Tap("InfoButton");
        }

        [Fact]
        public void TabsAndPhoneSwitchScreens()
        {
            GameHost.StartToMenu();

            GameHost.Tap("CharacterToggle");
            Assert.True(GuiCharacterScreen.Instance.IsActive);
            GameHost.Tap("AbilitiesToggle");
            Assert.True(GuiAbilityUpgradesScreen.Instance.IsActive);
            Assert.False(GuiCharacterScreen.Instance.IsActive);
            GameHost.Tap("ShopToggle");
            Assert.True(GuiShop.Instance.IsActive);
            // The dial screen hides the control panel. Closing it returns to the screen that was
            // current before it, here the shop, with the panel back.
            GameHost.Tap("CallButton");
            Assert.True(GuiDialScreen.Instance.IsActive);
            Assert.False(GuiControlPanel.Instance.IsActive);
            GameHost.Tap("GuiDialScreen/Root/CloseButton");
            Assert.Same(GuiShop.Instance, Current);
            Assert.True(GuiControlPanel.Instance.IsActive);
            GameHost.Tap("MissionsToggle");
            Assert.True(GuiMissionsScreen.Instance.IsActive);
        }

        [Fact]
        public void PickedMissionShowsItsBriefing()
        {
            GameHost.StartToMenu();

            // Tapping the mission's list button both selects it and opens the team screen, titled
            // with that mission's name.
            GameHost.Tap("mission_2");

            Assert.Equal("mission_2", MissionManager.Instance.SelectedMission.missionId);
            Assert.Same(GuiSelectCommandScreen.Instance, Current);
            Assert.Equal("Backstage Brawl", GuiSelectCommandScreen.Instance.MissionTitle.text);
        }

        [Fact]
        public void HardCurrencyRefillsEnergy()
        {
            var data = GameHost.StartToMenu();
            int hard = Hard;
            // Leaves exactly 2 energy, fewer than the 5 that mission_1 costs, so PlayButton opens
            // the no-energy screen instead of starting.
            Player.SubtractLifeEnergy(Player.CurrentLifeEnergy - 2);
            GameHost.Tap("mission_1");
            GameHost.Tap("PlayButton");
            Assert.True(GuiNoEnergyScreen.Instance.IsActive);
            // Refilled while the screen is open, the buy button takes nothing.
            Player.AddLifeEnergy(Player.MaxLifeEnergy - 2, "test", "test");
            GameHost.Tap("GuiNoEnergyScreen/Root/BuyButton");
            // No hard was taken, because energy was already at its maximum.
            Assert.Equal(hard, Hard);
            // Drops back to 2 so that the second tap actually buys.
            Player.SubtractLifeEnergy(Player.CurrentLifeEnergy - 2);

            GameHost.Tap("GuiNoEnergyScreen/Root/BuyButton");

            Assert.Equal(Player.MaxLifeEnergy, Player.CurrentLifeEnergy);
            // After the restart, both the full energy and the 20 hard charged must have been
            // saved.
            Reopen(data);
            Assert.Equal(Player.MaxLifeEnergy, Player.CurrentLifeEnergy);
            Assert.Equal(hard - 20, Hard);
        }

        [Fact]
        public void EnergyRefillWithTooLittleHardTakesNothing()
        {
            GameHost.StartToMenu();
            // 10 hard is below the refill's price of 20, so the refill must fail.
            Spend("hard", 10);
            Player.SubtractLifeEnergy(Player.CurrentLifeEnergy - 2);
            GameHost.Tap("mission_1");
            GameHost.Tap("PlayButton");

            GameHost.Tap("GuiNoEnergyScreen/Root/BuyButton");

            // The no-money popup opens while both the hard balance and the energy stay as they
            // were.
            Assert.True(NoMoneyShown);
            Assert.Equal(10, Hard);
            Assert.Equal(2, Player.CurrentLifeEnergy);
        }

        [Fact]
        public void EquipTakeOffAndSeenMarksAreSaved()
        {
            var data = GameHost.StartToMenu();
            // An item the items config doesn't know is not added, so the screen's list still opens.
            Player.AddEquipment("no_such_item");
            GameHost.Tap("CharacterToggle");
            GameHost.Tap("ActiveSlots/Slot2");
            // While the list is open, the shield is not yet marked as seen; closing the list marks
            // it.
            Assert.NotEqual(TypeOfInfoAge.seenInfo, Shield.SlotAge);
            GameHost.Tap("CloseEquipListButton");
            Assert.Equal(TypeOfInfoAge.seenInfo, Shield.SlotAge);
            GameHost.Tap("ActiveSlots/Slot2");
            GameHost.Tap("drum_shield");
            // The empty slot's preview shows the shield's 8 defense on top of 15 as a gain.
            Assert.Equal("<color=#00FF00FF>23</color>", GuiCharacterScreen.Instance.CharDefense.ParameterValue.text);
            // The ActiveSlots/Slot2 button corresponds to the slotId slot3, which is where the
            // shield lands.
            GameHost.Tap("PutOnButton");
            Assert.Equal("drum_shield", Slot3);

            Reopen(data);
            Assert.Equal("drum_shield", Slot3);
            Assert.Equal(TypeOfInfoAge.seenInfo, Shield.SlotAge);
            GameHost.Tap("CharacterToggle");
            // The slot's emptiness is checked only after another restart, so the check proves that
            // taking the shield off was saved.
            GameHost.Tap("TestEquipUI/Root/PutOffButton");

            Reopen(data);
            Assert.True(string.IsNullOrEmpty(Slot3));
        }

        [Fact]
        public void ReopenedListPicksTheEquippedItemAgain()
        {
            GameHost.StartToMenu();
            GameHost.Tap("CharacterToggle");
            GameHost.Tap("ActiveSlots/Slot0");
            GameHost.Tap("CloseEquipListButton");

            GameHost.Tap("ActiveSlots/Slot0");

            // InfoButton is active only with an item selected, so its showing proves the reopened
            // list selected the equipped item again.
            Assert.True(GuiCharacterScreen.Instance.InfoButton.gameObject.activeInHierarchy);
        }

        [Fact]
        public void UpgradeTakesSoftCurrencyAndCards()
        {
            var data = GameHost.StartToMenu();
            int soft = Player.SoftCurrency;
            OpenSword();

            // The sword starts at level 1 with 3 cards. One upgrade costs 100 soft and 2 cards,
            // leaving level 2 with 1 card, all read after a restart.
            GameHost.Tap("GuiEquipPopup/Root/UpgradeButton");

            Reopen(data);
            Assert.Equal(soft - 100, Player.SoftCurrency);
            Assert.Equal(2, Sword.Slot.level);
            Assert.Equal(1, Sword.Slot.amount);
        }

        [Fact]
        public void UpgradeWithTooLittleSoftOpensNoMoneyPopup()
        {
            GameHost.StartToMenu();
            // 50 soft is short of the 100 soft the upgrade costs.
            Spend("soft", 50);
            OpenSword();

            GameHost.Tap("GuiEquipPopup/Root/UpgradeButton");

            Assert.True(NoMoneyShown);
            Assert.Equal(50, Player.SoftCurrency);
            Assert.Equal(1, Sword.Slot.level);
            Assert.Equal(3, Sword.Slot.amount);
        }

        [Fact]
        public void AbilityUpgradeAndResetAreSaved()
        {
            var data = GameHost.StartToMenu();
            int hard = Hard;
            GameHost.Tap("AbilitiesToggle");
            GameHost.Tap("Main2");
            GameHost.Tap("Main1");
            // Sharp Strike again shows all three of its rows, after the popup showed fewer.
            GameHost.Tap("Main2");
            // Each row in the popup is a GuiSkillEffect, so counting those components counts the
            // rows.
            Assert.Equal(3, Commands.Find("GuiAbilityUpgradePopup").GetComponentsInChildren<GuiSkillEffect>().Length);
            GameHost.Tap("Main1");
            // The single spell point a new player holds goes into Main1, leaving 0.
            GameHost.Tap("GuiAbilityUpgradePopup/Content/UpgradeButton");
            Assert.Equal(0, Player.SpellPoints);
            Assert.Equal(1, Player.Upgrades.Main1.Level);

            GameHost.Tap("ResetAbilitiesButton");
            // The reset asks for confirmation and costs 20 hard; it refunds the point and returns
            // Main1 to level 0.
            GameHost.Tap("GuiConfirmPopup/ConfirmPopup/YesButton");

            Reopen(data);
            Assert.Equal(1, Player.SpellPoints);
            Assert.Equal(0, Player.Upgrades.Main1.Level);
            Assert.Equal(hard - 20, Hard);
        }

        [Fact]
        public void ResetWithTooLittleHardKeepsAbilities()
        {
            GameHost.StartToMenu();
            GameHost.Tap("AbilitiesToggle");
            GameHost.Tap("Main1");
            GameHost.Tap("GuiAbilityUpgradePopup/Content/UpgradeButton");
            // Spent after the upgrade so there is a level to keep; 10 hard is below the 20 the
            // reset costs.
            Spend("hard", 10);

            GameHost.Tap("ResetAbilitiesButton");

            Assert.True(NoMoneyShown);
            Assert.Equal(10, Hard);
            Assert.Equal(1, Player.Upgrades.Main1.Level);
        }

        [Fact]
        public void ShortfallPopupAndHudOpenTheShop()
        {
            GameHost.StartToMenu();
            Spend("soft", 50);
            OpenSword();
            GameHost.Tap("GuiEquipPopup/Root/UpgradeButton");

            GameHost.Tap("GuiNoMoneyMenuPopup/Root/YesButton");
            Assert.Same(GuiShop.Instance, Current);
            // Yes on the shortfall popup opens the shop scrolled to the middle of its horizontal
            // range.
            Assert.Equal(0.5f, GuiShop.Instance.ShopContent.horizontalNormalizedPosition);

            GameHost.Tap("MissionsToggle");
            // The HUD's hard currency counter also opens the shop, here from the missions tab.
            GameHost.Tap("Hud_hard");
            Assert.Same(GuiShop.Instance, Current);
        }

        /// <summary>In a mission, the currency bar offers the smallest pack; one bought with hard currency is credited.</summary>
        [Fact]
        public void MissionCurrencyBarSellsAPack()
        {
            GameHost.StartToMenu();
            int soft = Player.SoftCurrency, hard = Hard;
            GameHost.Tap("mission_1");
            GameHost.Tap("PlayButton");
            GameHost.AssertScene("missionScene");

            GameHost.Tap("Hud_soft");
            // Inside missionScene, the soft counter offers a pack of 1000 soft for 10 hard.
            GameHost.Tap("GuiNoMoneyPopup/Root/YesButton");

            Assert.Equal(soft + 1000, Player.SoftCurrency);
            Assert.Equal(hard - 10, Hard);
        }

        [Fact]
        public void PackTooDearOffersTheCurrencyItCosts()
        {
            GameHost.StartToMenu();
            int soft = Player.SoftCurrency;
            // 5 hard is below the pack's price of 10.
            Spend("hard", 5);
            GameHost.Tap("mission_1");
            GameHost.Tap("PlayButton");
            GameHost.AssertScene("missionScene");
            GameHost.Tap("Hud_soft");

            GameHost.Tap("GuiNoMoneyPopup/Root/YesButton");

            // The popup switches to offering the missing currency, showing 100 as the amount to
            // buy, and neither balance moves.
            Assert.Equal("100", GuiNoMoneyPopup.Instance.AmountToBuy.text);
            Assert.Equal(soft, Player.SoftCurrency);
            Assert.Equal(5, Hard);
        }
    }
}
