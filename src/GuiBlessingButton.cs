/*
 * Shows one blessing as a button. Init fills the cost, title and description from the shop item
 * and the localized texts for the blessing's data id. A click only forwards this button to the
 * owner's callback and does not buy anything here. After a successful purchase the owner calls
 * ActiveView, which hides the cost, shows the active mark and disables the button.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiBlessingButton : AutocachedBehaviour<Button>
    {

        public TextMeshProUGUI CostText;
        public TextMeshProUGUI DescriptionText;
        public TextMeshProUGUI TitleText;
        public GameObject ActiveMark;
        public sMagicItem Blessing;
        public sShopItem BlessingShopItem;

        private Action<GuiBlessingButton> clickCallback;

        void Awake()
        {
            Cached.onClick.AddListener(Buy);
        }

        public void Init(sMagicItem blessing, Action<GuiBlessingButton> callback)
        {
            Blessing = blessing;
            BlessingShopItem = Singleton<ShopManager>.Instance.GetShopItem(Blessing.dataId);
            clickCallback = callback;

            // Only the first price entry is shown.
            var price = BlessingShopItem.price.FirstOrDefault();
            CostText.text = price.amount.ToString();
            TitleText.text = Singleton<LocalizationManager>.Instance.GetTranslation(Blessing.dataId);
            DescriptionText.text = Singleton<LocalizationManager>.Instance.GetDescriptionTranslation(Blessing.dataId);

            ActiveMark.SetActive(false);
            // Shows the cost container again, the one that ActiveView hides.
            CostText.transform.parent.gameObject.SetActive(true);

        }

        public void ActiveView()
        {
            CostText.transform.parent.gameObject.SetActive(false);
            ActiveMark.SetActive(true);
            Cached.interactable = false;
        }

        private void Buy()
        {

            if (clickCallback != null) clickCallback(this);
        }
    }
}
