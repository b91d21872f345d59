/*
 * Builds and orders the runtime achievement list from config. Init receives the config object, and
 * InitAchievements must run after it: it tears down any previous achievement objects, then creates
 * one per configured achievement and pairs each with its saved progress entry. Each created
 * achievement that is not yet rewarded has its StateChanged and Updated events routed to handlers
 * that ask PlayerManager to refresh achievement data. The static Compare chain defines the display
 * order that SortAchievements applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT.Challenges
{
    public class AchievementsManager : Singleton<AchievementsManager>, IConfigManager
    {
        /// <summary>
        /// Config data set by Init; null until then, or when the object passed to Init is not an
        /// sAchievementManager.
        /// </summary>
        private sAchievementManager sData;

        private readonly List<AchievementBase> achievements = new List<AchievementBase>();

        /// <summary>
        /// Returns the live list itself, so SortAchievements reorders what callers already hold.
        /// </summary>
        public List<AchievementBase> Achievements
        {
            get { return achievements; }
        }

        public object SaveToConfig()
        {
            return sData;
        }

        public void Init(object data)
        {
            sData = data as sAchievementManager;
        }

        /// <summary>
        /// Rebuilds the list from scratch. Old achievements are unsubscribed and uninitialised
        /// first so their handlers stop counting. Any configured achievement without a saved entry
        /// gets a new sAchProgress appended to progressData.progresses, so the caller's progress
        /// list gains entries for newly configured achievements.
        /// </summary>
        public void InitAchievements(sAchProgressData progressData)
        {
            foreach (AchievementBase ach in achievements)
            {
                UnsubscribeAchievement(ach);
                ach.Uninit();
            }
            achievements.Clear();

            List<sAchProgress> progresses = progressData.progresses;
            foreach (sAchChapter chapter in sData.chapters)
            {
                foreach (sAchievement achData in chapter.achievements)
                {
                    // Progress is matched by achId; with duplicate entries the first one wins.
                    sAchProgress pr = progresses.FirstOrDefault(x => x.achId == achData.achId);
                    if (pr == null)
                    {
                        pr = new sAchProgress();
                        pr.achId = achData.achId;
                        progresses.Add(pr);
                    }
                    InitAchievement(achData, pr, chapter.chapterId);
                }
            }
        }

        public string ConfigName
        {
            get { return "achievements"; }
        }

        public Type DataType
        {
            get { return typeof (sAchievementManager); }
        }

        /// <summary>
        /// Searches chapters in config order and returns the first achievement with a matching
        /// achId; logs an error and returns null when none matches.
        /// </summary>
        public sAchievement GetAchievement(string achId)
        {
            foreach (sAchChapter chapter in sData.chapters)
            {
                sAchievement ach = chapter.achievements.FirstOrDefault(x => x.achId == achId);
                if (ach != null)
                {
                    return ach;
                }
            }
            Debug.LogErrorFormat("{0}, no achievement with id= \"{1}\"", ConfigName, achId);
            return null;
        }

        /// <summary>
        /// Creates the concrete achievement for the configured type. An achType string that does
        /// not parse is logged and skipped, while a parsed type with no case here throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void InitAchievement(sAchievement ach, sAchProgress progress, string chapterId)
        {
            TypeOfAchievement achType;
            if (!StringExt.TryParseToEnum(ach.achType, out achType, true))
            {
                Debug.LogWarningFormat("{0} Wrong achType = \"{1}\" for achId = \"{2}\"",
                    ConfigName, ach.achType, ach.achId);
                return;
            }
            AchievementBase achievement = null;
            switch (achType)
            {
                case TypeOfAchievement.killEnemy:
                    achievement = new AchievementKillEnemy();
                    break;
                case TypeOfAchievement.winMission:
                    achievement = new AchiementWinMission();
                    break;
                case TypeOfAchievement.useCharacter:
                    achievement = new AchievementUseCharacter();
                    break;
                case TypeOfAchievement.spendEnergy:
                    achievement = new AchievementSpendLifeEnergy();
                    break;
                case TypeOfAchievement.openBooster:
                    achievement = new AchievementOpenBooster();
                    break;
                case TypeOfAchievement.useConsumable:
                    achievement = new AchievementUseConsumable();
                    break;
                case TypeOfAchievement.upgradeEquipment:
                    achievement = new AchievementUpgradeEquipment();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            if (achievement != null)
            {
                achievement.Init(ach, progress, chapterId);
                // Rewarded achievements are still listed for display but get no event handlers, so
                // they never trigger a PlayerManager refresh.
                if (achievement.State != TypeOfAchState.rewarded)
                {
                    SubscribeAchievement(achievement);
                }
                achievements.Add(achievement);
            }
        }

        private void SubscribeAchievement(AchievementBase achievement)
        {
            achievement.StateChanged += OnAchievementStateChanged;
            achievement.Updated += OnAchievementUpdated;
        }

        private void OnAchievementUpdated(AchievementBase achievement)
        {
            Singleton<PlayerManager>.Instance.UpdateAchievementsData();
        }

        /// <summary>
        /// The challenges marker is refreshed only while the menu scene is loaded; the data refresh
        /// runs in every scene.
        /// </summary>
        private void OnAchievementStateChanged(AchievementBase achievement, TypeOfAchState state)
        {
            if (GameManager.currentSceneName == "menuScene")
            {
                Singleton<GuiMenuManager>.Instance.CheckChallengesMarker();
            }
            Singleton<PlayerManager>.Instance.UpdateAchievementsData();
        }

        private void UnsubscribeAchievement(AchievementBase achievement)
        {
            achievement.StateChanged -= OnAchievementStateChanged;
            achievement.Updated -= OnAchievementUpdated;
        }

        public void SortAchievements()
        {
            Achievements.Sort(Compare);
        }

        /// <summary>
        /// Orders by state, then progress, then rewards, then DataId; each step only settles ties
        /// left by the one before.
        /// </summary>
        public static int Compare(AchievementBase ach1, AchievementBase ach2)
        {
            var res = CompareByState(ach1, ach2);
            if (res != 0)
            {
                return res;
            }
            res = CompareByProgress(ach1, ach2);
            if (res != 0)
            {
                return res;
            }
            res = CompareByCurrency(ach1, ach2);
            if (res != 0)
            {
                return res;
            }
            res = CompareByName(ach1, ach2);
            return res;
        }

        /// <summary>
        /// Puts finished first, then progress, then rewarded: finished against rewarded gives -1,
        /// progress against finished gives 1. Equal states give 0.
        /// </summary>
        public static int CompareByState(AchievementBase ach1, AchievementBase ach2)
        {
            if (ach1.State == ach2.State)
            {
                return 0;
            }
            if (ach1.State == TypeOfAchState.finished)
            {
                return -1;
            }
            if (ach1.State == TypeOfAchState.progress)
            {
                if (ach2.State == TypeOfAchState.finished)
                {
                    return 1;
                }
                if (ach2.State == TypeOfAchState.rewarded)
                {
                    return -1;
                }
            }
            if (ach1.State == TypeOfAchState.rewarded)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Arguments are swapped so higher NormalizedProgress sorts first: 0.8 against 0.3 compares
        /// 0.3 to 0.8 and returns -1.
        /// </summary>
        public static int CompareByProgress(AchievementBase ach1, AchievementBase ach2)
        {
             return ach2.NormalizedProgress.CompareTo(ach1.NormalizedProgress);
        }

        /// <summary>
        /// If ach1 has a hard reward, hard rewards compare ascending, so 2 comes before 5; if only
        /// ach2 has one, ach1 goes first; with neither, soft rewards compare ascending.
        /// </summary>
        public static int CompareByCurrency(AchievementBase ach1, AchievementBase ach2)
        {
            if (ach1.HardReward > 0)
            {
                return ach1.HardReward.CompareTo(ach2.HardReward);
            }
            if (ach2.HardReward > 0)
            {
                return -1;
            }
            return ach1.SoftReward.CompareTo(ach2.SoftReward);
        }

        /// <summary>
        /// Final tie-break on DataId using string.CompareTo, which is culture-sensitive.
        /// </summary>
        public static int CompareByName(AchievementBase ach1, AchievementBase ach2)
        {
            return ach1.DataId.CompareTo(ach2.DataId);
        }
    }
}
