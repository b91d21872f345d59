/*
 * Counts enemies of a won mission toward a daily kill quest. OnInit hooks GameManager's
 * MissionFinished, and each win adds the enemy positions in the mission's battle modules that
 * match the quest's targetId, or all of them when no target is set. Uninit must run to remove the
 * hook.
 */
namespace BAT.Challenges
{
    public class KillEnemyQuest : BaseQuest
    {
        protected override void OnInit()
        {
            base.OnInit();
            GameManager.Instance.MissionFinished += OnMissionFinished;
        }

        void OnMissionFinished(bool isWinner, sTotalReward reward)
        {
            if (!isWinner)
            {
                return;
            }

            var missionData = GameManager.Instance.Mission.GetSData();
            int killEnemyCount = 0;

            // count of mobs
            foreach (var module in missionData.modules)
            {
                // Only battle modules hold enemies; module types are compared by enum name.
                if (module.moduleType != BAT.TypeOfMissionModule.battle.ToString())
                {
                    continue;
                }
                var battle = MissionManager.Instance.GetBattle(module.moduleId);

                foreach (var pos in battle.enemiesPositions)
                {
                    // Empty positions are skipped, so only slots with an enemyId are counted.
                    if (string.IsNullOrEmpty(pos.enemyId))
                    {
                        continue;
                    }

                    // debug
                    if (sData == null)
                    {
                        UnityEngine.Debug.LogWarning("Not inited quest. Id: " + DataId);
                    }

                    if (string.IsNullOrEmpty(sData.targetId) || sData.targetId == pos.enemyId)
                    {
                        killEnemyCount++;
                    }
                }
            }

            CurrentAmount += killEnemyCount;
        }

        public override void Uninit()
        {
            base.Uninit();
            GameManager.Instance.MissionFinished -= OnMissionFinished;
        }
    }
}
