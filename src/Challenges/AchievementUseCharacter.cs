/*
 * Counts won missions for a use-character achievement. OnInit subscribes to GameManager's
 * MissionFinished event and Uninit unsubscribes. A finished mission adds one to CurrentAmount only
 * when it was won and either targetId is empty or some entry in PlayerManager's Command has that
 * charId. Losses and the reward value are ignored.
 */
using UnityEngine;
using BAT;

namespace BAT.Challenges
{
    public class AchievementUseCharacter : AchievementBase
    {
        public override TypeOfAchievement AchType 
        { 
            get { return TypeOfAchievement.useCharacter; } 
        }

        protected override void OnInit()
        {
            base.OnInit();
            Singleton<GameManager>.Instance.MissionFinished += OnMissionFinished;
        }

        void OnMissionFinished(bool isWin, sTotalReward reward)
        {
            if (string.IsNullOrEmpty(achData.targetId) ||
                Singleton<PlayerManager>.Instance.Command.Exists(x => x.charId == achData.targetId))
            {
                if (isWin)
                {
                    CurrentAmount += 1;
                }
            }
        }

        public override void Uninit()
        {
            base.Uninit();
            Singleton<GameManager>.Instance.MissionFinished -= OnMissionFinished;
        }
    }
}
