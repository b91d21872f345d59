/*
 * The serializable profile record of a player: identity, experience, timestamps, life energy,
 * currency balances, inventories, mission progress and character lists. Every object and list
 * field starts as a new empty instance, so a freshly constructed profile has no null collections.
 * Other records refer into it: sLifeEnergy regenerates from updateDate, and sPrerequisite of type
 * questItem checks the amounts in questItems.
 */
using System;
using System.Collections.Generic;
using BAT.Backend;

namespace BAT
{
    /// <summary>
    /// The saved player profile; the "player" config holds the one a new player starts with.
    /// Times are FILETIME UTC. currenciesBalance must hold "soft" and "hard".
    /// </summary>
    [Serializable]
    public class sPlayer : ISData
    {
        public string playerName;
        public string characterId;
        public string buildVersion;
        public int experience;
        /// <summary>
        /// Life energy is stored as of this moment, and regeneration toward the maximum is counted
        /// from it.
        /// </summary>
        public long updateDate;
        public long fistDailyLogin;
        public sLifeEnergy lifeEnergy = new sLifeEnergy();
        public List<CurrencyAmount> currenciesBalance = new List<CurrencyAmount>();
        public List<sAppliedUpgrade> appliedUpgrades = new List<sAppliedUpgrade>();
        public sActiveInventory activeInventory = new sActiveInventory();
        public sEquipInventory equipInventory = new sEquipInventory();
        public sConsumableInventory consInventory = new sConsumableInventory();
        /// <summary>
        /// Holds the amounts a questItem prerequisite compares against its prereqAmount.
        /// </summary>
        public List<sQuestItem> questItems = new List<sQuestItem>();
        public List<sPlayedMission> playedMissions = new List<sPlayedMission>();
        public List<sCompletedMission> completedMissions = new List<sCompletedMission>();
        public int completedQuests;
        public int completedDaily;
        public int completedDungeons;
        public List<sCharacterUsage> command = new List<sCharacterUsage>();
        public List<sCharacterUsage> usedCharacters = new List<sCharacterUsage>();
        public List<sShopSlot> lastShopEquips = new List<sShopSlot>();
        public List<sDataPair> settings = new List<sDataPair>();
    }
}
