/*
 * Displays one consumable inventory slot and reports presses back to whoever initialised it. Awake
 * wires either a long-press button (short and long clicks) or a plain Button on the same object.
 * Init stores the slot data and callbacks and draws the view. UpdateView fills the icon, texts,
 * price and the player's owned count from the singleton managers, and Subtract lowers the count
 * and redraws.
 */
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BAT
{
    public class GuiConsumableSlot : MonoBehaviour
    {
        public TextMeshProUGUI Title;
        public TextMeshProUGUI Description;
        public TextMeshProUGUI CostText;
        public TextMeshProUGUI AmountText;
        public TextMeshProUGUI YouHaveText;
        public Image Icon;
        public Button SlotButton;

        public GuiLongPressButton LongSlotButton;

        /// <summary>
        /// Because Subtract assigns through this property, sConsSlot has to be a reference type, so
        /// the change lands on the object passed to Init.
        /// </summary>
        public sConsSlot Slot {get; private set;}
        Action<GuiConsumableSlot> onButtonClick;
        Action<GuiConsumableSlot> onLongClick;

        /// <summary>
        /// Catalog entry for the slot's item, refreshed on every UpdateView; the shop reads it when
        /// a purchase fails.
        /// </summary>
        public sShopItem CatalogSlotItem {get; private set;}

        void Awake()
        {
            // A GuiLongPressButton on the same object wins over the Button; only one of them gets
            // listeners.
            LongSlotButton = GetComponent<GuiLongPressButton>();

            if (LongSlotButton != null)
            {
                LongSlotButton.onShortClick.AddListener(OnButtonClick);
                LongSlotButton.onLongClick.AddListener(OnButtonLongClick);
            }
            else
            {
                SlotButton = GetComponent<Button>();
                SlotButton.onClick.AddListener(OnButtonClick);
            }
        }

        public void Init(sConsSlot consSlot, Action<GuiConsumableSlot> clickCallback, Action<GuiConsumableSlot> longClickCallback)
        {
            Slot = consSlot;
            onButtonClick = clickCallback;
            onLongClick = longClickCallback;

            UpdateView();            
        }

        public void UpdateView()
        {
            // An inactive slot is skipped entirely. Since an empty slot deactivates itself in
            // ShowItem, later calls do nothing until something reactivates the object.
            if(!gameObject.activeSelf) return;

            if (Slot.IsEmpty())
            {
                ShowItem(false);
                return;
            }

            ShowItem(true);

            var consumable = Singleton<ConsumablesManager>.Instance.GetConsumable(Slot.itemId);

            Icon.sprite = Singleton<ResourcesManager>.Instance.GetSprite(consumable.dataId, "Consumables/");

            if (Title != null)
            {
                var titleKey = consumable.dataId;
                Title.text = Singleton<LocalizationManager>.Instance.GetTranslation(titleKey);
            }
            if (Description != null)
            {
                var descriptionKey = Singleton<LocalizationManager>.Instance.GetDescriptionTranslation(consumable.dataId);
                Description.text = Singleton<LocalizationManager>.Instance.FormatParamteres(descriptionKey);
            }

            CatalogSlotItem = Singleton<ShopManager>.Instance.GetConsumable(consumable.dataId);
            if (CostText != null)
            {
                if(CatalogSlotItem == null)
                {
                    // Without a catalog entry, a default of one item for 5 soft currency is used.
                    // It is only built when CostText exists, so without that text CatalogSlotItem
                    // keeps the manager's result.
                    CatalogSlotItem = new sShopItem();
                    CatalogSlotItem.dataId = consumable.dataId;
                    CatalogSlotItem.amount = 1;
                    CatalogSlotItem.price.Add(new Backend.CurrencyAmount { currencyId = "soft", amount = 5});
                }
                
                // Only the first price entry is shown.
                CostText.text = CatalogSlotItem.price.First().amount.ToString();
            } 

            if(AmountText != null)
            {
                AmountText.text = "x" + (Slot.amount.ToString());
            }

            if(YouHaveText != null)
            {
                // The owned count comes from the player's first inventory slot with the same item
                // id, or 0 if there is none; for example, an item the player lacks shows the
                // translated prefix followed by ": 0".
                var playerSlot = Singleton<PlayerManager>.Instance.ConsInventory.slots.FirstOrDefault(x => x.itemId == Slot.itemId);
                var amount = playerSlot != null ? playerSlot.amount : 0;

                YouHaveText.text = string.Format("{0}: {1}", Singleton<LocalizationManager>.Instance.GetTranslation("youHave"), amount);
            }
        }

        public void Subtract(int amount)
        {
            Slot.amount -= amount;
            UpdateView();
        }

        protected virtual void ShowItem(bool value)
        {
            // Description and YouHaveText are not toggled here; they follow the object's active
            // state.
            gameObject.SetActive(value);
            if (Icon != null)
                Icon.enabled = value;
            if (Title != null)
                Title.enabled = value;
            if (CostText != null)
                CostText.enabled = value;
            if (AmountText != null)
                AmountText.enabled = value;
        }

        void OnButtonClick()
        {
            if(onButtonClick != null)
                onButtonClick(this);
        }

        void OnButtonLongClick()
        {
            if(onLongClick != null)
                onLongClick(this);
        }
    }
}
