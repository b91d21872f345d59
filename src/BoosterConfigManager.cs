/*
 * Builds randomized reward boosters from a booster config and shows single booster items in the
 * GUI. A booster is chosen by id, or from a per-activity sequence indexed by the player's
 * completed quests, dungeons or daily tasks, which wraps into a loop section once the player
 * passes its end. GetBooster adds the config's guaranteed rarity counts to counts rolled for the
 * player's power level. It then spreads those counts over a limited number of distinct equipment
 * types and groups them by rarity in a Booster. AddBoosterToResults turns that Booster into
 * equipment, soft and hard entries of a reward. Every lookup reads sData, so Init must have run
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT {
    /// <summary>
    /// Pairs a rarity with the label that shows its card count; it has no behaviour of its own.
    /// </summary>
    public class GuiBoosterCradsInfo : MonoBehaviour {
        public TypeOfRarity Rarity;
        public TMPro.TextMeshProUGUI AmountText;

    }

    public class GuiBoosterPart : MonoBehaviour {
        private sDataAmount itemAmount;
        public TMPro.TextMeshProUGUI Title;
        public TMPro.TextMeshProUGUI Amount;
        public UnityEngine.UI.Image Icon;

        /// <summary>
        /// Setting null hides the whole part. Any other value shows it and refreshes the texts and
        /// icon from the value's dataId and amount. Title is optional, but Amount and Icon must be
        /// assigned.
        /// </summary>
        public sDataAmount ItemAmount {
            get { return itemAmount; }
            set {
                itemAmount = value;
                if(value == null) {
                    gameObject.SetActive(false);
                    return;
                }

                gameObject.SetActive(true);

                if (Title != null) {
                    Title.text = LocalizationManager.Instance.GetEquipName(itemAmount.dataId, PlayerManager.Instance.MainCharacter.charClass);
                }

                Amount.text = "x" + itemAmount.amount;

                // Tries the equipment sprite for the main character's class first, then falls back
                // to a generic sprite looked up by the same id.
                var sprite = ResourcesManager.Instance.GetEquipSprite(itemAmount.dataId, PlayerManager.Instance.MainCharacter.charClass);
                if (sprite == null) {
                    sprite = ResourcesManager.Instance.GetSprite(itemAmount.dataId, null);
                }

                Icon.sprite = sprite;
            }
        }
    }

    /// <summary>
    /// Init keeps the loaded object only if it is an sBoostersManager and otherwise sets sData to
    /// null. SaveToConfig hands back that same object.
    /// </summary>
    public class BoosterConfigManager : Singleton<BoosterConfigManager>, IConfigManager {
        public sBoostersManager sData;

        public object SaveToConfig() {
            return sData;
        }

        public void Init(object data) {
            sData = data as sBoostersManager;
        }

        public string ConfigName {
            get { return "boosters"; }
        }

        public System.Type DataType {
            get { return typeof(sBoostersManager); }
        }

        /// <summary>
        /// An unknown id logs a warning and falls back to the first configured booster; the result
        /// is null only when the list is empty.
        /// </summary>
        public sBooster GetBoosterData(string boosterId) {
            var data = sData.boosters.FirstOrDefault(x => x.boosterId == boosterId);
            if (data == null) {
                Debug.LogWarning(string.Format("{0}: no booster with id: \"{1}\"", ConfigName, boosterId));
                return sData.boosters.FirstOrDefault();
            }
            return data;
        }

        /// <summary>
        /// The number of completed quests is the position in the quest sequence, so each finished
        /// quest moves on to the next booster.
        /// </summary>
        public sBooster GetQuestBoosterFromSequence() {
            var index = PlayerManager.Instance.CompletedQuests;

            return GetBoosterFromSequence(sData.sequenceQuests, sData.questsLoopStart, index);
        }

        /// <summary>
        /// Same as the quest case, but driven by completed dungeons and the dungeon sequence and
        /// loop start.
        /// </summary>
        public sBooster GetDungeonBoosterFromSequence() {
            var index = PlayerManager.Instance.CompletedDungeons;

            return GetBoosterFromSequence(sData.sequenceDungeons, sData.dungeonsLoopStart, index);
        }

        /// <summary>
        /// Same again for daily tasks, using their own sequence and loop start.
        /// </summary>
        public sBooster GetDailyBoosterFromSequence() {
            var index = PlayerManager.Instance.CompletedDaily;

            return GetBoosterFromSequence(sData.sequenceDaily, sData.dailyLoopStart, index);
        }

        /// <summary>
        /// Returns null for an empty sequence. An index below Count is used directly, and a larger
        /// one cycles through the tail that starts at loopStart. Example: Count 5 and loopStart 2
        /// map index 5 to 2, 6 to 3, 7 to 4 and 8 back to 2.
        /// </summary>
        public sBooster GetBoosterFromSequence(List<string> sequence, int loopStart, int index) {
            if (sequence.Count == 0) {
                return null;
            }

            if (index >= sequence.Count) {
                index = (index - loopStart) % (sequence.Count - loopStart) + loopStart;
            }

            var boosterId = sequence[index];

            return GetBoosterData(boosterId);
        }

        /// <summary>
        /// Holds one generated booster: the picked items per rarity plus soft and hard currency.
        /// Each *Count field is the sum of the amounts added for its rarity through AddItem.
        /// </summary>
        [System.Serializable]
        public class Booster {
            public string dropType;

            public int soft;
            public int hard;

            public int commonCount;
            public int uncommonCount;
            public int rareCount;
            public int legendaryCount;

            public List<sDataAmount> common = new List<sDataAmount>();
            public List<sDataAmount> uncommon = new List<sDataAmount>();
            public List<sDataAmount> rare = new List<sDataAmount>();
            public List<sDataAmount> legendary = new List<sDataAmount>();

            /// <summary>
            /// Concatenates the four lists in rarity order, common first and legendary last.
            /// </summary>
            public List<sDataAmount> GetAll() {
                var all = new List<sDataAmount>(common.Count + uncommon.Count + rare.Count + legendary.Count);
                all.AddRange(common);
                all.AddRange(uncommon);
                all.AddRange(rare);
                all.AddRange(legendary);
                return all;
            }

            public void AddRange(List<sDataAmount> newItems, TypeOfRarity rarity) {
                foreach (var item in newItems) {
                    AddItem(item, rarity);
                }
            }

            /// <summary>
            /// Any rarity other than uncommon, rare or legendary goes to common. If the list
            /// already holds the same dataId, that entry's amount grows instead, so the first
            /// object passed for an id is kept and mutated.
            /// </summary>
            public void AddItem(sDataAmount item, TypeOfRarity rarity) {
                List<sDataAmount> list;
                switch(rarity) {
                    case TypeOfRarity.uncommon:
                        list = uncommon;
                        uncommonCount += item.amount;
                        break;
                    case TypeOfRarity.rare:
                        list = rare;
                        rareCount += item.amount;
                        break;
                    case TypeOfRarity.legendary:
                        list = legendary;
                        legendaryCount += item.amount;
                        break;
                    default:
                        list = common;
                        commonCount += item.amount;
                        break;
                }

                var existedItem = list.FirstOrDefault(x => x.dataId == item.dataId);
                if(existedItem == null) {
                    list.Add(item);
                } else {
                    existedItem.amount += item.amount;
                }
            }
        }

        /// <summary>
        /// Resolves the id through GetBoosterData, so an unknown id yields the first configured
        /// booster rather than an empty one.
        /// </summary>
        public Booster GetBooster(string dropType) {
            var boosterData = GetBoosterData(dropType);

            return GetBooster(boosterData);
        }

        /// <summary>
        /// A null config gives an empty Booster. Item counts per rarity are guaranteed plus rolled.
        /// Soft and hard currency come only from the power-level entry, which is a fresh default
        /// one when the power level has no entry.
        /// </summary>
        public Booster GetBooster(sBooster boosterData) {
            var powerLevel = PlayerManager.Instance.PowerLevel;

            var booster = new Booster();
            if (boosterData == null) {
                return booster;
            }

            booster.dropType = boosterData.boosterId;
            Debug.Log(string.Format("BOOSTER: {0}", boosterData.boosterId));
            Debug.LogFormat("common: {0}, uncommon: {1}, rare: {2}, legendary: {3}", 
                boosterData.guaranteedDrop.common, boosterData.guaranteedDrop.uncommon, boosterData.guaranteedDrop.rare, boosterData.guaranteedDrop.legendary);

            sBoosterQuantity levelDrop;
            var totalQuantity = boosterData.guaranteedDrop + GetRandomLootQuantity(boosterData, powerLevel, out levelDrop);

            booster.soft = levelDrop.soft;
            booster.hard = levelDrop.hard;

            // Counts the rarities that will get items. Each of them uses at least one type, so
            // only the rest of maxTypes is left as extra types. Example: maxTypes 4 with common
            // and rare set leaves restMax 2, and restMax never drops below 0.
            var additional = 0;
            if(totalQuantity.common != 0)
                additional++;
            if(totalQuantity.uncommon != 0)
                additional++;
            if(totalQuantity.rare != 0)
                additional++;
            if(totalQuantity.legendary != 0)
                additional++;

            var restMax = boosterData.maxTypes - additional;
            if (restMax < 0)
                restMax = 0;

            // Rarities are filled from common upward and share restMax by reference, so extra
            // types spent on lower rarities are gone for higher ones.
            if (totalQuantity.common != 0) {
                booster.AddRange(GetItemsByRarity(totalQuantity.common, TypeOfRarity.common, powerLevel, ref restMax), TypeOfRarity.common);
            }

            if (totalQuantity.uncommon != 0) {
                booster.AddRange(GetItemsByRarity(totalQuantity.uncommon, TypeOfRarity.uncommon, powerLevel, ref restMax), TypeOfRarity.uncommon);
            }

            if (totalQuantity.rare != 0) {
                booster.AddRange(GetItemsByRarity(totalQuantity.rare, TypeOfRarity.rare, powerLevel, ref restMax), TypeOfRarity.rare);
            }

            if (totalQuantity.legendary != 0) {
                booster.AddRange(GetItemsByRarity(totalQuantity.legendary, TypeOfRarity.legendary, powerLevel, ref restMax), TypeOfRarity.legendary);
            }

            return booster;
        }

        /// <summary>
        /// Rolls a new booster on each call, adds every item as equipment, then adds soft and hard
        /// currency even when those are zero.
        /// </summary>
        public void AddBoosterToResults(sBooster boosterData, sTotalReward reward) {
            var loot = BoosterConfigManager.Instance.GetBooster(boosterData);
            foreach (var commonLootedItem in loot.common) {
                reward.AddItem(TypeOfReward.equipment.ToString(), commonLootedItem.dataId, commonLootedItem.amount);
            }

            foreach (var uncommonLootedItem in loot.uncommon) {
                reward.AddItem(TypeOfReward.equipment.ToString(), uncommonLootedItem.dataId, uncommonLootedItem.amount);
            }

            foreach (var rareLootedItem in loot.rare) {
                reward.AddItem(TypeOfReward.equipment.ToString(), rareLootedItem.dataId, rareLootedItem.amount);
            }

            foreach (var legendaryLootedItem in loot.legendary) {
                reward.AddItem(TypeOfReward.equipment.ToString(), legendaryLootedItem.dataId, legendaryLootedItem.amount);
            }

            reward.AddItem(TypeOfReward.soft.ToString(), null, loot.soft);
            reward.AddItem(TypeOfReward.hard.ToString(), null, loot.hard);
        }

        /// <summary>
        /// Splits amount over several distinct items of this rarity. Unity's int Range leaves out
        /// its max, so the draw is 1..restOfTypes, and it is 1 when restOfTypes is 0. The result is
        /// then capped at amount. Only types beyond the first are charged: drawing 3 from
        /// restOfTypes 3 leaves 1 for later rarities.
        /// </summary>
        public List<sDataAmount> GetItemsByRarity(int amount, TypeOfRarity rarity, int powerLevel, ref int restOfTypes) {
            var randomTypes = UnityEngine.Random.Range(1, restOfTypes + 1);
            if(randomTypes < 1)
                randomTypes = 1;
            if(randomTypes > amount)
                randomTypes = amount;

            if(randomTypes > 1)
                restOfTypes -= randomTypes - 1;

            // Only items whose powerLvlRequired is at most the power level can be picked. If none
            // qualify, this rarity yields nothing and its amount is dropped.
            var itemsAll = Singleton<ItemsManager>.Instance.GetItems(rarity).Where(x => x.powerLvlRequired <= powerLevel);
            var itemsList = new List<sEquipment>(itemsAll);

            var items = new List<sDataAmount>();
            if (itemsList.Count == 0)
                return items;

            // Each pass removes a picked item so no item repeats. Every type except the last gets
            // a share from 1 to amount-1, which always leaves at least one unit, and the last
            // takes the remainder. Example: amount 5 over 2 types might give 3 and then 2.
            // SafelyAdd ignores a null pick.
            while(amount > 0 && randomTypes > 0) {
                randomTypes--;

                var item = itemsList.Random();
                itemsList.Remove(item);

                if(randomTypes < 1) {
                    SafelyAdd(items, item, amount);
                } else {
                    var addAmount = UnityEngine.Random.Range(1, amount);
                    amount -= addAmount;
                    SafelyAdd(items, item, addAmount);
                }
            }
            return items;
        }

        /// <summary>
        /// Rolls boosterData.quantity items. Each roll lands by cumulative chance on legendary,
        /// then rare, then uncommon, and otherwise common. Example: legendary 0.05, rare 0.15 and
        /// uncommon 0.3 make a roll of 0.1 rare, 0.4 uncommon and 0.6 common. A power level past
        /// the end of perPowerLevel adds no items.
        /// </summary>
        sGuaranteedQuantity GetRandomLootQuantity(sBooster boosterData, int powerLevel, out sBoosterQuantity levelDrop) {
            if (powerLevel >= boosterData.perPowerLevel.Count) {
                levelDrop = new sBoosterQuantity();
                return new sGuaranteedQuantity();
            }
            levelDrop = boosterData.perPowerLevel[powerLevel];

            var randomQuantity = new sGuaranteedQuantity();

            for (int i = 0; i < boosterData.quantity; i++) {
                var rand = UnityEngine.Random.value;
                var chance = levelDrop.legendary;
                if(rand < chance) {
                    randomQuantity.legendary++;
                } else {
                    chance += levelDrop.rare;
                    if(rand < chance) {
                        randomQuantity.rare++;
                    } else {
                        chance += levelDrop.uncommon;
                        if (rand < chance) {
                            randomQuantity.uncommon++;
                        } else {
                            randomQuantity.common++;
                        }
                    }
                }
            }
            return randomQuantity;
        }

        /// <summary>
        /// Merges by dataId into new sDataAmount entries, one per id, so the list holds fresh
        /// objects rather than the equipment itself.
        /// </summary>
        void SafelyAdd(List<sDataAmount> items, sEquipment item, int amount) {
            if (item == null)
                return;
            var existingItem = items.FirstOrDefault(x => x.dataId == item.dataId);
            if (existingItem == null) {
                existingItem = new sDataAmount() { dataId = item.dataId };
                items.Add(existingItem);
            }
            existingItem.amount += amount;
        }
    }
}
