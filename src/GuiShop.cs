/*
 * Drives the shop screen, which splits shop data into four sections of item buttons: equipment,
 * boosters, soft currency and hard currency. Awake collects each section's buttons once and gives
 * each section its own click handler. Every showing and every shop data update then fills those
 * buttons from the data in list order. A click records the button in clicked and opens the
 * matching confirm screen; a hard currency click skips the screen and goes straight to OnConfirm,
 * which picks a purchase routine from the item's itemType. Virtual purchases run through BuyItem,
 * while hard currency goes through ShopManager.BuyForReal and grants currency only in its
 * callback.
 */
using System;
using System.Collections.Generic;

namespace BAT
{
    public class GuiShop : GuiScreen<GuiShop>
    {
        /// <summary>
        /// Selects which coloured booster intro and idle animation the booster confirm screen plays
        /// for a button.
        /// </summary>
        public enum TypeOfBoosterAnimation
        {
            blue,
            green,
            orange,
        }

        public sShop ShopData;
        public UnityEngine.UI.Text TimerText;
        public TypeOfShopItem TargetPage = TypeOfShopItem.equipment;
        /// <summary>
        /// Button of the purchase in progress. Every click handler sets it before any confirm
        /// screen opens, OnConfirm and the Buy methods read it, and only OnCancel clears it.
        /// </summary>
        private GuiShopItem clicked;

        public UnityEngine.GameObject EquipmentModule;
        public UnityEngine.GameObject BoostersModule;
        public UnityEngine.GameObject SoftModule;
        public UnityEngine.GameObject HardModule;
        public GuiShopConfirmScreen ConfirmScreen;
        public GuiShopBoosterConfirmScreen ConfirmBoosterScreen;
        public GuiShopEquipComfirmScreen ConfirmEquipScreen;
        public UnityEngine.UI.ScrollRect ShopContent;

        private GuiShopItem[] guiEquipments;
        private GuiShopItem[] guiBoosters;
        private GuiShopItem[] guiSoftItems;
        private GuiShopItem[] guiHardItems;

        /// <summary>
        /// Every button from all four sections, rebuilt by Init, so a balance change can refresh
        /// all prices in one pass.
        /// </summary>
        List<GuiShopItem> allItems = new List<GuiShopItem>();

        public UnityEngine.GameObject RealPurchaseWaitPopup; public String BuySound;
        /// <summary>
        /// Booster config looked up when a booster button is clicked and granted later by
        /// BuyBooster, so it must stay the same between the click and the confirm.
        /// </summary>
        private BoosterConfigManager.Booster booster;

        protected override void Awake()
        {
            base.Awake();
            // Passing true also collects buttons on inactive objects, so buttons hidden by an
            // empty slot still receive data when a later update fills them.
            guiEquipments = EquipmentModule.GetComponentsInChildren<GuiShopItem>(true);
            guiBoosters = BoostersModule.GetComponentsInChildren<GuiShopItem>(true);
            guiSoftItems = SoftModule.GetComponentsInChildren<GuiShopItem>(true);
            guiHardItems = HardModule.GetComponentsInChildren<GuiShopItem>(true);
            foreach (var item in guiEquipments)
            {
                item.OnItemClick = OnEquipmentButtonClick;
            }
            foreach (var item in guiBoosters)
            {
                item.OnItemClick = OnBoostersButtonClick;
            }
            foreach (var item in guiSoftItems)
            {
                item.OnItemClick = OnSoftButtonClick;
            }
            foreach (var item in guiHardItems)
            {
                item.OnItemClick = OnHardButtonClick;
            }

            // All three subscriptions are removed again in OnSceneLoading.
            MetaShopManager.Instance.DataUpdated += OnShopDataUpdated;
            GameManager.Instance.StartSceneLoadingEH += OnSceneLoading;
            PlayerManager.Instance.BalanceChangedEH += OnBalanceChanged;
        }

        void OnBalanceChanged(IWallet wallet, Backend.CurrencyAmount currency)
        {
            // A hidden shop skips the refresh, since OnShow repopulates every button anyway.
            if (!IsActive)
            {
                return;
            }

            // Refreshing every button recomputes affordability, so prices the player can no longer
            // pay turn red and prices they can pay lose that colour.
            foreach (var item in allItems)
            {
                item.UpdateView();
            }
        }

