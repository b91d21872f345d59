/*
 * Wraps the PlayFab client API behind IBackendProvider. Each public method builds a PlayFab
 * request and returns at once. The outcome arrives later in a private callback, which stores any
 * state and raises the matching public event. OnLogin keeps the LoginResult, whose payload backs
 * the user-data, title-data and settings accessors, and the catalog callback fills the list that
 * GetCalogItem searches. Failure callbacks go through OnError, which logs and raises ErrorEH with
 * an operation tag; the one exception is an already-claimed link error, which raises
 * AlreadyLinkedEH instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.SharedModels;
using UnityEngine;

namespace BAT.Backend
{
    public class PlayFabProvider : IBackendProvider
    {
        public event Action LoginEH;
        public event Action AccountLinkingEH;
        public event Action<List<CatalogItem>> CatalogEH;
        public event Action<DateTime> ServerTimeEH;
        /// <summary>
        /// Carries the failing operation, PlayFab's error message and the HTTP status code, in that
        /// order, as OnError fills them.
        /// </summary>
        public event Action<TypeOfBackendOperation, string, int> ErrorEH;
        public event Action UserDataUpdatedEH;
        /// <summary>
        /// Raised instead of ErrorEH when a link attempt fails with LinkedAccountAlreadyClaimed.
        /// </summary>
        public event Action AlreadyLinkedEH;
        /// <summary>
        /// Raised from the cloud-script result of GetFriendsData, not from GetFriends.
        /// </summary>
        public event Action<List<sFriendData>> FriendsDataEH;

        /// <summary>
        /// Null until the first successful login; each later login replaces it with that login's
        /// result.
        /// </summary>
        private LoginResult loginResult;
        /// <summary>
        /// Last catalog fetched. It is empty until a catalog request succeeds, so GetCalogItem
        /// returns null before then.
        /// </summary>
        private List<CatalogItem> catalog = new List<CatalogItem>();

        /// <summary>
        /// Gates LogMessage only. The entry log in Login and the error logs in OnError are written
        /// either way.
        /// </summary>
        public bool IsLogEnabled = true;

        public UserSettings SettingsForUser
        {
            get
            {
                return loginResult.SettingsForUser;
            }
        }

        public GetPlayerCombinedInfoResultPayload CombinedInfo
        {
            get
            {
                return loginResult.InfoResultPayload;
            }
        }

        /// <summary>
        /// PlayFabId of the last successful login; null before one.
        /// </summary>
        public string PlayerId { get; private set; }

        /// <summary>
        /// Reads a user-data value from the snapshot fetched with the login response. It returns an
        /// empty string when there is no login result, no payload or no such key. UpdateUserData
        /// does not change this snapshot, so values written later are not seen here.
        /// </summary>
        public string GetUserData(string key)
        {
            if (loginResult == null || loginResult.InfoResultPayload == null ||
                !loginResult.InfoResultPayload.UserData.ContainsKey(key))
            {
                return string.Empty;
            }
            return loginResult.InfoResultPayload.UserData[key].Value;
        }

        /// <summary>
        /// Same lookup as GetUserData, but for title data. Title data is only requested when no
        /// session exists yet. A login made during an existing session brings no title data and
        /// replaces the stored result, so lookups then return an empty string.
        /// </summary>
        public string GetTitleData(string key)
        {
            if (loginResult == null || loginResult.InfoResultPayload == null || loginResult.InfoResultPayload.TitleData == null ||
                !loginResult.InfoResultPayload.TitleData.ContainsKey(key))
            {
                return string.Empty;
            }
            return loginResult.InfoResultPayload.TitleData[key];
        }

        /// <summary>
        /// Asks the SDK for its session state rather than checking loginResult.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                return PlayFabClientAPI.IsClientLoggedIn();
            }
        }

        /// <summary>
        /// Builds the extra data PlayFab sends back with the login response: account info, user
        /// data and read-only user data. Title data is limited to the single key "configs" followed
        /// by GameManager.Instance.ConfigsVersion; for example, a version of 3 asks for "configs3".
        /// </summary>
        private GetPlayerCombinedInfoRequestParams GetCombinedParameters(bool requestTitleData)
        {
            return new GetPlayerCombinedInfoRequestParams
            {
                GetTitleData = requestTitleData,
                GetUserAccountInfo = true,
                GetUserData = true,
                GetUserReadOnlyData = true,
                TitleDataKeys = new List<string>() { "configs" + GameManager.Instance.ConfigsVersion }
            };
        }

        /// <summary>
        /// Chooses the PlayFab login call from loginType. tokenOrId carries the provider token,
        /// ticket or ID, and parameter carries the password or the Kongregate auth ticket. The call
        /// returns at once; the outcome reaches OnLogin or OnLoginError.
        /// </summary>
        public void Login(TypeOfAccount loginType, string tokenOrId, string parameter = null)
        {
            string titleId = PlayFabSettings.TitleId;
            Debug.Log("Entering PlayFabProvider.Login - Playfab TITLE_ID : " + titleId);

            bool createAccount = true;
            // Title data is requested only when the SDK has no session yet.
            GetPlayerCombinedInfoRequestParams infoRequestParams = GetCombinedParameters(!PlayFabClientAPI.IsClientLoggedIn());
            switch (loginType)
            {
                case TypeOfAccount.GoolgeAccount:
                    PlayFabClientAPI.LoginWithGoogleAccount(
                        new LoginWithGoogleAccountRequest {ServerAuthCode = tokenOrId, CreateAccount = createAccount, InfoRequestParameters = infoRequestParams, TitleId = titleId}, OnLogin, OnLoginError);
                    break;
                case TypeOfAccount.Facebook:
                    PlayFabClientAPI.LoginWithFacebook(
                        new LoginWithFacebookRequest {AccessToken = tokenOrId, CreateAccount = createAccount, InfoRequestParameters = infoRequestParams, TitleId = titleId}, OnLogin, OnLoginError);
                    break;
                case TypeOfAccount.Steam:
                    PlayFabClientAPI.LoginWithSteam(
                        new LoginWithSteamRequest {SteamTicket = tokenOrId, CreateAccount = createAccount, InfoRequestParameters = infoRequestParams, TitleId = titleId}, OnLogin, OnLoginError);
                    break;
                case TypeOfAccount.GameCenter:
                    PlayFabClientAPI.LoginWithGameCenter(
                        new LoginWithGameCenterRequest {PlayerId = tokenOrId, CreateAccount = createAccount, InfoRequestParameters = infoRequestParams, TitleId = titleId}, OnLogin, OnLoginError);
                    break;
                // The username and email logins set no CreateAccount field, unlike the other
                // cases.
                case TypeOfAccount.PlayFab:
                    PlayFabClientAPI.LoginWithPlayFab(
                        new LoginWithPlayFabRequest {Username = tokenOrId, Password = parameter, InfoRequestParameters = infoRequestParams, TitleId = titleId}, OnLogin, OnLoginError);
                    break;
                case TypeOfAccount.Twitch:
                    PlayFabClientAPI.LoginWithTwitch(
                        new LoginWithTwitchRequest {AccessToken = tokenOrId, CreateAccount = createAccount, InfoRequestParameters = infoRequestParams, TitleId = titleId}, OnLogin, OnLoginError);
                    break;
                case TypeOfAccount.Email:
                    PlayFabClientAPI.LoginWithEmailAddress(
                        new LoginWithEmailAddressRequest {Email = tokenOrId, Password = parameter, InfoRequestParameters = infoRequestParams, TitleId = titleId}, OnLogin, OnLoginError);
                    break;
                case TypeOfAccount.Kongregate:
                    PlayFabClientAPI.LoginWithKongregate(
                        new LoginWithKongregateRequest {KongregateId = tokenOrId, AuthTicket = parameter, CreateAccount = createAccount, InfoRequestParameters = infoRequestParams, TitleId = titleId}, OnLogin, OnLoginError);
                    break;
                // Any other account type, such as DeviceId, logs in by device. It uses the Android
                // or iOS device ID on those platforms and tokenOrId as a custom ID elsewhere, with
                // CreateAccount set.
                default:
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        PlayFabClientAPI.LoginWithAndroidDeviceID(
                            new LoginWithAndroidDeviceIDRequest {AndroidDeviceId = tokenOrId, CreateAccount = true, InfoRequestParameters = infoRequestParams, TitleId = titleId}, OnLogin, OnLoginError);
                    }
                    else if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        PlayFabClientAPI.LoginWithIOSDeviceID(new LoginWithIOSDeviceIDRequest {DeviceId = tokenOrId, CreateAccount = true, InfoRequestParameters = infoRequestParams, TitleId = titleId}, OnLogin, OnLoginError);
                    }
                    else
                    {
                        PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest {CustomId = tokenOrId, CreateAccount = true, InfoRequestParameters = infoRequestParams, TitleId = titleId}, OnLogin, OnLoginError);
                    }
                    break;
            }
        }

        /// <summary>
        /// Stores the result and PlayerId before raising LoginEH, so handlers can already read
        /// them.
        /// </summary>
        private void OnLogin(LoginResult result)
        {
            loginResult = result;
            PlayerId = result.PlayFabId;
            LogMessage("Successful login with request: " + result.Request.GetType().Name);

            if (LoginEH != null)
            {
                LoginEH.Invoke();
            }
        }

        /// <summary>
        /// Runs the "getFriendsChars" cloud script with empty arguments; the parsed list comes back
        /// through FriendsDataEH.
        /// </summary>
        public void GetFriendsData()
        {
            ExecuteCloudScript("getFriendsChars", string.Empty);
        }

        /// <summary>
        /// Always runs the latest cloud-script revision. Every result goes to OnCloudScriptExecute,
        /// which parses it as friends data.
        /// </summary>
        private void ExecuteCloudScript(string functionName, string args)
        {
            PlayFabClientAPI.ExecuteCloudScript(
                new ExecuteCloudScriptRequest {FunctionName = functionName, FunctionParameter = args, RevisionSelection = CloudScriptRevisionOption.Latest}, OnCloudScriptExecute,
                OnExecuteCloudScriptError);
        }

        /// <summary>
        /// Target shape for JsonUtility: the script must return an object with a "friends" array.
        /// JsonUtility cannot read a bare top-level list, so the list sits in a field.
        /// </summary>
        [Serializable]
        public class sFriendsData
        {
            public List<sFriendData> friends = new List<sFriendData>();
        }

        /// <summary>
        /// A missing result or function result raises nothing, so FriendsDataEH listeners get no
        /// call at all.
        /// </summary>
        private void OnCloudScriptExecute(ExecuteCloudScriptResult result)
        {
            if (result == null || result.FunctionResult == null)
            {
                return;
            }

            // Re-serializes the SDK's JSON object to text, because JsonUtility only parses strings
            // into sFriendsData.
            var res = (PlayFab.Json.JsonObject) result.FunctionResult;

            sFriendsData data = JsonUtility.FromJson<sFriendsData>(res.ToString());

            if (FriendsDataEH != null)
            {
                FriendsDataEH(data.friends);
            }
        }

        private void OnExecuteCloudScriptError(PlayFabError error)
        {
            OnError(TypeOfBackendOperation.CloudScript, error);
        }

        private void OnLoginError(PlayFabError error)
        {
            OnError(TypeOfBackendOperation.Login, error);
        }

        /// <summary>
        /// Requests the friends list without Steam friends. The result is only written to the log;
        /// no event is raised.
        /// </summary>
        public void GetFriends()
        {
            PlayFabClientAPI.GetFriendsList(
                new GetFriendsListRequest {IncludeSteamFriends = false}, OnGetFriendsResult, OnGetFriendsError);
        }

        private void OnGetFriendsResult(GetFriendsListResult result)
        {
            if (result.Friends.Count == 0)
            {
                Debug.Log("No Friends");
                return;
            }
            foreach (FriendInfo friend in result.Friends)
            {
                Debug.Log(JsonUtility.ToJson(friend));
            }
        }

        private void OnGetFriendsError(PlayFabError error)
        {
            OnError(TypeOfBackendOperation.Friends, error);
        }

        /// <summary>
        /// Links another identity to the signed-in account, passing forceLink as PlayFab's
        /// ForceLink flag. Success goes to OnLinkAccountOrDevice and failure to OnLinkAccountError.
        /// </summary>
        public void LinkAccount(TypeOfAccount account, string tokenOrId, bool forceLink = false)
        {
            switch (account)
            {
                // Mirrors the device login in Login's default branch: the Android or iOS device
                // link on those platforms, and a custom-ID link elsewhere.
                case TypeOfAccount.DeviceId:
                    if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
                    {
                        var req = new LinkAndroidDeviceIDRequest
                        {
                            AndroidDeviceId = tokenOrId,
                            ForceLink = forceLink
                        };
                        PlayFabClientAPI.LinkAndroidDeviceID(req, OnLinkAccountOrDevice, OnLinkAccountError);
                        return;
                    }
                    if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
                    {
                        LinkIOSDeviceIDRequest req = new LinkIOSDeviceIDRequest
                        {
                            DeviceId = tokenOrId,
                            ForceLink = forceLink
                        };
                        PlayFabClientAPI.LinkIOSDeviceID(req, OnLinkAccountOrDevice, OnLinkAccountError);
                        return;
                    }
                    var customIdRequest = new LinkCustomIDRequest
                    {
                        ForceLink = forceLink,
                        CustomId = tokenOrId
                    };
                    PlayFabClientAPI.LinkCustomID(customIdRequest, OnLinkAccountOrDevice, OnLinkAccountError);
                    return;
                // Each provider case has its own block, so every case can declare a local named
                // req.
                case TypeOfAccount.GoolgeAccount:
                {
                    LinkGoogleAccountRequest req = new LinkGoogleAccountRequest
                    {
                        ServerAuthCode = tokenOrId,
                        ForceLink = forceLink
                    };
                    PlayFabClientAPI.LinkGoogleAccount(req, OnLinkAccountOrDevice, OnLinkAccountError);
                }
                    return;
                case TypeOfAccount.Facebook:
                {
                    LinkFacebookAccountRequest req = new LinkFacebookAccountRequest
                    {
                        AccessToken = tokenOrId,
                        ForceLink = forceLink
                    };
                    PlayFabClientAPI.LinkFacebookAccount(req, OnLinkAccountOrDevice, OnLinkAccountError);
                }
                    return;
                case TypeOfAccount.Steam:
                {
                    LinkSteamAccountRequest req = new LinkSteamAccountRequest
                    {
                        ForceLink = forceLink,
                        SteamTicket = tokenOrId
                    };
                    PlayFabClientAPI.LinkSteamAccount(req, OnLinkAccountOrDevice, OnLinkAccountError);
                }
                    return;
                case TypeOfAccount.GameCenter:
                {
                    LinkGameCenterAccountRequest req = new LinkGameCenterAccountRequest
                    {
                        ForceLink = forceLink,
                        GameCenterId = tokenOrId
                    };
                    PlayFabClientAPI.LinkGameCenterAccount(req, OnLinkAccountOrDevice, OnLinkAccountError);
                }
                    return;
                case TypeOfAccount.Twitch:
                {
                    var req = new LinkTwitchAccountRequest
                    {
                        ForceLink = forceLink,
                        AccessToken = tokenOrId
                    };
                    PlayFabClientAPI.LinkTwitch(req, OnLinkAccountOrDevice, OnLinkAccountError);
                }
                    return;
                // Any other type, such as PlayFab, Email or Kongregate, only logs a message; no
                // request is sent and no event follows.
                default:
                    LogMessage(string.Format("Link {0} account was not implemented", account));
                    break;
            }
        }

        /// <summary>
        /// LinkedAccountAlreadyClaimed goes only to AlreadyLinkedEH and is not logged as an error.
        /// Every other failure goes through OnError, tagged Linking.
        /// </summary>
        private void OnLinkAccountError(PlayFabError error)
        {
            if (error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed)
            {
                if (AlreadyLinkedEH != null)
                {
                    AlreadyLinkedEH.Invoke();
                }
            }
            else
            {
                OnError(TypeOfBackendOperation.Linking, error);
            }
        }

        /// <summary>
        /// A successful link is logged and raised through AccountLinkingEH.
        /// </summary>
        private void OnLinkAccountOrDevice(PlayFabResultCommon result)
        {
            LogMessage("Successful account linking for request: " + result.Request.GetType().Name);
            if (AccountLinkingEH != null)
            {
                AccountLinkingEH.Invoke();
            }
        }

        public void GetServerTime()
        {
            var req = new GetTimeRequest();
            PlayFabClientAPI.GetTime(req, OnServerTime, OnServerTimeError);
        }

        /// <summary>
        /// Passes PlayFab's server time through unchanged to ServerTimeEH listeners.
        /// </summary>
        private void OnServerTime(GetTimeResult result)
        {
            if (ServerTimeEH != null)
            {
                ServerTimeEH.Invoke(result.Time);
            }
        }

        private void OnServerTimeError(PlayFabError error)
        {
            OnError(TypeOfBackendOperation.ServerTime, error);
        }

        /// <summary>
        /// Wraps one key/value pair in a dictionary and sends it through the dictionary overload.
        /// </summary>
        public void UpdateUserData(string key, string value, bool isPublic)
        {
            var data = new Dictionary<string, string> {{key, value}};
            UpdateUserData(data, isPublic);
        }

        /// <summary>
        /// isPublic sets one permission, Public or Private, that applies to every key in the
        /// request.
        /// </summary>
        public void UpdateUserData(Dictionary<string, string> data, bool isPublic)
        {
            var permission = isPublic ? UserDataPermission.Public : UserDataPermission.Private;
            var request = new UpdateUserDataRequest {Data = data, Permission = permission};
            UpdateUserData(request);
        }

        /// <summary>
        /// Removes keys through the same update call; the request carries no Data, so only
        /// deletions are sent.
        /// </summary>
        public void RemoveUserDataKeys(List<string> keys)
        {
            var request = new UpdateUserDataRequest {KeysToRemove = keys};
            UpdateUserData(request);
        }

        public void RemoveUserDataKey(string key)
        {
            var keys = new List<string> {key};
            RemoveUserDataKeys(keys);
        }

        /// <summary>
        /// All four public write and delete overloads end here. Success therefore always logs and
        /// raises UserDataUpdatedEH, and failure reports UpdateUserData through OnError.
        /// </summary>
        private void UpdateUserData(UpdateUserDataRequest request)
        {
            PlayFabClientAPI.UpdateUserData(request, OnUpdateUserData, OnUpdateUserDataError);
        }

        private void OnUpdateUserData(UpdateUserDataResult result)
        {
            LogMessage("User data updated");
            OnUserDataUpdated();
        }

        private void OnUpdateUserDataError(PlayFabError error)
        {
            OnError(TypeOfBackendOperation.UpdateUserData, error);
        }

        /// <summary>
        /// Protected virtual so a subclass can extend it. Copying the delegate to a local keeps the
        /// null check and the call on the same handler list.
        /// </summary>
        protected virtual void OnUserDataUpdated()
        {
            Action handler = UserDataUpdatedEH;
            if (handler != null)
            {
                handler();
            }
        }

        //Store
        public void RequestCatalog(string catalogVersion)
        {
            var req = new GetCatalogItemsRequest {CatalogVersion = "1"};
            PlayFabClientAPI.GetCatalogItems(
                req, OnGetCatalog, OnGetCatalogError);
        }

        /// <summary>
        /// Replaces the cached list wholesale instead of merging, so items missing from the new
        /// catalog also drop out of GetCalogItem.
        /// </summary>
        private void OnGetCatalog(GetCatalogItemsResult result)
        {
            catalog.Clear();
            catalog.AddRange(result.Catalog);
            if (CatalogEH != null)
            {
                CatalogEH.Invoke(result.Catalog);
            }
        }

        private void OnGetCatalogError(PlayFabError error)
        {
            OnError(TypeOfBackendOperation.Catalog, error);
        }

        /// <summary>
        /// Linear search of the cached catalog by ItemId. It returns null when the catalog is empty
        /// or no item matches.
        /// </summary>
        public CatalogItem GetCalogItem(string itemId)
        {
            return catalog.FirstOrDefault(x => x.ItemId == itemId);
        }

        private void LogMessage(string message)
        {
            if (IsLogEnabled)
            {
                Debug.Log(message);
            }
        }

        /// <summary>
        /// Shared failure path. It logs the operation and the HTTP code with the message whatever
        /// IsLogEnabled is, then raises ErrorEH.
        /// </summary>
        private void OnError(TypeOfBackendOperation operationType, PlayFabError error)
        {
            Debug.LogError("Error in operation: " + operationType);
            Debug.LogError(error.HttpCode + ": " + error.ErrorMessage);
            if (ErrorEH != null)
            {
                ErrorEH.Invoke(operationType, error.ErrorMessage, error.HttpCode);
            }
        }
    }
}
