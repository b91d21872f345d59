/*
 * Builds the player's equipment collection from the player record and keeps the worn set in step
 * with the active slots. The constructor wraps each stored slot whose equipment resolves, then
 * rebuilds Active from the active slots and clears any id that matches nothing owned. PutOn and
 * PutOff change both Active and the slot ids and raise PutOnEH or PutOffEH. The id-based
 * AddEquipment either adds cards to an owned item or creates a new slot record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BAT
{
    public class EquipmentInventory
    {
        public Action<Equipment, sActiveSlot> PutOnEH, PutOffEH;
        
        public readonly List<sActiveSlot> ActiveSlots = new List<sActiveSlot>();
        public readonly List<Equipment> Equipments = new List<Equipment>();
        public readonly List<Equipment> Active = new List<Equipment>();

        private readonly List<sEquipSlot> _slots = new List<sEquipSlot>();

        public EquipmentInventory(sPlayer playerData)
        {
            // These assignments replace the field initialisers with the player's own lists, so the
            // changes made here land in the player data.
            ActiveSlots = playerData.activeInventory.slots;
            _slots = playerData.equipInventory.slots;
            
            
            foreach (var slot in _slots)
                AddEquipment(slot);
            
            foreach (var item in ActiveSlots)
            {
                if (string.IsNullOrEmpty(item.itemId)) continue;
                var equip = Equipments.FirstOrDefault(x => x.EquipData.dataId == item.itemId);

                // An active slot that names equipment which is not owned, or did not resolve, is
                // cleared.
                if (equip == null)
                    item.itemId = string.Empty;
                else
                    Active.Add(equip);
            }
        }

        public void AddEquipment(sEquipSlot slot)
        {
            var equipData = Singleton<ItemsManager>.Instance.GetEquipment(slot.itemId, slot.level);
            // A slot whose id and level resolve to no definition is skipped, so Equipments can
            // hold fewer entries than the stored slots.
            if (equipData == null) return;
            var equipment = new Equipment(equipData, slot);
            Equipments.Add(equipment);
        }

        public void PutOn(Equipment equipment, string slotId)
        {
            // Equipment that is already worn stays where it is; otherwise whatever occupies the
            // target slot is taken off first, which raises PutOffEH before PutOnEH.
            if (Active.Contains(equipment)) return;
            var slot = ActiveSlots.FirstOrDefault(x => x.slotId == slotId);
            if (slot == null) return;

            if (!string.IsNullOrEmpty(slot.itemId))
            {
                var oldEquipment = Active.FirstOrDefault(x => x.DataId == slot.itemId);
                PutOff(oldEquipment);
            }

            slot.itemId = equipment.DataId;
            Active.Add(equipment);
            PutOnEH?.Invoke(equipment, slot);
            AnalyticsWrapper.DesignEvent("use_equp", slot.itemId);
        }

        public void PutOff(Equipment equipment)
        {
            if (equipment == null) return;
            Active.Remove(equipment);
            // The slot to clear is found by item id, so the first active slot that holds this id
            // is the one released.
            var activeSlot = ActiveSlots.FirstOrDefault(x => x.itemId == equipment.DataId);
            if (activeSlot == null) return;
            activeSlot.itemId = null;
            PutOffEH?.Invoke(equipment, activeSlot);
        }

        public Equipment AddEquipment(string dataId, int amount, out bool isNew)
        {
            var equipment = Equipments.FirstOrDefault(x => x.DataId == dataId);

            if (equipment == null)
            {
                var slotData = new sEquipSlot
                {
                    itemId = dataId,
                    amount = amount,
                    level = 1
                };

                // Unlike the constructor path, this lookup does not pass a level. An id the
                // ItemsManager cannot resolve adds nothing and returns null.
                var equipData = Singleton<ItemsManager>.Instance.GetEquipment(dataId);
                if (equipData == null)
                {
                    isNew = false;
                    return null;
                }

                _slots.Add(slotData);
                equipment = new Equipment(equipData, slotData);
                Equipments.Add(equipment);
                isNew = true;
            }
            else
            {
                // An owned item only gains cards here: adding 2 to an item that holds 5 leaves 7
                // and reports isNew false.
                equipment.Slot.amount += amount;
                isNew = false;
            }

            return equipment;
        }


        public List<sEquipment> GetActiveEquipsData()
        {
            return Active.Select(x => x.EquipData).ToList();
        }

        public bool IsActive(Equipment equipment)
        {
            return Active.Contains(equipment);
        }
    }
}
