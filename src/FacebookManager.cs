/*
 * Wraps the Facebook Unity SDK in one shared manager for initialization, read-permission login,
 * logout, Graph requests for invitable friends and the profile picture, and single-recipient app
 * invitations. IsNormalResult screens each SDK callback first and reports failures through
 * ErrorMessage. The result is then parsed with JsonUtility or the result dictionary and forwarded
 * through a protected virtual On... method, which raises the matching event or delegate. The last
 * login result is kept in loginResult and backs AccessToken. InitFacebook must run before the
 * other calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace BAT
{
    public class FacebookManager : Singleton<FacebookManager>
    {
        /// <summary>
        /// LoggedIn, ProfilePictureUrl and InitFacebookEH are events, so outside code can only
        /// subscribe to them. The other callbacks are public delegate fields that any caller may
        /// also reassign or invoke.
        /// </summary>
        public event Action<FLoginResult>    LoggedIn;
        public event Action<string>    ProfilePictureUrl;
        public Action <FUser[]>   FreindsDataReceived;
        public Action                LoggedOut;
        public Action                InvitationSent;
        public Action<string>    ErrorMessage;
        public event Action                InitFacebookEH;

        [SerializeField]
        public string[]  permissions = new string[] { "public_profile", "user_friends" };
        private FLoginResult    loginResult;
        public string PictureUrl;

        /// <summary>
        /// Empty string until OnLoggedIn has stored a login result.
        /// </summary>
        public string    AccessToken
        {
            get { return loginResult == null ? string.Empty : loginResult.access_token; }
        }

        public bool IsInitialized
        {
            get { return FB.IsInitialized; }
        }
        
        public bool IsLoggedIn
        {
            get { return FB.IsLoggedIn; }
        }

        public void InitFacebook()
        {
            FB.Init(InitCallback);
        }

       public void LogIn()
        {
            // With a live session no dialog is shown. Subscribers get the stored result again,
            // which InitCallback filled in when the session was restored.
            if (IsLoggedIn) {
                OnLoggedIn(loginResult);
                return;
            }
            FB.LogInWithReadPermissions(permissions, LoginCallback);
        }

        public void LogOut()
        {
            FB.LogOut();
            OnLoggedOut();
        }
        
        public void RequestFriends()
        {
            FB.API("me/invitable_friends", HttpMethod.GET, FriendsDataCallback);
        }

        public void RequestProfilePicture()
        {
            // With redirect=false the Graph API answers with JSON holding data.url instead of the
            // image itself, and ProfilePhotoCallback reads that url.
            FB.API("/me/picture?redirect=false", HttpMethod.GET, ProfilePhotoCallback);
        }
 
        public void SendInvitation(FUser user, string message)
        {
            SendInvitation(user.id, message);
        }

        public void SendInvitation(string userId, string message)
        {
            // Arguments in order: message, the single recipient, no filters, no excluded ids, at
            // most one recipient, empty data, and the application's product name as the dialog
            // title.
            FB.AppRequest(message,
                new string[] { userId },
                null,
                null,
                1,
                string.Empty,
                Application.productName,
                InvitationCallback);
        }
 
        private void InitCallback()
        {
            FB.ActivateApp();
            // InitFacebookEH subscribers run before a restored session is reported through
            // LoggedIn.
            InitFacebookEH?.Invoke();
            if (IsLoggedIn) {
                loginResult = new FLoginResult();
                var accessToken = Facebook.Unity.AccessToken.CurrentAccessToken;
                loginResult.user_id = accessToken.UserId;
                loginResult.access_token = accessToken.TokenString;
                // Permissions are joined with trailing commas and then trimmed, e.g.
                // public_profile and user_friends give "public_profile,user_friends".
                foreach (var perm in accessToken.Permissions) {
                    loginResult.permissions += perm + ',';
                }
                loginResult.permissions = loginResult.permissions.Trim(',');
                // Times are stored as DateTime.ToBinary values. last_refresh stays 0 when the
                // token has no refresh time.
                loginResult.expiration_timestamp = accessToken.ExpirationTime.ToBinary();
                if (accessToken.LastRefresh.HasValue) {
                    loginResult.last_refresh = accessToken.LastRefresh.Value.ToBinary();
                }
                OnLoggedIn(loginResult);
            }
        }
        
        private void LoginCallback(ILoginResult result)
        {
            if (!IsNormalResult(result, "LOGIN")) {
                return;
            }
            Debug.Log("Facebook Ok!");
            // The raw JSON is mapped by field name onto FLoginResult, so its fields use the JSON's
            // snake_case keys. Fields absent from the JSON keep their default values.
            var logResult = JsonUtility.FromJson<FLoginResult>(result.RawResult);
            if (IsLoggedIn) OnLoggedIn(logResult);
        }
        
        private void FriendsDataCallback(IGraphResult result)
        {
            if (!IsNormalResult(result, "FRIENDS")) {
                return;
            }
            // The response is expected to be an object whose data array of users matches
            // FFriends.data.
            var friendsObjects = JsonUtility.FromJson<FFriends>(result.RawResult);
            OnFreindsDataReceived(friendsObjects.data);
        }

        private void ProfilePhotoCallback(IGraphResult result)
        {
            if (!IsNormalResult(result, "PROFILE_FOTO")) {
                return;
            }
            var pictureData = result.ResultDictionary["data"] as IDictionary;
            // A missing or non-dictionary data entry ends the request without any error message.
            if (pictureData == null) return;
            PictureUrl = pictureData["url"] as string;
            OnProfilePictureUrl(PictureUrl);
        }

        private void InvitationCallback(IAppRequestResult result)
        {
            if (!IsNormalResult(result, "INVITATION")) {
                return;
            }
            OnInvitationSent();
        }

        protected virtual void OnFreindsDataReceived(FUser[] friends)
        {
            FreindsDataReceived?.Invoke(friends);
        }
        
        protected virtual void OnLoggedIn(FLoginResult result)
        {
            loginResult = result;
            LoggedIn?.Invoke(result);
        }
        
        protected virtual void OnProfilePictureUrl(string url)
        {
            ProfilePictureUrl?.Invoke(url);
        }

        protected virtual void OnLoggedOut()
        {
            LoggedOut?.Invoke();
        }
        
        protected virtual void OnErrorMessage(string message)
        {
            ErrorMessage?.Invoke(message);
        }
        
        protected virtual void OnInvitationSent()
        {
            InvitationSent?.Invoke();
        }
        
        /// <summary>
        /// Checks run in this order: null response, error text, cancellation, then an empty or "{}"
        /// body. The first match sends a message such as "LOGIN: cancelled" to ErrorMessage and
        /// returns false.
        /// </summary>
        private bool IsNormalResult(IResult result, string tagStr)
        {
            if (result == null) {
                OnErrorMessage(string.Format("{0}: no response", tagStr));
                return false;
            }
            if (!string.IsNullOrEmpty(result.Error)) {
                OnErrorMessage(string.Format("{0}: error={1}", tagStr, result.Error));
                return false;
            }
            if (result.Cancelled) {
                OnErrorMessage(string.Format("{0}: cancelled", tagStr));
                return false;
            }
            if (string.IsNullOrEmpty(result.RawResult) || result.RawResult == "{}") {
                OnErrorMessage(string.Format("{0}: empty response", tagStr));
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Serializable so JsonUtility can fill it from the login JSON. InitCallback also builds one by
    /// hand from the current access token.
    /// </summary>
    [Serializable]
    public class FLoginResult
    {
        public string permissions;
        public long expiration_timestamp;
        public string access_token;
        public string user_id;
        public long last_refresh;
        public string[] granted_permissions;
        public string declined_permissions;
        public int callback_id;
        public bool opened;
    }
    [Serializable]
    public class FFriends
    {
        public FUser[] data;
    }
    [Serializable]
    public struct FUser
    {
        public string id;
        public string name;
        public FPicture picture;

        public string PictureUrl => picture.data.url;

        public override string ToString()
        {
            return string.Format("id={0}; name={1}; picture={2}", id, name, picture.data.url);
        }
    }
}
