/*
 * Serializable records for achievements: definitions with their rewards, the saved progress of one
 * achievement, and a list wrapper for saving all progress records together.
 */
namespace BAT.Challenges
{
	using System;
	using System.Collections.Generic;

	[Serializable]
	public class sAchReward : ISData
	{
		public int soft;

		public int hard;

		public string booster;

		public int energy;
	}

	[Serializable]
	public class sAchievement : ISData
	{
		public string achId;

		public string achType;

		public string targetId;

		public int amount;

		public sAchReward achReward;
	}

	[Serializable]
	public class sAchProgress
	{
		public string achId;

		public int amount;

		public long finishTime;

		/// <summary>
		/// Holds the TypeOfAchState name, starting at progress; AchievementBase.Init parses it back
		/// and falls back to progress when it cannot.
		/// </summary>
		public string state = TypeOfAchState.progress.ToString();
	}

	[Serializable]
	public class sAchProgressData
	{
		public List<sAchProgress> progresses = new List<sAchProgress>();
	}
}
