/*
 * Serves the backend interface from local storage. User data is read and written through
 * DataStorage, and title data comes from TextAssets under offlinePathes/ in Resources. Login,
 * linking, server time and friends answer at once by raising their events inside the call, so the
 * caller's handlers have run before each method returns. The isPublic flag is ignored, so public
 * and private data share one key space.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BAT;
using BAT.Crypto;
using PlayFab.ClientModels;
using PlayFab.SharedModels;
using UnityEngine;

namespace BAT.Backend
{
    public class OfflineModProvider : IBackendProvider
    {
        private const string offlinePathes = "offlinePathes/";

        public event Action LoginEH;
        public event Action AccountLinkingEH;
        public event Action<TypeOfBackendOperation, string, int> ErrorEH;
        public event Action<DateTime> ServerTimeEH;
        public event Action UserDataUpdatedEH;
        public event Action AlreadyLinkedEH;
        public event Action<List<sFriendData>> FriendsDataEH;

        public string GetUserData(string key)
        {
            return DataStorage.GetString(key, string.Empty);
        }

        public string GetTitleData(string key)
        {
            // A missing asset yields an empty string rather than null.
            var textAsset = Resources.Load<TextAsset>(offlinePathes + key);
            if (textAsset == null)
            {
                return String.Empty;
            }
            return textAsset.text;
        }

        /// <summary>
        /// Reports the device model name as the player id.
        /// </summary>
        public string PlayerId => SystemInfo.deviceModel;
        public bool IsLoggedIn { get; private set; }

        /// <summary>
        /// Accepts any account type and token; every login succeeds.
        /// </summary>
        public void Login(TypeOfAccount loginType, string tokenOrId, string parameter = null)
        {
            IsLoggedIn = true;
            OnLoginEh();
        }

        /// <summary>
        /// Answers with local UTC, so BackendManager's measured offset comes out near zero.
        /// </summary>
        public void GetServerTime()
        {
            OnServerTimeEh(DateTime.UtcNow);
        }

        public void LinkAccount(TypeOfAccount account, string tokenOrId, bool forceLink = false)
        {
            OnAccountLinkingEh();
        }


        /// <summary>
        /// Raises UserDataUpdatedEH inside the call, which lets BackendManager clear its in-flight
        /// flag before its own update call returns.
        /// </summary>
        public void UpdateUserData(string key, string value, bool isPublic)
        {
            DataStorage.SetString(key, value);
            OnUserDataUpdatedEh();
        }

        public void UpdateUserData(Dictionary<string, string> data, bool isPublic)
        {
            foreach (var item in data)
            {
                DataStorage.SetString(item.Key, item.Value);
            }
            OnUserDataUpdatedEh();
        }

        public void RemoveUserDataKeys(List<string> keys)
        {
            foreach (var key in keys)
            {
                RemoveUserDataKey(key);
            }
        }

        /// <summary>
        /// Removing keys raises no event.
        /// </summary>
        public void RemoveUserDataKey(string key)
        {
            DataStorage.DeleteKey(key);
        }

        public void GetFriends()
        {
        }

        /// <summary>
        /// Answers with an empty friends list.
        /// </summary>
        public void GetFriendsData()
        {
            OnFriendsDataEh(new List<sFriendData>());
        }

        protected virtual void OnLoginEh()
        {
            var handler = LoginEH;
            if (handler != null) handler();
        }

        protected virtual void OnServerTimeEh(DateTime serverTime)
        {
            var handler = ServerTimeEH;
            if (handler != null) handler(serverTime);
        }

        protected virtual void OnAccountLinkingEh()
        {
            Action handler = AccountLinkingEH;
            if (handler != null) handler();
        }

        protected virtual void OnUserDataUpdatedEh()
        {
            Action handler = UserDataUpdatedEH;
            if (handler != null) handler();
        }

        protected virtual void OnFriendsDataEh(List<sFriendData> friends)
        {
            Action<List<sFriendData>> handler = FriendsDataEH;
            if (handler != null) handler(friends);
        }
    }
}
