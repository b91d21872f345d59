/*
 * Builds a shop stock from every consumable id the ConsumablesManager returns, 99 of each, and
 * hands it to a slot grid. A slot click records that slot and opens the confirm popup. Buying goes
 * through PlayerManager, and on success the shown stock drops by one. When the player cannot pay,
 * the reaction depends on the current scene.
 */
using System.Linq;
using UnityEngine;

namespace BAT
{
    public class GuiConsumableShop : MonoBehaviour
    {
        public GuiConsumableInvetory ShopInventory;

        sConsumableInventory sShopInventory = new sConsumableInventory();
        GuiConsumableSlot SelectedGuiSlot;

        public GuiConsumableInfo ConfirmPopup;

        void Start()
        {
            sShopInventory = new sConsumableInventory();
            var ids = Singleton<ConsumablesManager>.Instance.GetAllIds();
            foreach(var id in ids)
            {
                sShopInventory.slots.Add(new sConsSlot() { itemId = id, amount = 99});
            }
            Init(sShopInventory);
        }

        public void Init(sConsumableInventory shopInventory)
        {
            // The null long-click callback means long presses on shop slots do nothing.
            ShopInventory.Init(shopInventory, OnShopSlotClick, null);
            
            Deselect();
        }
        
        void OnShopSlotClick(GuiConsumableSlot guiSlot)
        {
            // SelectedGuiSlot must stay set until the popup's buy callback runs, because
            // OnBuyClick reads its item id and price.
            SelectedGuiSlot = guiSlot;
            ConfirmPopup.Show(guiSlot, OnCloseConfirm, OnBuyClick);
        }

        void OnCloseConfirm()
        {           
            Deselect();
        }
        
        void OnBuyClick()
        {
            var isSuccess = Singleton<PlayerManager>.Instance.BuyConsumable(SelectedGuiSlot.Slot.itemId);

            if(!isSuccess)
            {
                var sceneId = Singleton<GameManager>.Instance.CurrentScene;
                // Inside a mission, a currency pack sized to the first price entry is offered;
                // anywhere else the menu popup gets only the currency id.
                if (sceneId == "missionScene")
                {
                    sShopItem currencyPack = Singleton<ShopManager>.Instance.GetRequiredCurrencyPack(
                        Singleton<PlayerManager>.Instance,
                        SelectedGuiSlot.CatalogSlotItem.price.First());
                    Singleton<GuiNoMoneyPopup>.Instance.Show(currencyPack);
                }
                else
                {
                    var price = SelectedGuiSlot.CatalogSlotItem.price.First();

                    Singleton<GuiNoMoneyMenuPopup>.Instance.Show(price.currencyId, null);
                }
            }
            else
            {
                ConfirmPopup.Hide();
                // Subtract lowers the shop slot's amount and redraws it; at zero the slot hides
                // itself and the selection is cleared.
                SelectedGuiSlot.Subtract(1);
                if (SelectedGuiSlot.Slot.IsEmpty())
                    Deselect();
            } 
        }
        
        void Deselect()
        {
            SelectedGuiSlot = null;
        }
    }
}
