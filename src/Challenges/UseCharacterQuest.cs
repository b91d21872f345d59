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
        /// A win counts if the current squad includes the target character,
        /// or for any squad if no target is set.
        /// </summary>
        void OnMissionFinished(bool isWin, sTotalReward reward)
        {
            if (DailyQuestData == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(DailyQuestData.targetId) || PlayerManager.Instance.Command.Exists(x => x.charId == DailyQuestData.targetId))
            {
                if (isWin) // only win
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
