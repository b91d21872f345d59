/*
 * Holds scene references to the control panel's toggles, buttons and marker images, and defines no
 * behaviour beyond what GuiScreen provides.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiControlPanel : GuiScreen<GuiControlPanel>
    {
        public Toggle MissionsToggle;
        public Toggle CharacterToggle;
        public Toggle AbilitiesToggle;
        public Toggle ShopToggle;
        public Button SettingsButton;
        public Button CallButton;
        public Button AchievementsButton;
        public Button QuestItemsButton;

        public Image ChallengeMark;
        public Image EquipMark;
        public Image AbilitiesMark;
    }
}
