using System;
using System.Collections.Generic;
using System.Linq;

namespace BAT
{
    /// <summary>
    /// An equipment card: base stats at level 1 and the stats of each further level.
    /// slotTypes are the active-slot ids the item fits; equipType is a TypeOfSlot name.
    /// </summary>
    [Serializable]
    public class sEquipment : sDataItem
    {
        public string rarity;
        public string equipType;
        public int powerLvlRequired;
        public List<string> slotTypes = new List<string>();

        public sDamage damage;
        public sCritical critical = new sCritical();
        public sDefense defense;
        public sHealth health;
        public sAttackMod attack = new sAttackMod();
        public int initiative;

        public List<sMagicEffect> onHit = new List<sMagicEffect>();
        public List<sMagicEffect> onStrike = new List<sMagicEffect>();

        public List<sEquipmentUpgrade> upgrades = new List<sEquipmentUpgrade>();

        /// <summary>
        /// Null when the item has no such level, i.e. the maximum is reached.
        /// </summary>
        public sEquipmentUpgrade GetLevelUpgrade(int level)
        {
            return upgrades.FirstOrDefault(x => x.level == level);
        }

        /// <summary>
        /// Takes the upgrade's stats in place of the current ones.
        /// </summary>
        public void Upgrade(sEquipmentUpgrade upgrade)
        {
            damage = upgrade.damage;
            health = upgrade.health;
            defense = upgrade.defense;
            critical = upgrade.critical ?? new sCritical();
            attack = upgrade.attack ?? new sAttackMod();
        }

        /// <summary>
        /// One- and two-handed items are weapons; their names and sprites differ per character
        /// class.
        /// </summary>
        public bool IsWeapon()
        {
            TypeOfSlot slot;
            if (string.IsNullOrEmpty(equipType) || !equipType.TryParseToEnum(out slot, false))
            {
                return false;
            }
            return slot == TypeOfSlot.oneHand || slot == TypeOfSlot.twoHand;
        }
    }
}
