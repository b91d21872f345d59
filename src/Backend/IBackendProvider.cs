/*
 * Defines a backend service contract: login and account linking by account type, per-key user and
 * title data, server time and friends. Operations return void, with outcomes reported through the
 * events.
 */
using System;
using System.Collections.Generic;

namespace BAT.Backend
{
    public interface IBackendProvider
    {
        event Action LoginEH;

        event Action AccountLinkingEH;

        /// <summary>
        /// Error events carry the failed operation kind plus a string and an integer.
        /// </summary>
        event Action<TypeOfBackendOperation, string, int> ErrorEH;

        event Action<DateTime> ServerTimeEH;

        event Action UserDataUpdatedEH;

        event Action AlreadyLinkedEH;

        event Action<List<sFriendData>> FriendsDataEH;

        string PlayerId { get; }

        string GetUserData(string key);

        string GetTitleData(string key);

        bool IsLoggedIn { get; }

        void Login(TypeOfAccount loginType, string tokenOrId, string parameter = null);

        void GetServerTime();

        void LinkAccount(TypeOfAccount account, string tokenOrId, bool forceLink = false);

        void UpdateUserData(string key, string value, bool isPublic);

        /// <summary>
        /// Batch overload of UpdateUserData; one visibility flag covers every pair in the
        /// dictionary.
        /// </summary>
        void UpdateUserData(Dictionary<string, string> data, bool isPublic);

        void RemoveUserDataKeys(List<string> keys);

        void RemoveUserDataKey(string key);

        void GetFriends();

        void GetFriendsData();
    }
}
