using UnityEngine;

namespace BAT.Challenges
{
    public class UseCharacterQuest : BaseQuest
    {
        protected override void OnInit()
        {
            base.OnInit();
            GameManager.Instance.MissionFinished += OnMissionFinished;
        }

        /// <summary>
        /// arg1 is the win flag. A win counts if the current squad includes the target character,
        /// or for any squad if no target is set.
        /// </summary>
        void OnMissionFinished(bool arg1, sTotalReward arg2)
        {
            if (DailyQuestData == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(DailyQuestData.targetId) || PlayerManager.Instance.Command.Exists(x => x.charId == DailyQuestData.targetId))
            {
                if (arg1) // only win
                {
                    CurrentAmount++;
                }
            }
        }

        public override void Uninit()
        {
            base.Uninit();
            GameManager.Instance.MissionFinished -= OnMissionFinished;
        }
    }
}
