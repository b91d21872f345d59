/*
 * Counts enemies in won missions while the achievement is in progress. On each win it walks the
 * mission's battle modules and looks up each battle's enemy positions. It counts the positions
 * that have an enemy ID: all of them when targetId is empty, otherwise only those matching
 * targetId.
 */
namespace BAT.Challenges
{
	public class AchievementKillEnemy : AchievementBase
	{
		public override TypeOfAchievement AchType
		{
			get
			{
				return TypeOfAchievement.killEnemy;
			}
		}

		protected override void OnInit()
		{
			base.OnInit();
			GameManager.Instance.MissionFinished += OnMissionFinished;
		}

		private void OnMissionFinished(bool isWinner, sTotalReward reward)
		{
			if (!isWinner)
			{
				return;
			}
			sMission mData = GameManager.Instance.Mission.GetSData();
			int numKilled = 0;
			foreach (var mod in mData.modules)
			{
				if (mod.moduleType != TypeOfMissionModule.battle.ToString())
					continue;

				sBattle battleData = MissionManager.Instance.GetBattle(mod.moduleId);
				foreach (var ep in battleData.enemiesPositions)
				{
					if (string.IsNullOrEmpty(ep.enemyId))
					{
						continue;
					}
					if (string.IsNullOrEmpty(achData.targetId) || achData.targetId == ep.enemyId)
					{
						numKilled++;
					}
				}
			}

			// Adds the whole mission's count at once, so Updated fires at most once per win and a
			// count of zero changes nothing.
			CurrentAmount += numKilled;
		}

		public override void Uninit()
		{
			base.Uninit();
			GameManager.Instance.MissionFinished -= OnMissionFinished;
		}
	}
}
