/*
 * Counts mission wins toward an achievement while it is in progress, by listening to GameManager's
 * MissionFinished. Each win adds one when targetId is empty; otherwise only a win of the mission
 * whose MissionId text equals targetId counts.
 */
namespace BAT.Challenges
{
    public class AchiementWinMission : AchievementBase
    {
        public override TypeOfAchievement AchType
        {
            get
            {
                return TypeOfAchievement.winMission;
            }
        }

        protected override void OnInit()
        {
            base.OnInit();
            GameManager.Instance.MissionFinished += OnMissionFinished;
        }

        private void OnMissionFinished(bool isWin, sTotalReward reward)
        {
            if (!isWin)
            {
                return;
            }
            string targetId = achData.targetId;
            if (string.IsNullOrEmpty(targetId) || targetId == GameManager.Instance.Mission.MissionId.ToString())
            {
                CurrentAmount++;
            }
        }

        /// <summary>
        /// Detaches the handler; the base State setter calls this once the achievement is finished
        /// or rewarded.
        /// </summary>
        public override void Uninit()
        {
            base.Uninit();
            GameManager.Instance.MissionFinished -= OnMissionFinished;
        }
    }
}
