/*
 * Shows one equipment shop slot. A slot with amount zero counts as locked: it disables the button,
 * hides the equipment content and shows a countdown to the next server day in the title. An
 * unlocked slot shows the player's level for that equipment and the owned card count against the
 * cards needed for the next level. OnUpdateView stops any running countdown first, so at most one
 * timer runs per item.
 */
using System.Collections;
using System.Linq;
using BAT.Backend;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT {
    public class GuiEquipShopItem : GuiShopItem {
        public TextMeshProUGUI AmountText;
        public TextMeshProUGUI EquipLevel;
        public GameObject UpgradeMarker;
        public Image AmountImage;
        public Color NormalProgressBar = Color.green;
        public Color FullProgressBar = Color.blue;

        public GameObject EquipContent;

        protected override void OnUpdateView() {
            var isUnlocked = ShopSlot.amount != 0;

            Cached.interactable = isUnlocked;
            EquipContent.SetActive(isUnlocked);

            StopAllCoroutines();

            if (!isUnlocked) {
                StartCoroutine(UpdateQuestsTimer());
                return;
            }

            // With no equipment data only the amount text is cleared; the level, marker and bar
            // keep their previous state.
            var equipment = ItemsManager.Instance.GetEquipment(ShopItem.itemData, 1);
            if (equipment == null) {
                AmountText.text = string.Empty;
                return;
            }

            var equipmentItem = Singleton<PlayerManager>.Instance.EquipmentInventory.Equipments.FirstOrDefault(x => x.DataId == ShopItem.itemData);


            // Equipment the player does not own yet shows as level 1 with 0 cards.
            var equipLevel = 1;
            var amount = 0;
            if(equipmentItem != null) {
                equipLevel = equipmentItem.Slot.level;
                amount = equipmentItem.Slot.amount;
            }

            EquipLevel.text = equipLevel.ToString();

            // Progress is measured against the next level's requirement. For example, 3 owned of 5
            // needed shows 3/5 with the bar at 0.6. With no next level the bar is full and only
            // the count is shown.
            var upgrade = equipment.GetLevelUpgrade(equipLevel + 1);
            if (upgrade != null) {
                AmountText.text = string.Format("{0}/{1}", amount, upgrade.cardsRequired);
                AmountImage.fillAmount = Mathf.Clamp01(amount / (float) upgrade.cardsRequired);
                if(amount >= upgrade.cardsRequired) {
                    UpgradeMarker.SetActive(true);
                    AmountImage.color = FullProgressBar;
                } else {
                    UpgradeMarker.SetActive(false);
                    AmountImage.color = NormalProgressBar;
                }
            } else {
                AmountText.text = amount.ToString();
                UpgradeMarker.SetActive(false);
                AmountImage.fillAmount = 1;
                AmountImage.color = NormalProgressBar;
            }
        }

        /// <summary>
        /// Refreshes every second until stopped. Only hours, minutes and seconds of the gap are
        /// shown, so whole days do not appear.
        /// </summary>
        private IEnumerator UpdateQuestsTimer() {
            while (true) {
                var nextDay = BackendManager.Instance.NextServerDay;
                var current = BackendManager.Instance.CurrentServerTime;
                var delta = nextDay - current;
                Title.text = string.Format("{0:00}:{1:00}:{2:00}", delta.Hours, delta.Minutes, delta.Seconds);
                yield return new WaitForSeconds(1f);
            }
        }
    }
}
