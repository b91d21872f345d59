/*
 * Shows an equipment icon on a clickable slot and passes each click to one callback, with the slot
 * itself as the argument. Assigning ConnectedGuiSlot copies that slot's current icon sprite and
 * turns the icon on. Assigning null hides the icon.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiActiveSlot : AutocachedBehaviour<Button>
    {
        public Image EquipIcon;
        public Image Lock;
        public TextMeshProUGUI LockLevel;

        public string SlotId;

        public Action<GuiActiveSlot> ButtonClick;

        public Image NewMark;

        private GuiEquipSlot connectedGuiSlot;

        public GuiEquipSlot ConnectedGuiSlot
        {
            get { return connectedGuiSlot; }
            set
            {
                connectedGuiSlot = value;
                if (connectedGuiSlot != null)
                {
                    EquipIcon.enabled = true;
                    EquipIcon.sprite = connectedGuiSlot.ItemIcon.sprite;

                }
                else
                {
                    EquipIcon.enabled = false;

                }
            }
        }

        void Awake()
        {
            // The listener is added once in Awake. ButtonClick can be reassigned at any time
            // without registering again.
            Cached.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            // ButtonClick may be unassigned, and then a click does nothing.
            if (ButtonClick != null)
            {
                ButtonClick(this);
            }
        }
    }
}
