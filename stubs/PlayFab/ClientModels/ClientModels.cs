// Stand-in for PlayFab.ClientModels (PlayFab SDK): the request and result models of the client calls the game makes.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// Stand-in-only base of the login requests: what every login carries besides its credential.
    /// </summary>
    public abstract class LoginRequestCommon : PlayFabRequestCommon
    {
        /// <summary>
        /// No call in this stub reads TitleId, so every title shares one data file and one set of
        /// accounts, where PlayFab keeps each title's players apart.
        /// </summary>
        public string TitleId;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithCustomIDRequest : LoginRequestCommon { public string CustomId; }
    public class LoginWithAndroidDeviceIDRequest : LoginRequestCommon { public string AndroidDeviceId; }
    public class LoginWithIOSDeviceIDRequest : LoginRequestCommon { public string DeviceId; }
    public class LoginWithFacebookRequest : LoginRequestCommon { public string AccessToken; }
    public class LoginWithGoogleAccountRequest : LoginRequestCommon { public string ServerAuthCode; }
    public class LoginWithSteamRequest : LoginRequestCommon { public string SteamTicket; }
    public class LoginWithGameCenterRequest : LoginRequestCommon { public string PlayerId; }
    public class LoginWithTwitchRequest : LoginRequestCommon { public string AccessToken; }
    /// <summary>
    /// AuthTicket is never read; this stub matches on KongregateId alone, where PlayFab checks the
    /// ticket with Kongregate.
    /// </summary>
    public class LoginWithKongregateRequest : LoginRequestCommon { public string KongregateId; public string AuthTicket; }
    public class LoginWithPlayFabRequest : LoginRequestCommon { public string Username; public string Password; }
    public class LoginWithEmailAddressRequest : LoginRequestCommon { public string Email; public string Password; }

    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetTitleData;
        /// <summary>
        /// GetUserAccountInfo and GetUserReadOnlyData are ignored in this stub, whose login fills
        /// only UserData and TitleData, where PlayFab also returns account info and read-only data
        /// when asked.
        /// </summary>
        public bool GetUserAccountInfo;
        public bool GetUserData;
        public bool GetUserReadOnlyData;
        public List<string> TitleDataKeys;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public bool NewlyCreated;
        public UserSettings SettingsForUser;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class UserSettings
    {
    }

    /// <summary>
    /// A part the login did not ask for stays null.
    /// </summary>
    public class GetPlayerCombinedInfoResultPayload
    {
        public Dictionary<string, UserDataRecord> UserData;
        public Dictionary<string, string> TitleData;
    }

    public enum UserDataPermission
    {
        Private,
        Public
    }

    public class UserDataRecord
    {
        public string Value;
        public UserDataPermission? Permission;
    }

    /// <summary>
    /// Stand-in-only base of the link requests.
    /// </summary>
    public abstract class LinkRequestCommon : PlayFabRequestCommon
    {
        public bool? ForceLink;
    }

    public class LinkCustomIDRequest : LinkRequestCommon { public string CustomId; }
    public class LinkAndroidDeviceIDRequest : LinkRequestCommon { public string AndroidDeviceId; }
    public class LinkIOSDeviceIDRequest : LinkRequestCommon { public string DeviceId; }
    public class LinkFacebookAccountRequest : LinkRequestCommon { public string AccessToken; }
    public class LinkGoogleAccountRequest : LinkRequestCommon { public string ServerAuthCode; }
    public class LinkSteamAccountRequest : LinkRequestCommon { public string SteamTicket; }
    public class LinkGameCenterAccountRequest : LinkRequestCommon { public string GameCenterId; }
    public class LinkTwitchAccountRequest : LinkRequestCommon { public string AccessToken; }

    public class LinkCustomIDResult : PlayFabResultCommon { }
    public class LinkAndroidDeviceIDResult : PlayFabResultCommon { }
    public class LinkIOSDeviceIDResult : PlayFabResultCommon { }
    public class LinkFacebookAccountResult : PlayFabResultCommon { }
    public class LinkGoogleAccountResult : PlayFabResultCommon { }
    public class LinkSteamAccountResult : PlayFabResultCommon { }
    public class LinkGameCenterAccountResult : PlayFabResultCommon { }
    public class LinkTwitchAccountResult : PlayFabResultCommon { }

    /// <summary>
    /// A value of null in Data stores null; keys go away only through KeysToRemove.
    /// </summary>
    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
        public List<string> KeysToRemove;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataResult : PlayFabResultCommon { }

    public class GetTimeRequest : PlayFabRequestCommon { }

    public class GetTimeResult : PlayFabResultCommon
    {
        public DateTime Time;
    }

    public class GetCatalogItemsRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult : PlayFabResultCommon
    {
        public List<CatalogItem> Catalog;
    }

    public class CatalogItem
    {
        public string ItemId;
    }

    public class GetFriendsListRequest : PlayFabRequestCommon
    {
        /// <summary>
        /// Ignored in this stub: the friends come only from the account's stored list, where
        /// PlayFab adds the player's Steam friends when this is true.
        /// </summary>
        public bool? IncludeSteamFriends;
    }

    public class GetFriendsListResult : PlayFabResultCommon
    {
        public List<FriendInfo> Friends;
    }

    [Serializable]
    public class FriendInfo
    {
        public string FriendPlayFabId;
    }

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        /// <summary>
        /// FunctionParameter and RevisionSelection are never read in this stub.
        /// </summary>
        public object FunctionParameter;
        public CloudScriptRevisionOption? RevisionSelection;
    }

    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public object FunctionResult;
    }
}
