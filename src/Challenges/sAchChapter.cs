namespace BAT.Challenges
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// A group of achievements.
	/// </summary>
	[Serializable]
	public class sAchChapter
	{
		public string chapterId;
		public List<sAchievement> achievements = new List<sAchievement>();
	}
}
