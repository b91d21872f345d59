/*
 * Equipment variant of the confirm popup. It overrides OnShow to show the item's name, description
 * and stat rows for the equipment at the player's current level. Each stat row appears only when
 * its value is nonzero, and fractional stats are shown as whole numbers after being multiplied by
 * 100 and rounded up.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;

namespace BAT
{
    public class GuiShopEquipComfirmScreen : GuiShopConfirmScreen
    {
        public GuiTextParameter Damage;
        public GuiTextParameter Accuracy;
        public GuiTextParameter CritHitChance;
        public GuiTextParameter CritHitDamage;
        public GuiTextParameter StunChance;
        public GuiTextParameter Defence;
        public GuiTextParameter Dodge;
        public GuiTextParameter Health;
        public GuiTextParameter Resist;

        public TextMeshProUGUI DescriptionText;
        public TextMeshProUGUI EquipSpecialText;
        /// <summary>
        /// Floats whose absolute value is not above this count as zero and hide their row.
        /// </summary>
        const float EPSILON = 0.0001f;

        protected override void OnShow(GuiShopItem item)
        {
            var mainCharacter = PlayerManager.Instance.MainCharacter;

            string equipId = item.ShopItem.dataId;
            // Equipment the player does not own yet is described at level 1; owned equipment uses
            // the level of the first inventory entry with the same dataId.
            int equipLevel = 1;
            var foundEquip = PlayerManager.Instance.EquipmentInventory.Equipments.FirstOrDefault(x => x.DataId == equipId);
            if (foundEquip != null)
            {
                equipLevel = foundEquip.Slot.level;
            }

            var equip = ItemsManager.Instance.GetEquipment(equipId, equipLevel);
            
            // The weapon flag picks between weapon and non-weapon wording for the name and
            // description.
            bool isWeapon = equip.IsWeapon();

            TitleText.text = LocalizationManager.Instance.GetEquipName(item.ShopItem.dataId, mainCharacter.charClass, isWeapon);
            DescriptionText.text = LocalizationManager.Instance.GetEquipDesctiption(equipId, mainCharacter.charClass, isWeapon);

            // The special text appears when either the onHit or the onStrike list has entries; a
            // null list and an empty list are treated alike.
            if ((equip.onHit != null && equip.onHit.Count > 0) ||
                (equip.onStrike != null && equip.onStrike.Count > 0))
            {
                EquipSpecialText.gameObject.SetActive(true);
                EquipSpecialText.text = LocalizationManager.Instance.GetParametersTranslation(equip.dataId);
            }
            else
            {
                EquipSpecialText.gameObject.SetActive(false);
            }
            var positiveColor = LocalizationManager.Instance.PositiveColor;
            var negativeColor = LocalizationManager.Instance.NegativeColor;

            // Damage shows when either bound is nonzero, formatted as min-max, so 3 and 7 give
            // "3-7".
            if (equip.damage.maxDmg != 0 || equip.damage.minDmg != 0)
            {
                Damage.gameObject.SetActive(true);
                Damage.ParameterValue.text = string.Format("{0}-{1}", equip.damage.minDmg, equip.damage.maxDmg);
            }
            else
            {
                Damage.gameObject.SetActive(false);
            }

            if (Math.Abs(equip.attack.accuracy) > EPSILON)
            {
                Accuracy.gameObject.SetActive(true);
                // An accuracy of 0.155 becomes 15.5 and rounds up to "16". Accuracy and dodge get
                // no percent sign.
                Accuracy.ParameterValue.text = string.Format("{0}", Mathf.CeilToInt((equip.attack.accuracy * 100f)));
            }
            else
            {
                Accuracy.gameObject.SetActive(false);
            }

            if (Math.Abs(equip.critical.critHitChance) > EPSILON)
            {
                CritHitChance.gameObject.SetActive(true);
                // A chance of 0.25 shows as "25%".
                CritHitChance.ParameterValue.text = string.Format("{0}%", Mathf.CeilToInt((equip.critical.critHitChance * 100f)));
            }
            else
            {
                CritHitChance.gameObject.SetActive(false);
            }

            if (Math.Abs(equip.critical.critHitDamage) > EPSILON)
            {
                CritHitDamage.gameObject.SetActive(true);
                CritHitDamage.ParameterValue.text = string.Format("{0}%", Mathf.CeilToInt((equip.critical.critHitDamage * 100f)));
            }
            else
            {
                CritHitDamage.gameObject.SetActive(false);
            }

            if (Math.Abs(equip.attack.stunChance) > EPSILON)
            {
                StunChance.gameObject.SetActive(true);
                StunChance.ParameterValue.text = string.Format("{0}%", Mathf.CeilToInt((equip.attack.stunChance * 100f)));
            }
            else
            {
                StunChance.gameObject.SetActive(false);
            }

            if (Math.Abs(equip.health.healthMax) > EPSILON)
            {
                Health.gameObject.SetActive(true);
                // Health is shown as it is, without the scaling by 100.
                Health.ParameterValue.text = equip.health.healthMax.ToString();
            }
            else
            {
                Health.gameObject.SetActive(false);
            }

            // Defence points are compared with 0 exactly, not with EPSILON.
            if (equip.defense.defensePoints != 0)
            {
                Defence.gameObject.SetActive(true);
                Defence.ParameterValue.text = string.Format("{0}", equip.defense.defensePoints);
            }
            else
            {
                Defence.gameObject.SetActive(false);
            }

            if (Math.Abs(equip.defense.dodgeChance) > EPSILON)
            {
                Dodge.gameObject.SetActive(true);
                Dodge.ParameterValue.text = string.Format("{0}", Mathf.CeilToInt((equip.defense.dodgeChance * 100f)));
            }
            else
            {
                Dodge.gameObject.SetActive(false);
            }

            if (Math.Abs(equip.defense.resist) > EPSILON)
            {
                Resist.gameObject.SetActive(true);
                Resist.ParameterValue.text = string.Format("{0}%", Mathf.CeilToInt((equip.defense.resist * 100f)));
            }
            else
            {
                Resist.gameObject.SetActive(false);
            }
        }

        private string ToColorString(int value)
        {
            if (value == 0)
            {
                return string.Empty;
            }

            if (value > 0)
            {
                return "(" + ("+" + value).ToStringColorize(UnityEngine.Color.green) + ")";
            }
            return "(" + value.ToString().ToStringColorize(UnityEngine.Color.red) + ")";
        }
    }
}
