/*
 * Manages the daily login reward calendar. Init takes the designed weeks from config and the
 * player's saved progress from the backend. GetCurrentDay counts UTC days since the streak began
 * and restarts the streak after a missed day. DayReward rolls and caches one reward per day index,
 * RewardPlayer grants today's reward and stamps lastDay, and IsRewardedToday compares lastDay's
 * calendar date with server time. Progress changes are pushed to the backend through
 * UpdatePlayerData.
 */
using BAT.Backend;
using System;
using System.Linq;
using UnityEngine;
using BAT.Tutorial;
using static BAT.Extensions;

namespace BAT.DailyRewards
{
    public class DailyRewardsManager : Singleton<DailyRewardsManager>, IConfigManager
    {

        /// <summary>
        /// Design data; after Init it holds only weeks that have exactly seven days.
        /// </summary>
        private sDailyRewardsManager _data;
        /// <summary>
        /// The player's streak progress, persisted under ConfigName. firstDay is written as a UTC
        /// file time, and dayRewards caches the reward rolled for each streak day.
        /// </summary>
        private sPlayerDailyReward _playerData;

        /// <summary>
        /// Marker value meaning that a variant has no item or booster.
        /// </summary>
        private const string NONE = "NONE";

        #region IConfigManager

        /// <summary>
        /// Returns the object held in the field itself, with the incomplete weeks already removed
        /// by Init.
        /// </summary>
        public object SaveToConfig()
        {
            return _data;
        }

        /// <summary>
        /// Requires data to be an sDailyRewardsManager with a non-null weeks list.
        /// </summary>
        public void Init(object data)
        {
            _data = data as sDailyRewardsManager;

            // удаляем недели без наград , исправить дизайнерскую ошибку
            for(int i = _data.weeks.Count - 1; i >= 0; i--)
            {
                // Iterates from the end so that RemoveAt never shifts entries that have not been
                // visited yet. A week with, say, six or eight days is dropped, because GetReward
                // indexes days 0 to 6.
                if (_data.weeks[i].days.Length != 7)
                {
                    _data.weeks.RemoveAt(i);
                }
            }
            // A non-empty saved record is restored; otherwise the player starts with fresh
            // progress.
            var dailyRewardData = BackendManager.Instance.GetUserData(ConfigName);

            if (!string.IsNullOrEmpty(dailyRewardData))
            {
                _playerData = JsonUtility.FromJson<sPlayerDailyReward>(dailyRewardData);
            }
            else
            {
                _playerData = new sPlayerDailyReward();
            }
        }

        public string ConfigName => "dailyRewards";

        public Type DataType => typeof(sDailyRewardsManager);

        #endregion

        public void UpdatePlayerData()
        {
            BackendManager.Instance.UpdateUserData(ConfigName, _playerData.ToJson(), false);
        }

        /// <summary>
        /// Clears the streak and all cached rewards, and persists the result immediately.
        /// </summary>
        public void Reset()
        {
            _playerData = new sPlayerDailyReward();
            UpdatePlayerData();
        }

        /// <summary>
        /// Compares dates only. If lastDay was yesterday at 23:50 and it is now 00:10, the gap is 1
        /// and the streak continues, so the result is the number of days since firstDay's midnight.
        /// A gap of 2 or more resets firstDay to today and returns 0. Because of Abs, a lastDay in
        /// the future counts the same way. The firstDay change is not saved here; it is stored by
        /// the next UpdatePlayerData.
        /// </summary>
        public int GetCurrentDay() // во сколько дней уложился игрок
        {
            // время и даты в UTC
            DateTime currentDate = BackendManager.Instance.CurrentServerTime;
            //current day UTC - пропускаем время
            currentDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 0, 0, 0, DateTimeKind.Utc);

            DateTime lastDay = BackendManager.Instance.GetDateTime(_playerData.lastDay);
            // last day UTC - пропускаем время
            lastDay = new DateTime(lastDay.Year, lastDay.Month, lastDay.Day, 0, 0, 0, DateTimeKind.Utc);
            // пропуск дня сбрасывает
            int midnightGap = Mathf.Abs((currentDate - lastDay).Days);
            if (midnightGap > 1)
            {
                _playerData.firstDay = currentDate.ToFileTimeUtc();
                return 0;
            }
            // еси сутки отслеживать не пропускал // время регистрации
            DateTime firstDay = BackendManager.Instance.GetDateTime(_playerData.firstDay);
            DateTime firstDayStart = new DateTime(firstDay.Year, firstDay.Month, firstDay.Day, 0, 0, 0, DateTimeKind.Utc);
            // Example: a streak that started on Monday gives 3 on Thursday, which is the fourth
            // day of the streak.
            int day = (currentDate - firstDayStart).Days;
            // с даты регистрации дейлика до сеодняшнего дня

