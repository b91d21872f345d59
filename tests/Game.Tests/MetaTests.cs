/*
 * Covers settings, daily quests, achievements, quest items, energy reminders, development helpers
 * and analytics by driving the game through GameHost and reading its singletons. Return restarts
 * on the same data folder, so a later check proves a value was saved. DaysLater moves the game's
 * view of the server clock by writing BackendManager's private serverToLocal offset through
 * reflection, then runs the engine so the time-driven managers react. The reminder and analytics
 * checks read the lists in NotificationManager.Scheduled and GameAnalytics.SentEvents; some tests
 * clear these first.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Assets.SimpleAndroidNotifications;
using BAT.Backend;
using BAT.Challenges;
using BAT.Host;
using BAT.LocalNotifications;
using GameAnalyticsSDK;
using TMPro;
using UnityEngine;
using Xunit;

namespace BAT.Tests
{
    public class MetaTests
    {
        static PlayerManager Player => PlayerManager.Instance;

        static void Return(string data)
        {
            GameHost.Restart(data);
            GameHost.Tap("CloseButton");
            GameHost.AssertScene("menuScene");
        }

        /// <summary>
        /// Returns null when the path finds nothing or the object has no TMP_Text.
        /// </summary>
        static string Text(string path) => Commands.Find(path)?.GetComponent<TMP_Text>()?.text;

        /// <summary>The server clock runs the given days ahead, as after the app slept that long.</summary>
        static void DaysLater(int days)
        {
            // The offset is set, not added, so DaysLater(3) after DaysLater(2) puts the clock
            // three days ahead, only one day further than before.
            typeof(BackendManager).GetField("serverToLocal", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(BackendManager.Instance, TimeSpan.FromDays(days));
            // Two seconds of engine time let the managers that watch the clock see the new date
            // before the assertions run.
            Engine.Run(2f);
        }

        [Fact]
        public void SettingsAreSavedAndTheIdCopied()
        {
            var data = GameHost.StartToMenu();
            GameHost.Tap("SettingsButton");
            // Opening settings copies the player id to the clipboard; Contains allows other text
            // around the id.
            Assert.Contains(Player.PlayerId, UniClipboard.GetText());

            GameHost.Tap("SoundToggle");
            GameHost.Tap("AnimationsSpeedToggle");
            // Each toggle flips its default: sound goes from on to off, vibration from off to on,
            // and animation speed to 2.
            GameHost.Tap("VibrationToggle");

            Return(data);
            Assert.False(Player.GetSetting("IsSound", true));
            Assert.True(Player.GetSetting("IsVibration", false));
            Assert.Equal(2f, TimeManager.Instance.AnimationSpeed);

            // A decimal setting reads back the same where the decimal separator is a comma.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Player.SetSetting("Scale", 1.5f);
            var scale = Player.GetSetting("Scale", 1f);
            // Restored before the assertion, so a failing check does not leave German formatting
            // for the tests that follow.
            CultureInfo.CurrentCulture = culture;
            Assert.Equal(1.5f, scale);
        }

        [Fact]
        public void DailyQuestProgressesIsRewardedAndOneIsDeclined()
        {
            var data = GameHost.StartToMenu();
            // A returning player whose quests today are to use a consumable, to spend 10 energy and to upgrade an item.
            Player.DailyQuestsData.currentQuests[0] = new sPlayerDailyQuest { dataId = "dq_use_consumables", questType = "useConsumable", neededAmount = 1, reward = 50 };
            Player.DailyQuestsData.currentQuests[1] = new sPlayerDailyQuest { dataId = "dq_spend_energy", questType = "spendEnergy", neededAmount = 10, reward = 50 };
            Player.DailyQuestsData.currentQuests[2] = new sPlayerDailyQuest { dataId = "dq_upgrade_equipment", questType = "upgradeEquipment", neededAmount = 1, reward = 50 };
            // Stores the changed quests so that the restart loads them.
            Player.UpdateDailyQuestsData();
            Return(data);
            var soft = Player.SoftCurrency;

            // Spending 10 energy completes dq_spend_energy, whose row then shows a reward button
            // in place of its progress text.
            Player.SubtractLifeEnergy(10);
            GameHost.Tap("AchievementsButton");
            Assert.False(Commands.Find("RewardButton").GetComponentInParent<GuiChallengeItem>().ProgressText.gameObject.activeInHierarchy);
            GameHost.Tap("RewardButton");
            // That quest pays 50 soft.
            Assert.Equal(soft + 50, Player.SoftCurrency);

            // The first row's quest is declined and no longer counts.
            BaseQuest declined = DailyQuestsManager.Instance.DailyQuests[0];
            GameHost.Tap("DeclineButton");
            // Only one decline is allowed per day, so after it no row offers the button.
            Assert.Null(Commands.Find("DeclineButton"));
            // Using a potion would advance the consumable quest, but because it was declined its
            // state stays declined.
            Player.SubtractConsumable("potion_heal", 1, "mission_1");
            Assert.Equal(TypeOfQuestState.declined, declined.State);
            Return(data);
            Assert.True(Player.DailyQuestsData.isDeclinedToday);
            // The rewarded spend-energy quest is not among the quests loaded back.
            Assert.DoesNotContain(DailyQuestsManager.Instance.DailyQuests, q => q.DataId == "dq_spend_energy");

            // Today's quests are rewarded and the app sleeps past midnight: three new ones come.
            Player.DailyQuestsData.currentQuests.ForEach(q => q.state = "rewarded");
            DaysLater(2);
            // Two days on, three fresh quests arrive and a decline is allowed again.
            Assert.Equal(3, DailyQuestsManager.Instance.DailyQuests.Count);
            Assert.False(Player.DailyQuestsData.isDeclinedToday);

            // A day on, with the other pool quests played that day, the two unrewarded stay and none is added, nor one twice.
            var quests = Player.DailyQuestsData;
            quests.currentQuests[0].state = "rewarded";
            // SaveToConfig yields the manager's full pool of quest definitions.
            var pool = ((DailyQuestsManager.sDailyQuestsManager)DailyQuestsManager.Instance.SaveToConfig()).quests;
            // Every pool quest except the two unrewarded current ones is marked as played,
            // finishing three days ahead, so no pool quest is free to be added.
            quests.playedQuests = pool.Where(q => !quests.currentQuests.Skip(1).Any(c => c.dataId == q.dataId))
                .Select(q => new sPlayedQuest { dataId = q.dataId, finishTime = DateTime.UtcNow.AddDays(3).ToFileTimeUtc() }).ToList();
            DaysLater(3);
            Assert.Equal(2, DailyQuestsManager.Instance.DailyQuests.Count);
        }

        [Fact]
        public void AchievementProgressesFromABoosterAndIsRewarded()
        {
            var data = GameHost.StartToMenu();
            GameHost.Tap("ShopToggle");
            GameHost.Tap("BoostersModule/Item0");
            GameHost.Tap("ConfirmBoosterScreen/Root/YesButton");
            var hard = Player.HardCurrency;

            GameHost.Tap("AchievementsButton");
            GameHost.Tap("AchievementsToggle");
            // The achievements tab opens with the quests toggle off.
            Assert.False(GuiChallengesScreen.Instance.QuestsToggle.isOn);
            // Of those in progress with no progress, the ones paying hard currency come last.
            Assert.Equal(new[] { "ach_kill_boss", "ach_upgrade_3" }, AchievementsManager.Instance.Achievements.Skip(6).Select(a => a.DataId));
            // The booster opened above completes ach_open_booster, whose reward of 5 hard is
            // checked after the restart.
            GameHost.Tap("RewardButton");

            Return(data);
            Assert.Equal(hard + 5, Player.HardCurrency);
            var booster = AchievementsManager.Instance.Achievements.Single(a => a.DataId == "ach_open_booster");
            Assert.Equal(TypeOfAchState.rewarded, booster.State);
            // A rewarded achievement counts no more boosters after a restart.
            GameHost.Tap("ShopToggle");
            GameHost.Tap("BoostersModule/Item0");
            GameHost.Tap("ConfirmBoosterScreen/Root/YesButton");
            // The count stays at 1 even though a second booster was opened.
            Assert.Equal(1, booster.CurrentAmount);
        }

        [Fact]
        public void QuestItemsScreenShowsHeldAndNeeded()
        {
            GameHost.StartToMenu();

            GameHost.Tap("QuestItemsButton");

            Assert.Equal("Forest Map", Text("GuiQuestItem(Clone)/Root/Title"));
            // The list clones one row per quest item; a new player holds 0 of the 1 Forest Map
            // needed.
            Assert.Equal("0/1", Text("GuiQuestItem(Clone)/Root/AmountText"));
        }

        [Fact]
        public void AcceptedEnergyReminderIsScheduledAndCancelled()
        {
            GameHost.StartToMenu();
            // With all energy spent, PlayButton opens the no-energy screen, and closing that
            // screen asks about a reminder.
            Player.SubtractLifeEnergy(Player.TotalLifeEnergy);
            GameHost.Tap("mission_1");
            GameHost.Tap("PlayButton");
            GameHost.Tap("GuiNoEnergyScreen/Root/CloseButton");

            GameHost.Tap("ConfirmPopup/YesButton");
            Assert.Equal(LocalNotificationsState.accepted, LocalNotificationsManager.Instance.State);

            // Pausing schedules the energy reminder, resuming cancels it, and quitting schedules
            // it again.
            Commands.Run("pause");
            Assert.Single(NotificationManager.Scheduled);
            Commands.Run("resume");
            Assert.Empty(NotificationManager.Scheduled);
            Engine.Quit();
            Assert.Single(NotificationManager.Scheduled);
        }

        [Fact]
        public void DeclinedEnergyReminderIsAskedOnceMore()
        {
            GameHost.StartToMenu();
            // Cleared so the final empty check counts only what this test could schedule.
            NotificationManager.Scheduled.Clear();
            Player.SubtractLifeEnergy(Player.TotalLifeEnergy);
            GameHost.Tap("mission_1");
            GameHost.Tap("PlayButton");
            GameHost.Tap("GuiNoEnergyScreen/Root/CloseButton");

            GameHost.Tap("ConfirmPopup/NoButton");
            GameHost.Tap("PlayButton");
            GameHost.Tap("GuiNoEnergyScreen/Root/CloseButton");
            GameHost.Tap("ConfirmPopup/NoButton");

            // A second No moves the state to canceled2, after which pausing schedules nothing.
            Assert.Equal(LocalNotificationsState.canceled2, LocalNotificationsManager.Instance.State);
            Engine.Pause(true);
            Assert.Empty(NotificationManager.Scheduled);
        }

        [Fact]
        public void DevelopmentHelpersAddAndScale()
        {
            GameHost.StartToMenu();
            var soft = Player.SoftCurrency;
            var exp = Player.Experience;

            GameHost.Tap("Add_soft");
            // Add_soft adds 100 soft, Add_exp adds 100 experience, and UpTimeButton doubles the
            // time scale.
            Assert.Equal(soft + 100, Player.SoftCurrency);
            // A currency the profile has no entry for yet is credited once.
            Player.AddCurrencyAmount("tokens", 100, "dev_cheat", "dev_cheat");
            Assert.Equal(100, Player.GetCurrencyBalance("tokens"));
            GameHost.Tap("Add_exp");
            GameHost.Tap("UpTimeButton");

            Assert.Equal(exp + 100, Player.Experience);
            Assert.Equal(2f, Time.timeScale);
        }

        [Fact]
        public void AnalyticsEventsReachTheStandIn()
        {
            GameHost.StartToMenu();
            // Cleared so that only events from the shop tap are counted.
            GameAnalytics.SentEvents.Clear();

            GameHost.Tap("ShopToggle");

            Assert.Contains("design:tap:metagame_shop:0", GameAnalytics.SentEvents);
        }
    }
}
