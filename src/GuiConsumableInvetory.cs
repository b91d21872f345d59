/*
 * Lists the slots of one consumable inventory as a pool of slot views cloned from a template found
 * under this object. Init stores the inventory and the click callbacks and rebuilds the list, and
 * enabling the object again rebuilds it too. A rebuild reuses pooled views in order, creates more
 * when needed and deactivates any surplus. Each view reports clicks and long clicks back here, and
 * they are passed on to the stored callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace BAT
{
    public class GuiConsumableInvetory : MonoBehaviour
    {
        public Button CloseButton;

        private GuiConsumableSlot itemPrefab;
        private GuiConsumableSlot ItemPrefab
        {
            get
            {
                // The template is looked up once, including inactive children, and cached; clones
                // are later parented next to it.
                if (itemPrefab == null) itemPrefab = GetComponentInChildren<GuiConsumableSlot>(true);
                return itemPrefab;
            }
        }

        private sConsumableInventory inventory;
        private Action<GuiConsumableSlot> OnItemClickCallback;
        private Action<GuiConsumableSlot> OnItemLongClickCallback;
        private bool isInited;

        private List<GuiConsumableSlot> guiItems = new List<GuiConsumableSlot>();
        public List<GuiConsumableSlot> GuiItems { get { return guiItems; } }

        public sConsumableInventory TargetInventory { get { return inventory; } }
        /// <summary>
        /// Readiness depends on an inventory having been supplied, not on isInited, so Show does
        /// nothing until Init has given one.
        /// </summary>
        public bool IsInited { get { return inventory != null; } }

        protected ConsumablesManager consManager { get { return Singleton<ConsumablesManager>.Instance; } }

        public void Init(sConsumableInventory invent, Action<GuiConsumableSlot> itemClickCallback, Action<GuiConsumableSlot> itemLongClickCallback)
        {
            inventory = invent;
            OnItemClickCallback = itemClickCallback;
            OnItemLongClickCallback = itemLongClickCallback;
            Init();
            Show();
        }

        private void Init()
        {
            if (isInited) return;
            isInited = true;
        }

        void OnEnable()
        {
            // Before the first Init there is no inventory to show.
            if (!isInited) return;
            Show();
        }

        private void OnConsSlotAdded(sConsumableInventory changedInventory, sConsSlot slot)
        {
            if (inventory != changedInventory) return;
            // While inactive, the change is skipped because OnEnable rebuilds the list anyway.
            if (!gameObject.activeSelf) return;
            Show();
        }

        private void OnConsAmountChanged(sConsumableInventory changedInventory, sConsSlot slot)
        {
            if (inventory != changedInventory) return;
            if (!gameObject.activeSelf) return;

            // Only the view bound to the changed slot is refreshed, instead of rebuilding the
            // whole list.
            var guiItem = guiItems.FirstOrDefault(x => x.Slot == slot);
            guiItem.UpdateView();
        }

        private void Show()
        {
            if (!IsInited) return;

            int activeNum = 0;
            // Destroyed views compare equal to null in Unity and are dropped; the loop runs
            // backwards so that a removal doesn't skip the next entry.
            for (int i = guiItems.Count - 1; i >= 0; i--)
            {
                var item = guiItems[i];
                if (item == null) guiItems.RemoveAt(i);
            }

            var slots = inventory.slots;
            foreach (var slot in slots)
            {
                // Empty slots always get a view; a filled slot is skipped when its item id has no
                // known consumable.
                if (!slot.IsEmpty())
                {
                    var cons = consManager.GetConsumable(slot.itemId);
                    if (cons == null) continue;
                }

                // Example: with 3 pooled views and 5 slots to show, views 0 to 2 are reused and 2
                // more are created; with only 2 slots to show, view 2 is deactivated by the loop
                // below.
                var item = activeNum >= guiItems.Count ? CreateItem() : guiItems[activeNum];
                item.gameObject.SetActive(true);
                item.Init(slot, OnItemClick, OnItemLongClick);
                activeNum++;
            }

            for (int i = activeNum; i < guiItems.Count; i++)
            {
                guiItems[i].gameObject.SetActive(false);
            }
        }

        private GuiConsumableSlot CreateItem()
        {
            var newItem = Instantiate(ItemPrefab);
            // Passing false keeps the clone's local layout instead of its world position.
            newItem.transform.SetParent(ItemPrefab.transform.parent, false);
            guiItems.Add(newItem);
            return newItem;
        }

        private void OnItemClick(GuiConsumableSlot item)
        {
            if (OnItemClickCallback != null) OnItemClickCallback(item);
        }

        private void OnItemLongClick(GuiConsumableSlot item)
        {
            if (OnItemLongClickCallback != null) OnItemLongClickCallback(item);
        }
    }
}
