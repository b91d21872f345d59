/*
 * Holds one stack of a consumable: an sConsSlot record with the item id and amount, plus the
 * sConsumable that ConsumablesManager resolves from that id. Init loads the record, and AddItem,
 * AddAmount, SubtructAmount, GetForUsing and RemoveFromSlot change it and then raise StateChanged.
 * When a subtraction or a use brings the amount to zero, the id is cleared and the item reference
 * is dropped, so the slot reads as empty again.
 */
using UnityEngine;

namespace BAT
{
    public class ConsumableSlot
    {
        public event TypedEventHandler<ConsumableSlot> StateChanged;

        protected sConsumable characterItem;
        protected sConsSlot SConsData;
        public sConsumable CharacterItem => characterItem;

        /// <summary>
        /// The slot is empty when no item is resolved or the count is zero, so a record whose id
        /// did not resolve also counts as empty.
        /// </summary>
        public virtual bool IsEmpty => (characterItem == null || SConsData.amount == 0);
        public virtual int Amount => SConsData.amount;
        public string DataId => SConsData.itemId;

        public sConsSlot GetSData()
        {
            return SConsData;
        }

        public virtual void Init(sConsSlot data)
        {
            SConsData = SData.Copy(data);

            if (string.IsNullOrEmpty(SConsData.itemId))
            {
                characterItem = null;
                return;
            }

            // A non-empty id is looked up through ConsumablesManager, and Init raises no
            // StateChanged.
            characterItem = GetItem(data.itemId);
        }
        
        protected sConsumable GetItem(string dataId)
        {
            return Singleton<ConsumablesManager>.Instance.GetConsumable(dataId);
        }

        public virtual bool AddItem(sConsumable item, int amount)
        {
            if (item == null) return false;

            // A filled slot only stacks the same id: adding 3 of the held id to 2 gives 5, while a
            // different id returns false and leaves the slot unchanged.
            if (!IsEmpty)
            {
                if (SConsData.itemId != item.dataId) return false;
                SConsData.itemId = item.dataId;
                SConsData.amount += amount;
            }
            else
            {
                this.characterItem = item;
                SConsData.itemId = item.dataId;
                SConsData.amount = amount;
            }

            OnStateChanged();
            return true;
        }

        public bool AddAmount(int amount)
        {
            if (IsEmpty)
                return false;

            if (amount == 0)
                return false;

            SConsData.amount += amount;

            OnStateChanged();
            return true;
        }

        public bool SubtructAmount(int amount)
        {
            // The amount cannot go below zero: with 4 held, subtracting 5 fails and subtracting 4
            // empties the slot.
            if (IsEmpty || amount > SConsData.amount)
                return false;

            SConsData.amount -= amount;

            if (SConsData.amount == 0)
            {
                SConsData.itemId = string.Empty;
                characterItem = null;
            }

            OnStateChanged();
            return true;
        }

        public sConsumable GetForUsing(int amount = 1)
        {
            if (characterItem == null) return null;

            // Takes amount units and returns the item they belong to; the reference is kept in
            // result before the zero check can clear characterItem.
            if (SConsData.amount < amount) return null;

            SConsData.amount -= amount;

            sConsumable result = characterItem;

            if (SConsData.amount == 0)
            {
                SConsData.itemId = string.Empty;
                characterItem = null;
            }

            OnStateChanged();
            return result;
        }

        public virtual void RemoveFromSlot()
        {
            // Replaces the whole record with a default sConsSlot instead of clearing its fields
            // one by one.
            SConsData = new sConsSlot();
            characterItem = null;
            OnStateChanged();
        }

        protected void OnStateChanged()
        {
            StateChanged?.Invoke(this);
        }
    }
}
