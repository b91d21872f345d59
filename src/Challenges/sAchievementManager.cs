/*
 * Serializable container for the list of achievement chapters.
 */
namespace BAT.Challenges
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	[Serializable]
	public class sAchievementManager
	{
		public List<sAchChapter> chapters = new List<sAchChapter>();
	}
}
