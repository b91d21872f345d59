/*
 * Serves equipment entries from the "items" config, looked up by id or by rarity, and generic gear
 * looked up by slot type. Init stores the config object in sData, and every lookup reads it; an
 * object that is not an sItemsManager leaves sData null through the as cast. Results scaled to a
 * level come from AtLevel, which works on the copy SData.Copy returns rather than on the entry in
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// The equipment catalogue, and generic gear given to companion heroes.
    /// </summary>
    public class ItemsManager : Singleton<ItemsManager>, IConfigManager
    {
        [Serializable]
        public class sItemsManager : ISData
        {
            public List<sEquipment> items = new List<sEquipment>();
            public List<sEquipment> generic = new List<sEquipment>();
        }

        [SerializeField] sItemsManager sData;

        public object SaveToConfig() { return sData; }
        public void Init(object data) { sData = data as sItemsManager; }

        public string ConfigName => "items";
        public Type DataType => typeof(sItemsManager);

        /// <summary>
        /// A copy with the stats of level, or null for an unknown id.
        /// </summary>
        public sEquipment GetEquipment(string dataId, int level = 1)
        {
            // When ids repeat, the first entry in the list wins.
            var data = sData.items.FirstOrDefault(x => x.dataId == dataId);
            if (data == null)
            {
                Debug.LogWarning($"{ConfigName}: no equipment \"{dataId}\"");
                return null;
            }
            return AtLevel(data, level);
        }

        public IEnumerable<sEquipment> GetItems(TypeOfRarity rarity)
        {
            var name = rarity.ToString();
            // The enum's name is compared to the entry's rarity text ignoring case. The result is
            // lazy and reads sData.items only when it is enumerated.
            return sData.items.Where(x => string.Equals(x.rarity, name, StringComparison.OrdinalIgnoreCase));
        }

        public List<sEquipment> GetAllItems()
        {
            // Returns the catalogue list itself, so a caller that changes it changes the
            // catalogue.
            return sData.items;
        }

        public bool IsExists(string dataId)
        {
            return sData.items.Exists(x => x.dataId == dataId);
        }

        public bool IsWeapon(string dataId)
        {
            var data = sData.items.FirstOrDefault(x => x.dataId == dataId);
            // An unknown id counts as not a weapon.
            return data != null && data.IsWeapon();
        }

        /// <summary>
        /// Generic gear for slotType at level, or null when there is none.
        /// </summary>
        public sEquipment GetGeneric(string slotType, int level)
        {
            // Takes the first generic entry whose slotTypes include slotType, so config order
            // decides when several match.
            var data = sData.generic.FirstOrDefault(x => x.slotTypes.Contains(slotType));
            return data == null ? null : AtLevel(data, level);
        }

        private static sEquipment AtLevel(sEquipment data, int level)
        {
            var equip = SData.Copy(data);
            // Starts at 2 because the base entry is level 1, so level 1 or lower returns the plain
            // copy. For level 3, the upgrades of levels 2 and 3 are applied in that order, and a
            // level without an upgrade is skipped.
            for (int lvl = 2; lvl <= level; lvl++)
            {
                var upgrade = equip.GetLevelUpgrade(lvl);
                if (upgrade != null)
                    equip.Upgrade(upgrade);
            }
            return equip;
        }
    }
}
