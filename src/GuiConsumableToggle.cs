/*
 * Opens and closes the consumable inventory panel with a toggle. The toggle is interactable only
 * while the current combat character is on the player field.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiConsumableToggle : AutocachedBehaviour<Toggle, Image>
    {
        public GameObject ConsumableInventory;

        private void Start()
        {
            Cached1.onValueChanged.AddListener(OnClick);
            Singleton<CombatManager>.Instance.CurrentChanged += OnCurrentChanged;
        }

        private void OnCurrentChanged(BattleCharacter character)
        {
            Cached1.interactable = character.Field == Singleton<CombatManager>.Instance.PlayerField;
        }

        private void OnClick(bool value)
        {
            this.ConsumableInventory.gameObject.SetActive(value);
        }
    }
}
