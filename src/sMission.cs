using System;
using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// A mission: its modules in order, the party layout, the cost in energy and the rewards
    /// for a win. HP and DMG are filled in at run time from the party's averages.
    /// </summary>
    [Serializable]
    public class sMission : ISData
    {
        public string missionId;
        public string missionType;
        public string location;
        public int locationIndex;
        public int energyCost;
        public List<sModuleInfo> modules = new List<sModuleInfo>();
        public sPartyComposion party = new sPartyComposion();
        public int HP;
        public int DMG;
        public float enemyDodgeCoef = 1f;
        public List<sRewardItem> reward = new List<sRewardItem>();
        public string descriptionIcon;
        public List<sPrerequisite> prerequisites = new List<sPrerequisite>();

        public bool IsCompleted
        {
            get { return PlayerManager.Instance.IsMissionCompleted(missionId); }
        }
    }
}
