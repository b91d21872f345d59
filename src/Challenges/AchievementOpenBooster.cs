/*
 * Counts opened boosters through PlayerManager's BoosterOpened event while the achievement is in
 * progress. An empty targetId counts every booster; otherwise only boosters whose dropType equals
 * targetId count.
 */
namespace BAT.Challenges
{
	using UnityEngine;

	public class AchievementOpenBooster : AchievementBase
	{
		public override TypeOfAchievement AchType
		{
			get
			{
				return TypeOfAchievement.openBooster;
			}
		}

		protected override void OnInit()
		{
			base.OnInit();

			PlayerManager.Instance.BoosterOpened += OnBoosterOpened;
		}

		private void OnBoosterOpened(BoosterConfigManager.Booster booster)
		{
			if (string.IsNullOrEmpty(achData.targetId) || booster.dropType == achData.targetId)
			{
				CurrentAmount++;
			}
		}

		public override void Uninit()
		{
			base.Uninit();
			PlayerManager.Instance.BoosterOpened -= OnBoosterOpened;
		}
	}
}
