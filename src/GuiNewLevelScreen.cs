/*
 * Fills the level-up screen for the main character when it is shown: a level caption, the stat
 * gains over the previous level and one loot row per reward. Stat gains come from comparing
 * normalized character data at this level and the one before. Rewards come from the level's reward
 * list plus the changes in equip slots, max life energy and spell points. Each reward row is a
 * copy of a template row placed under the same parent. Continue either finishes certain tutorial
 * steps or loads the menu scene.
 */
using BAT.Tutorial;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiNewLevelScreen : GuiScreen<GuiNewLevelScreen>
    {
        public int ParametersOffest = 55;
        public Button ContinueButton;
        public TextMeshProUGUI LevelText;
        public RectTransform PowerParameter;
        public RectTransform SpeedParameter;
        public RectTransform ToughnessParameter;

        private GuiWinLootItem _itemPrefab;
        public Sprite SoftSprite;
        public Sprite HardSprite;
        public Sprite SlotSprite;
        public Sprite SpellPointSprite;
        public Sprite LifeEnergySprite;

        public Color PlusColor = Color.green;

        /// <summary>
        /// Every row that SetReward creates is appended here.
        /// </summary>
        private readonly List<GuiWinLootItem> guiItems = new List<GuiWinLootItem>();

        /// <summary>
        /// The template row is the first GuiWinLootItem among the children, inactive ones included.
        /// It is looked up once and then cached.
        /// </summary>
        private GuiWinLootItem itemPrefab
        {
            get
            {
                if (_itemPrefab == null)
                {
                    _itemPrefab = GetComponentInChildren<GuiWinLootItem>(true);
                }
                return _itemPrefab;
            }
        }


        protected override void Awake()
        {
            base.Awake();
            ContinueButton.onClick.AddListener(OnContinue);
        }

        protected override void OnShow()
        {
            base.OnShow();

            // SetParameters and SetReward both compare this level with level-1, so the screen
            // shows gains rather than totals.
            int level = PlayerManager.Instance.CurrentLevel;
            LevelText.text = string.Format("{0} {1}", "level", level);

            string charactId = PlayerManager.Instance.MainCharacter.dataId;
            SetParameters(level, charactId);
            SetReward(level, charactId);

            EnableBlur();
        }



        private void SetReward(int level, string charactId)
        {
            sLevelReward levelReward = PlayerLevelsManager.Instance.GetLevelReward(level);
            sLevelReward prevLevelReward = PlayerLevelsManager.Instance.GetLevelReward(level-1);
            sCharacter mainChar = PlayerManager.Instance.MainCharacter;


            foreach (sRewardItem reward in levelReward.reward)
            {
                TypeOfReward type;
                // Reward types that do not parse into TypeOfReward are skipped.
                if (StringExt.TryParseToEnum(reward.rewardType, out type, true) == false)
                {
                    continue;
                }
                Sprite sprite = null;
                string text = null;
                switch (type)
                {
                    case TypeOfReward.soft:
                        {
                            sprite = SoftSprite;
                            text = string.Format("+{0}", reward.quantity);
                        }
                        break;
                    case TypeOfReward.hard:
                        {
                            sprite = HardSprite;
                            text = string.Format("+{0}", reward.quantity);
                        }
                        break;
                    case TypeOfReward.energy:
                        {
                            sprite = LifeEnergySprite;
                            text = string.Format("+{0}", reward.quantity);
                        }
                        break;
                    case TypeOfReward.consumable:
                        {
                            sprite = ResourcesManager.Instance.GetSprite(reward.item, null);
                            text = string.Format("x{0}", reward.quantity);
                        }
                        break;
                    case TypeOfReward.equipment:
                        {
                            // Equipment icons depend on the main character's class. Quest items
                            // use the same lookup with an empty class.
                            sprite = ResourcesManager.Instance.GetEquipSprite(reward.item, mainChar.charClass);
                            text = string.Format("x{0}", reward.quantity);
                        }
                        break;
                    case TypeOfReward.questItem:
                        {
                            sprite = ResourcesManager.Instance.GetEquipSprite(reward.item, string.Empty);
                            text = string.Format("x{0}", reward.quantity);
                        }
                        break;
                    // Experience gets no row: its sprite and text stay null, and the check below
                    // skips it.
                    case TypeOfReward.exp:
                        break;
                }
                if (sprite == null || text == null)
                {
                    continue;
                }
                // Each accepted reward clones the template under the template's parent and is
                // recorded in guiItems.
                GuiWinLootItem guiItem = itemPrefab.GetInstanceSameParent<GuiWinLootItem>(true);
                guiItem.Icon.sprite = sprite;
                guiItem.AmountText.text = text;
                guiItems.Add(guiItem);
            }

            // These three values are read per level and only the difference is shown. For example,
            // 4 slots at this level and 3 at the previous one give a +1 row, and a difference of 0
            // gives no row.
            int equipSlots = levelReward.equipSlots - prevLevelReward.equipSlots;
            int energy = levelReward.maxLifeEnergy - prevLevelReward.maxLifeEnergy;
            int spellPoints = levelReward.spellPoints - prevLevelReward.spellPoints;
            if (equipSlots != 0)
            {
                GuiWinLootItem guiItem = itemPrefab.GetInstanceSameParent<GuiWinLootItem>(true);
                guiItem.Icon.sprite = SlotSprite;
                guiItem.AmountText.text = string.Format("+{0}", equipSlots);
                guiItems.Add(guiItem);
            }
            if (energy != 0)
            {
                GuiWinLootItem guiItem = itemPrefab.GetInstanceSameParent<GuiWinLootItem>(true);
                guiItem.Icon.sprite = LifeEnergySprite;
                guiItem.AmountText.text = string.Format("+{0}", energy);
                guiItems.Add(guiItem);
            }
            if (spellPoints != 0)
            {
                GuiWinLootItem guiItem = itemPrefab.GetInstanceSameParent<GuiWinLootItem>(true);
                guiItem.Icon.sprite = SpellPointSprite;
                // Only the spell point icon is resized to the sprite's native size.
                guiItem.Icon.SetNativeSize();
                guiItem.AmountText.text = string.Format("+{0}", spellPoints);
                guiItems.Add(guiItem);
            }
        }

        private void SetParameters(int level, string charactId)
        {
            // These are normalized stats at this level and the previous one, and only their
            // differences reach the screen.
            sCharacter curr = CharacterManager.Instance.GetNormalized(charactId, level);
            sCharacter prev = CharacterManager.Instance.GetNormalized(charactId, level-1);
            float power = curr.Power - prev.Power;
            int speed = curr.initiative - prev.initiative;
            float toughness = curr.Toughness - prev.Toughness;
            
            // Float gains under 0.001 in size count as zero and hide their row. For example, power
            // 11.0 then 12.5 gives a row showing the translated "power", then +1.5 formatted by
            // LocalizationManager.FormatFloat, in PlusColor.
            if (Mathf.Abs(power) < 0.001f)
            {
                PowerParameter.gameObject.SetActive(false);
            }
            else
            {                
                string powText = "+" + LocalizationManager.FormatFloat(power);
                string powerValue = string.Format("{0}: {1}", 
                    LocalizationManager.Instance.GetTranslation("power"), powText.ToStringColorize(PlusColor));
                CalculateParametersSize(PowerParameter, powerValue);
            }

            // Speed is an integer, so it is compared with zero exactly.
            if (speed == 0)
            {
                SpeedParameter.gameObject.SetActive(false);
            }
            else
            {
                string spdText = "+" + speed; 
                string speedValue = string.Format("{0}: {1}", 
                    LocalizationManager.Instance.GetTranslation("speed"), spdText.ToStringColorize(PlusColor));
                CalculateParametersSize(SpeedParameter, speedValue);
            }

            if (Mathf.Abs(toughness) < 0.001f)
            {
                ToughnessParameter.gameObject.SetActive(false);
            }
            else
            {
                string tghText = "+" + LocalizationManager.FormatFloat(toughness);
                string toughnessValue = string.Format("{0}: {1}", 
                    LocalizationManager.Instance.GetTranslation("toughness"), tghText.ToStringColorize(PlusColor));
                CalculateParametersSize(ToughnessParameter, toughnessValue);
            }
        }

        private void OnContinue()
        {
            if (!TutorialManager.Instance.IsHardFinished)
            {
                string stepId = TutorialManager.Instance.CurrentStep.StepData.dataId;
                // During the tutorial, Continue finishes only these four steps. In any tutorial
                // step it returns without loading a scene.
                if (stepId == "spellPointHint"
                    || stepId == "phase1End" 
                    || stepId == "phase2End"
                    || stepId == "phase3End")
                {
                    TutorialManager.Instance.FinishStep(stepId);
                }
                return;
            }

            const string SCENE_NAME = "menuScene";
            GameManager.Instance.LoadScene(SCENE_NAME);

        }

        private void CalculateParametersSize(RectTransform parameterTr, string text)
        {
            // This re-enables a row that an earlier show hid because its gain was zero.
            parameterTr.gameObject.SetActive(true);
            TextMeshProUGUI tmPro = parameterTr.GetComponentInChildren<TextMeshProUGUI>();
            tmPro.text = text;
            
            // The row width is the text's preferred width plus ParametersOffest, resized with the
            // current anchors. For example, 140 + 55 gives 195.
            parameterTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, tmPro.preferredWidth + ParametersOffest);
        }
    }
}
