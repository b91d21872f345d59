// Stand-in for PlayFab.PlayFabClientAPI (PlayFab SDK): the client calls the game makes, answered by PlayFabLocalServer on a later frame.
using System;
using PlayFab.ClientModels;
using PlayFab.SharedModels;
using StandIns;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn()
        {
            return PlayFabLocalServer.IsLoggedIn;
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Login(request, "CustomId", request.CustomId, null, resultCallback, errorCallback);
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Login(request, "AndroidDeviceId", request.AndroidDeviceId, null, resultCallback, errorCallback);
        }

        public static void LoginWithIOSDeviceID(LoginWithIOSDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Login(request, "IOSDeviceId", request.DeviceId, null, resultCallback, errorCallback);
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // The token string itself is stored and matched as the identity, so a new token for
            // the same Facebook user finds no account, whereas PlayFab resolves the token to the
            // Facebook user; the Google, Steam and Twitch calls here work the same way.
            Login(request, "Facebook", request.AccessToken, null, resultCallback, errorCallback);
        }

        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Login(request, "Google", request.ServerAuthCode, null, resultCallback, errorCallback);
        }

        public static void LoginWithSteam(LoginWithSteamRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Login(request, "Steam", request.SteamTicket, null, resultCallback, errorCallback);
        }

        public static void LoginWithGameCenter(LoginWithGameCenterRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Login(request, "GameCenter", request.PlayerId, null, resultCallback, errorCallback);
        }

        public static void LoginWithTwitch(LoginWithTwitchRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Login(request, "Twitch", request.AccessToken, null, resultCallback, errorCallback);
        }

        public static void LoginWithKongregate(LoginWithKongregateRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Login(request, "Kongregate", request.KongregateId, null, resultCallback, errorCallback);
        }

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Login(request, "Username", request.Username, request.Password ?? string.Empty, resultCallback, errorCallback);
        }

        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Login(request, "Email", request.Email, request.Password ?? string.Empty, resultCallback, errorCallback);
        }

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Link(request, "CustomId", request.CustomId, resultCallback, errorCallback);
        }

        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Link(request, "AndroidDeviceId", request.AndroidDeviceId, resultCallback, errorCallback);
        }

        public static void LinkIOSDeviceID(LinkIOSDeviceIDRequest request, Action<LinkIOSDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Link(request, "IOSDeviceId", request.DeviceId, resultCallback, errorCallback);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Link(request, "Facebook", request.AccessToken, resultCallback, errorCallback);
        }

        public static void LinkGoogleAccount(LinkGoogleAccountRequest request, Action<LinkGoogleAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Link(request, "Google", request.ServerAuthCode, resultCallback, errorCallback);
        }

        public static void LinkSteamAccount(LinkSteamAccountRequest request, Action<LinkSteamAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Link(request, "Steam", request.SteamTicket, resultCallback, errorCallback);
        }

        public static void LinkGameCenterAccount(LinkGameCenterAccountRequest request, Action<LinkGameCenterAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Link(request, "GameCenter", request.GameCenterId, resultCallback, errorCallback);
        }

        public static void LinkTwitch(LinkTwitchAccountRequest request, Action<LinkTwitchAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Link(request, "Twitch", request.AccessToken, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(request, () => (object)PlayFabLocalServer.UpdateUserData(request) ?? new UpdateUserDataResult(), resultCallback, errorCallback);
        }

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(request, PlayFabLocalServer.GetTime, resultCallback, errorCallback);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(request, () => PlayFabLocalServer.GetCatalog(request.CatalogVersion), resultCallback, errorCallback);
        }

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(request, PlayFabLocalServer.GetFriends, resultCallback, errorCallback);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(request, () => PlayFabLocalServer.ExecuteCloudScript(request.FunctionName), resultCallback, errorCallback);
        }

        private static void Login(LoginRequestCommon request, string kind, string id, string password, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(request, () => PlayFabLocalServer.Login(kind, id, password, request.CreateAccount == true, request.InfoRequestParameters), resultCallback, errorCallback);
        }

        private static void Link<T>(LinkRequestCommon request, string kind, string id, Action<T> resultCallback, Action<PlayFabError> errorCallback) where T : PlayFabResultCommon, new()
        {
            Answer(request, () => (object)PlayFabLocalServer.Link(kind, id, request.ForceLink == true) ?? new T(), resultCallback, errorCallback);
        }

        /// <summary>
        /// The server does the work when the answer arrives, so requests are served in the order
        /// they were made.
        /// </summary>
        private static void Answer<T>(PlayFabRequestCommon request, Func<object> serve, Action<T> resultCallback, Action<PlayFabError> errorCallback) where T : PlayFabResultCommon
        {
            // Every answer comes exactly one frame later, with no network delay or failure; if the
            // LaterFrame runner is destroyed before then, neither callback is ever called, where
            // the PlayFab SDK ends each call in one of them.
            LaterFrame.Run(() =>
            {
                var answer = serve();
                var error = answer as PlayFabError;
                // A call made while logged out reaches the caller here, as a NotAuthenticated
                // error through errorCallback, whereas the PlayFab SDK throws a PlayFabException
                // from the call itself for methods that need a session.
                if (error != null)
                {
                    Debug.Log("PlayFab: " + request.GetType().Name + " failed: " + error.Error + " " + error.ErrorMessage);
                    if (errorCallback != null)
                    {
                        errorCallback(error);
                    }
                    return;
                }
                var result = (T)answer;
                result.Request = request;
                if (resultCallback != null)
                {
                    resultCallback(result);
                }
            });
        }
    }
}
