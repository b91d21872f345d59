/*
 * Counts equipment upgrades for an upgrade-equipment achievement. OnInit subscribes to
 * PlayerManager's EquipmentUpgraded event and Uninit unsubscribes. Each upgrade adds one to
 * CurrentAmount when the achievement's targetId is empty or equals the upgraded item's DataId, and
 * the new level is ignored.
 */
using BAT;
using UnityEngine;

namespace BAT.Challenges
{
    public class AchievementUpgradeEquipment : AchievementBase
    {
        public override TypeOfAchievement AchType 
        { 
            get { return TypeOfAchievement.upgradeEquipment; } 
        }

        protected override void OnInit()
        {
            base.OnInit();
            Singleton<PlayerManager>.Instance.EquipmentUpgraded += OnEquipUpgraded;
        }

        void OnEquipUpgraded(Equipment equip, int newLevel)
        {
            if (string.IsNullOrEmpty(achData.targetId) || equip.DataId == achData.targetId)
            {
                CurrentAmount += 1;
            }
        }

        public override void Uninit()
        {
            base.Uninit();
            Singleton<PlayerManager>.Instance.EquipmentUpgraded -= OnEquipUpgraded;
        }
    }
}