            return day;
        }

        /// <summary>
        /// Pads dayRewards with nulls up to index currentDay, so day must lie between 0 and
        /// currentDay. A new reward is rolled when the slot is empty, or when day is today and
        /// today has not been rolled for this currentDay; otherwise the cached reward comes back
        /// unchanged, so reopening the screen shows the same reward. For example, with currentDay 3
        /// and lastDayOfSequence 2, day 3 is rerolled and lastDayOfSequence becomes 3. Only the
        /// first item of the rolled total is kept, and it is null when the total is empty.
        /// </summary>
        public sRewardItem DayReward(int day, int currentDay) // дни получения наград
        {
            while (_playerData.dayRewards.Count < currentDay + 1)
            {
                _playerData.dayRewards.Add(null);

            }
            if ((day == currentDay && _playerData.lastDayOfSequence != currentDay) || 
                (_playerData.dayRewards[day] == null || string.IsNullOrEmpty(_playerData.dayRewards[day].rewardType)) )
            {
                _playerData.dayRewards[day] = GetReward(day).items.FirstOrDefault();
                _playerData.lastDayOfSequence = currentDay;
                UpdatePlayerData();
            }

            return _playerData.dayRewards[day];
        }

        /// <summary>
        /// Picks the week as day / 7, clamped to the last week, so days beyond the calendar repeat
        /// the final week, and then picks the slot as day % 7. For example, day 17 with two weeks
        /// gives week index 2, clamped to 1, and slot 3. At least one week must exist. Items are
        /// added in the order soft, hard, item, booster contents, so DayReward's first-item choice
        /// prefers soft currency when it is present.
        /// </summary>
        private sTotalReward GetReward(int day)
        {
            int weekNumber = day / 7;
            weekNumber = Mathf.Clamp(weekNumber, 0, _data.weeks.Count - 1);
            var week = _data.weeks[weekNumber];

            day %= 7; // !!! important line !!!

            var dayData = week.days[day];
            // One variant is chosen at random by the Random extension.
            sDayRewardVariant reward = dayData.variants.Random();

            sTotalReward dailyRewardsFinalSum = new sTotalReward();

            if (reward.soft != 0) dailyRewardsFinalSum.items.Add(new sRewardItem(TypeOfReward.soft, string.Empty, reward.soft));
            if (reward.hard != 0) dailyRewardsFinalSum.items.Add(new sRewardItem(TypeOfReward.hard, string.Empty, reward.hard));
            if (reward.item != null)
            {
                if (reward.item.rewardType != NONE && !string.IsNullOrEmpty(reward.item.rewardType))
                    dailyRewardsFinalSum.items.Add(reward.item);
            }

            // A booster name is expanded by BoosterConfigManager, and an unknown name adds
            // nothing.
            if(!string.IsNullOrEmpty(reward.booster) && reward.booster != NONE)
            {
                sBooster boosterData = BoosterConfigManager.Instance.GetBoosterData(reward.booster);
                if(boosterData != null)
                {
                    BoosterConfigManager.Instance.AddBoosterToResults(boosterData, dailyRewardsFinalSum);
                }
            }
            return dailyRewardsFinalSum;

        }

        /// <summary>
        /// Computes today's streak day, rolls or reuses its reward, and grants it through
        /// GameManager with the day number as a string. It then stamps lastDay and persists, which
        /// also saves any firstDay reset made by GetCurrentDay.
        /// </summary>
        public void RewardPlayer()
        {
            int day = GetCurrentDay();
            var reward = DayReward(day, day);
            var results = new sTotalReward();
            results.items.Add(reward);
            GameManager.Instance.RewardPlayer(results, day.ToString(), "daily_reward");
            // время прогресса игрока
            _playerData.lastDay = BackendManager.Instance.CurrentServerTimeL;
            UpdatePlayerData();
        }

        /// <summary>
        /// Returns true, meaning there is nothing to offer, when there are no design weeks or the
        /// tutorial is not finished. Otherwise it returns false only when lastDay falls on a
        /// different calendar date from server time; for example, a claim at 08:00 today and a
        /// check at 22:00 today return true.
        /// </summary>
        public bool IsRewardedToday()
        {
            if (_data == null || _data.weeks.Count == 0) return true;
            if (!TutorialManager.Instance.IsHardFinished) return true;

            DateTime currentDate = BackendManager.Instance.CurrentServerTime;
            DateTime lastDay = BackendManager.Instance.GetDateTime(_playerData.lastDay);

            if (currentDate.Year != lastDay.Year || currentDate.Month != lastDay.Month || currentDate.Day != lastDay.Day)
            {
                return false;
            }

            return true;
        }

    }
}
