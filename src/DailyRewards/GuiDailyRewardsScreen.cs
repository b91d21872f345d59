/*
 * Popup that shows the current seven-day block of the daily reward streak. If today's reward is
 * already taken, Awake removes this component at once; otherwise it collects the child day cells,
 * wires the close buttons and shows itself. OnShow fills the cells from DailyRewardsManager. Any
 * close button grants the reward through RewardPlayer before hiding, and OnHide then destroys the
 * component, so each instance is used only once.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using BAT.Crypto;
using BAT.Tutorial;

namespace BAT.DailyRewards
{
    public class GuiDailyRewardsScreen : GuiScreen<GuiDailyRewardsScreen>
    {
        public Sprite UnknownSprite;
        public Sprite SoftSprite;
        public Sprite HardSprite;

        public List<Button> CloseButtons = new List<Button>();

        private readonly List<GuiDailyReward> _marks = new List<GuiDailyReward>();

        private bool _isInited = false;

        protected override void Awake()
        {
            base.Awake();
            // Destroy(this) removes only this component, not its GameObject, and the return keeps
            // Show from running.
            if (Singleton<DailyRewardsManager>.Instance.IsRewardedToday())
            {
                Destroy(this);
                return;
            }

            // Includes inactive children. Cells follow hierarchy order, and a cell's index is its
            // day within the seven-day block.
            _marks.AddRange(GetComponentsInChildren<GuiDailyReward>(true));

            foreach (var button in CloseButtons)
            {
                button.onClick.AddListener(OnCloseButton);
            }

            Show();
        }

        /// <summary>
        /// Every close button claims the reward, so closing the popup is the same as collecting.
        /// </summary>
        private void OnCloseButton()
        {
            Singleton<DailyRewardsManager>.Instance.RewardPlayer();
            Hide();
        }

        /// <summary>
        /// Example: currentDay 9 gives dayOfSequence 2 and minDay 7. Cells 0 and 1 show days 7 and
        /// 8 as claimed, cell 2 shows day 9 with its amount, and cells 3 to 6 show the unknown
        /// sprite. Calling DayReward rolls and saves a reward for any earlier day that lacks one.
        /// </summary>
        protected override void OnShow()
        {
            string dayStr = Singleton<LocalizationManager>.Instance.GetTranslation("day");
            int currentDay = Singleton<DailyRewardsManager>.Instance.GetCurrentDay();
            int dayOfSequence = currentDay % 7;
            int minDay = currentDay - dayOfSequence;

            for (int i = 0; i < _marks.Count; i++)
            {
                var mark = _marks[i];
                mark.DayTitle.text = string.Format("{0} {1}", dayStr, i + 1);

                if (i < dayOfSequence)
                {

                    var rewardData = Singleton<DailyRewardsManager>.Instance
                        .DayReward(day: minDay + i, currentDay: currentDay);
                    mark.Icon.sprite = GetRewardIcon(rewardData);
                    mark.Amount.text = string.Empty;
                    mark.Rewarded.SetActive(true);
                }
                else if (i == dayOfSequence)
                {
                    var rewardData = Singleton<DailyRewardsManager>.Instance
                        .DayReward(minDay + i, currentDay);
                    mark.Icon.sprite = GetRewardIcon(rewardData);
                    mark.Amount.text = GetRewardAmount(rewardData);
                    mark.Rewarded.SetActive(false);
                }
                else
                {
                    mark.Rewarded.SetActive(false);
                    mark.Icon.sprite = UnknownSprite;
                    mark.Amount.text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Hard, consumable and equipment rewards get their own icons, and every other type, soft
        /// included, falls back to SoftSprite. An equipment icon depends on the main character's
        /// class.
        /// </summary>
        public Sprite GetRewardIcon(sRewardItem item)
        {
            TypeOfReward type = item.rewardType.ParseToEnum<TypeOfReward>();
            switch (type)
            {
                case TypeOfReward.hard: return HardSprite;
                case TypeOfReward.consumable: return Singleton<ResourcesManager>.Instance.GetSprite(item.item);
                case TypeOfReward.equipment: return Singleton<ResourcesManager>.Instance.GetEquipSprite(item.item, Singleton<PlayerManager>.Instance.MainCharacter.charClass);
                default: return SoftSprite;
            }
        }
        /// <summary>
        /// Consumables and equipment are shown as a count, such as "x3"; currency amounts are
        /// formatted by ToPowerString.
        /// </summary>
        public string GetRewardAmount(sRewardItem item)
        {
            if (item.rewardType == TypeOfReward.consumable.ToString() || item.rewardType == TypeOfReward.equipment.ToString())
            {
                return string.Format("x{0}", item.quantity);
            }
            else
            {
                return item.quantity.ToPowerString();
            }
        }


        protected override void OnHide()
        {
            base.OnHide();
            Destroy(this);
        }
    }
}