        private void OnSceneLoading(string sceneName)
        {
            MetaShopManager.Instance.DataUpdated -= OnShopDataUpdated;
            GameManager.Instance.StartSceneLoadingEH -= OnSceneLoading;
            PlayerManager.Instance.BalanceChangedEH -= OnBalanceChanged;
        }

        protected override void OnShow()
        {
            Init(MetaShopManager.Instance.Data);

            // Scrolling to the requested section goes through InvokeAction and comes after Init
            // has filled the buttons.
            this.InvokeAction(SetCurrentPage, -1);
        }

        public void SetCurrentPage()
        {
            // Maps the requested section to a scroll position. Equipment goes to the left edge,
            // boosters and soft currency both go to the middle, and hard currency sets the
            // scrollbar to its end; general and consumable leave the scroll where it is.
            switch (TargetPage)
            {
                case TypeOfShopItem.general:
                    break;
                case TypeOfShopItem.consumable:
                    break;
                case TypeOfShopItem.equipment:
                    ShopContent.horizontalNormalizedPosition = 0;
                    break;
                case TypeOfShopItem.booster:
                    ShopContent.horizontalNormalizedPosition = 0.5f;
                    break;
                case TypeOfShopItem.currencySoft:
                    ShopContent.horizontalNormalizedPosition = 0.5f;
                    break;
                case TypeOfShopItem.currencyHard:
                    ShopContent.horizontalScrollbar.value = 1;
                    break;
                default:
                    break;
            }
            // Resetting here means the next showing opens on equipment unless a caller sets
            // TargetPage again before it.
            TargetPage = TypeOfShopItem.equipment;
        }

        void OnShopDataUpdated(sShop shopData)
        {
            if (!IsActive)
            {
                return;
            }

            Init(shopData);
        }

        private void Init(sShop shopData)
        {
            ShopData = shopData;

            // Clearing first matters because each InitModule call appends its buttons; without it,
            // allItems would grow by one full set per update.
            allItems.Clear();

            InitModule(EquipmentModule, guiEquipments, ShopData.equipments);
            InitModule(BoostersModule, guiBoosters, ShopData.boosters);
            InitModule(SoftModule, guiSoftItems, ShopData.softCurrencies);
            InitModule(HardModule, guiHardItems, ShopData.hardCurrencies);
        }


        /// <summary>
        /// Fills one section. An empty slot list hides the whole section; otherwise button i gets
        /// slot i, and buttons past the end get null, which hides them through the ShopSlot setter.
        /// With 3 slots and 5 buttons, buttons 0 to 2 show slots 0 to 2 and buttons 3 and 4 are
        /// hidden; slots beyond the button count are never shown.
        /// </summary>
        private void InitModule(UnityEngine.GameObject moduleObj, GuiShopItem[] guiItems, List<sShopSlot> shopItems)
        {
            if (shopItems.Count == 0)
            {
                moduleObj.gameObject.SetActive(false);
            }
            else
            {
                moduleObj.gameObject.SetActive(true);
                for (int i = 0; i < guiItems.Length; i++)
                {
                    if (shopItems.Count > i)
                    {
                        guiItems[i].ShopSlot = shopItems[i];
                    }
                    else
                    {
                        guiItems[i].ShopSlot = null;
                    }
                }
            }

            // All buttons of the section join allItems, including those in a hidden section.
            allItems.AddRange(guiItems);
        }

        private void OnEquipmentButtonClick(GuiShopItem item)
        {
            clicked = item;
            ConfirmEquipScreen.Show(clicked, OnConfirm, OnCancel);

            AnalyticsWrapper.GuiEvent(item.name);
        }
        private void OnBoostersButtonClick(GuiShopItem item)
        {
            clicked = item;

            // The booster is looked up by the item's dataId and kept in a field for BuyBooster.
            booster = BoosterConfigManager.Instance.GetBooster(item.ShopItem.dataId);
            ConfirmBoosterScreen.Show(clicked, booster, OnConfirm, OnCancel);

            AnalyticsWrapper.GuiEvent(item.name);

            // The BuyBooster soft tutorial step is finished when the confirm screen opens, before
            // any purchase is made.
            Tutorial.TutorialManager.Instance.FinishSoftStep(Tutorial.TypeOfSoftTutStep.BuyBooster);
        }
        private void OnSoftButtonClick(GuiShopItem item)
        {
            clicked = item;
            ShowConfirm();
        }
        private void ShowConfirm()
        {
            ConfirmScreen.Show(clicked, OnConfirm, OnCancel);
        }
        void OnCancel()
        {
            clicked = null;
        }
        private void OnHardButtonClick(GuiShopItem item)
        {
            clicked = item;
            // Hard currency items skip the confirm screen and start the real-money purchase at
            // once.
            OnConfirm();
        }
        private void OnConsumablesButtonClick(GuiShopItem item)
        {
            clicked = item;
            BuyItem(BuyConsumable);
        }


