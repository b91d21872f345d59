/*
 * Counts equipment upgrades for a daily quest, adding one per EquipmentUpgraded event whatever the
 * new level is.
 */
using UnityEngine;

namespace BAT.Challenges
{
    public class UpgradeEquipmentQuest : BaseQuest
    {
        protected override void OnInit()
        {
            base.OnInit();
            PlayerManager.Instance.EquipmentUpgraded += OnEquipUpgraded;
        }

        void OnEquipUpgraded(Equipment equip, int newLevel)
        {
            // The target is read from the player's saved entry. An empty targetId accepts any
            // equipment.
            if (string.IsNullOrEmpty(sPlayerData.targetId) || equip.DataId == sPlayerData.targetId)
            {
                CurrentAmount++;
            }
        }

        public override void Uninit()
        {
            base.Uninit();
            PlayerManager.Instance.EquipmentUpgraded -= OnEquipUpgraded;
        }
    }
}
