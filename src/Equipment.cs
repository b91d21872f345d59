/*
 * Pairs an equipment definition with its player slot record and works out from them whether it can
 * be upgraded. The next-level upgrade is cached and fetched again whenever the slot level changes.
 * CanUpgrade compares its card cost with the slot amount, and SlotAge keeps the slot's age at
 * canUpgrade while that holds.
 */
namespace BAT {
    public class Equipment
    {
        public readonly sEquipment EquipData;
        public readonly sEquipSlot Slot;
        
        private sEquipmentUpgrade _nextLevelUpgrade;

        public Equipment(sEquipment equipData, sEquipSlot slot)
        {
            EquipData = equipData;
            Slot = slot;
        }

        public string DataId => EquipData.dataId;

        public sEquipmentUpgrade GetNextLevelUpgrade()
        {
            // With the slot at level 2 the cache must hold the level 3 upgrade; once the level
            // becomes 3 this check fails and level 4 is fetched.
            if (_nextLevelUpgrade == null || _nextLevelUpgrade.level != Slot.level + 1)
                _nextLevelUpgrade = EquipData.GetLevelUpgrade(Slot.level + 1);

            return _nextLevelUpgrade;
        }

        public bool CanUpgrade
        {
            get
            {
                var upgrade = GetNextLevelUpgrade();
                return upgrade != null && upgrade.cardsRequired <= Slot.amount;
            }
        }

        public TypeOfInfoAge SlotAge
        {
            get
            {
                // The getter writes back: when an upgrade is possible the age becomes canUpgrade,
                // and a slot that can no longer upgrade drops from canUpgrade to seenInfo.
                if (CanUpgrade)
                    Slot.age = TypeOfInfoAge.canUpgrade;
                else if (Slot.age == TypeOfInfoAge.canUpgrade)
                    Slot.age = TypeOfInfoAge.seenInfo;

                return Slot.age;
            }
            set
            {
                if (CanUpgrade)
                {
                    Slot.age = TypeOfInfoAge.canUpgrade;
                    return;
                }
                    
                Slot.age = value;
            }
        }
    }
}