        private void OnConfirm()
        {
            TypeOfShopItem sectionType;
            // If itemType names no TypeOfShopItem value, nothing is bought. The general type has
            // no case either, so it also buys nothing.
            bool isParsed = clicked.ShopItem.itemType.TryParseToEnum<TypeOfShopItem>(out sectionType, true);
            if (!isParsed)
            {
                return;
            }
            switch (sectionType)
            {
                case TypeOfShopItem.equipment:
                    BuyItem(BuyEquipment);
                    break;
                case TypeOfShopItem.booster:
                    BuyItem(BuyBooster);
                    break;
                case TypeOfShopItem.currencySoft:
                    BuyItem(BuySoft);
                    break;
                case TypeOfShopItem.currencyHard:
                    BuyHard();
                    break;
                case TypeOfShopItem.consumable:
                    BuyItem(BuyConsumable);
                    break;
            }
        }

        private void BuyHard()
        {
            var item = clicked.ShopItem;
            // The currency is not granted here but in OnBuyCallback, once the real purchase
            // reports back.
            ShopManager.Instance.BuyForReal(item, OnBuyCallback);
        }

        void OnBuyCallback(bool result, string itemId)
        {
            // A failed purchase grants nothing.
            if (!result)
            {
                return;
            }
            // The item is looked up again from the returned id, so the grant does not depend on
            // clicked.
            sShopItem shopItem = ShopManager.Instance.GetShopItem(itemId);

            PlayerManager.Instance.AddCurrencyAmount(shopItem.itemData, shopItem.amount, shopItem.dataId, "menu_IAP");
        }

        void BuyConsumable()
        {
            var item = clicked.ShopItem;
            PlayerManager.Instance.AddConsumable(item.dataId, item.amount, "menu_IAP");
            // Refreshes the button so its shown amounts and price colour match the new state.
            clicked.UpdateView();
        }

        void BuySoft()
        {
            var item = clicked.ShopItem;
            PlayerManager.Instance.AddCurrencyAmount(item.itemData, item.amount, item.dataId, "menu_IAP");
        }
        void BuyBooster()
        {
            // Grants the booster chosen at click time, then plays its opening on the booster
            // confirm screen, which is still open.
            PlayerManager.Instance.ReceiveBooster(booster, true);
            ConfirmBoosterScreen.OpenBooster(booster);

            GuiMenuManager.Instance.CheckEquipMarker();
        }
        private void BuyEquipment()
        {
            var item = clicked.ShopItem;
            // Takes the bought amount off the slot's stock. UpdateView then shows the new stock,
            // which appears blank once it reaches 0.
            clicked.ShopSlot.amount -= item.amount;

            PlayerManager.Instance.AddEquipment(item.dataId, item.amount);
            clicked.UpdateView();

            GuiMenuManager.Instance.CheckEquipMarker();
        }

        /// <summary>
        /// Every virtual purchase calls BuyForVirtural with the clicked item, then grants it
        /// through buyAction, then plays BuySound. No result is checked between the first two
        /// steps.
        /// </summary>
        private void BuyItem(Action buyAction)
        {
            ShopManager.Instance.BuyForVirtural(PlayerManager.Instance, clicked.ShopItem);
            buyAction();
            GameSoundManager.Instance.PlayClip(BuySound, TypeOfSound.ui);
        }

        void OnDisable()
        {
            // Hiding the shop also hides the generic and booster confirm screens.
            ConfirmScreen.gameObject.SetActive(false);
            ConfirmBoosterScreen.gameObject.SetActive(false);
        }
    }
}
