/*
 * Tracks one equipment slot as an sEquipSlot record plus the resolved sEquipment. Every change to
 * the equipment goes through CheckItem, which keeps the record consistent. With no equipment it
 * sets level 0, amount 0 and an empty id; with equipment present it keeps amount and level at 1 or
 * more and takes the id from the equipment. Add, Subtract and equipment changes then raise
 * StateChanged.
 */
using System;

namespace BAT
{
    public class EquipSlot
    {
        public Action<EquipSlot> StateChanged;

        private sEquipSlot slotData;
        private sEquipment equipment;

        public string DataId => slotData.itemId;
        public int Amount => slotData.amount;
        public int ItemLevel => slotData.level;

        public bool IsEmpty => (equipment == null);

        public sEquipment Equipment
        {
            get => equipment;
            set
            {
                // Setting the same equipment again skips both the normalising and the event.
                if (equipment == value) return;
                equipment = value;
                CheckItem();
                OnStateChanged();
            }
        }

        private void OnStateChanged()
        {
            StateChanged?.Invoke(this);
        }

        private void CheckItem()
        {
            if (equipment == null)
            {
                slotData.level = 0;
                slotData.amount = 0;
                slotData.itemId = string.Empty;
                return;
            }

            if (slotData.amount < 1) slotData.amount = 1;
            if (slotData.level < 1) slotData.level = 1;
            slotData.itemId = equipment.dataId;
        }

        public void Init(sEquipSlot data)
        {
            // The record is stored before Equipment is set, so CheckItem normalises the loaded
            // amount and level rather than defaults; an empty id leaves equipment null and does
            // not run CheckItem.
            slotData = data;

            if (string.IsNullOrEmpty(data.itemId))
                return;

            Equipment = Singleton<ItemsManager>.Instance.GetEquipment(data.itemId);
        }

        public void SetEquipment(sEquipment equipment, int amount)
        {
            // The amount is set before Equipment so CheckItem sees it; a zero amount is raised to
            // 1. Unlike the setter, the same equipment is normalised and raised again too.
            if (equipment != null) slotData.amount = amount;
            this.equipment = equipment;
            CheckItem();
            OnStateChanged();
        }

        public bool Add(int amount)
        {
            if (IsEmpty) return false;

            slotData.amount += amount;
            OnStateChanged();
            return true;
        }

        public bool Subtract(int amount)
        {
            if (IsEmpty || slotData.amount < amount) return false;

            slotData.amount -= amount;
            // Reaching zero goes through the Equipment setter, which clears the record and raises
            // the event itself, so the else branch avoids raising it twice.
            if (slotData.amount == 0)
                Equipment = null;
            else
                OnStateChanged();
            return true;
        }
    }
}
