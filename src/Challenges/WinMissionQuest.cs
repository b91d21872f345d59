/*
 * Counts won missions for a daily quest, optionally only those of one mission type, from OnInit
 * until Uninit unhooks MissionFinished.
 */
using UnityEngine;

namespace BAT.Challenges
{
    public class WinMissionQuest : BaseQuest
    {
        protected override void OnInit()
        {
            base.OnInit();
            GameManager.Instance.MissionFinished += OnMissionFinished;
        }

        void OnMissionFinished(bool isWin, sTotalReward reward)
        {
            if (!isWin)
            {
                return;
            }

            string missionType = sData.targetId;
            // targetId holds a mission type name here and must equal the MissionType enum's
            // ToString exactly. An empty value accepts every type.
            if (string.IsNullOrEmpty(missionType) || missionType == GameManager.Instance.Mission.MissionType.ToString())
            {
                CurrentAmount++;
            }
        }

        public override void Uninit()
        {
            base.Uninit();
            GameManager.Instance.MissionFinished -= OnMissionFinished;
        }
    }
}
