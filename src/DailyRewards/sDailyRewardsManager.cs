/*
 * Serializable JsonUtility shapes for the reward calendar, which nests weeks, days and variants,
 * and for the player's saved streak.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace BAT.DailyRewards
{
	[Serializable]
	public class sPlayerDailyReward
	{
		public long firstDay = 0;
		public long lastDay = 0;
		/// <summary>
		/// The streak day whose reward was last rolled; DayReward rerolls today when this differs
		/// from the current day.
		/// </summary>
		public int lastDayOfSequence = 0;
		public List<sRewardItem> dayRewards = new List<sRewardItem>();
	}

	[Serializable]
	public class sDailyRewardsManager
	{
		public List<sWeekRewards> weeks;
	}

	[Serializable]
	public class sWeekRewards
	{
		/// <summary>
		/// Init keeps only weeks with exactly seven entries.
		/// </summary>
		public sDayRewards[] days = new sDayRewards[0];
	}

	[Serializable]
	public class sDayRewards
	{
		public sDayRewardVariant[] variants = new sDayRewardVariant[0];
	}

	[Serializable]
	public class sDayRewardVariant
	{
		public int soft;
		public int hard;
		public sRewardItem item;
		public string booster;
	}

}
