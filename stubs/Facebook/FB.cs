// Stand-in for Facebook.Unity.FB (Facebook SDK): signs in a local user kept in PlayerPrefs; answers arrive on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using StandIns;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// The local user's id is made once from the machine's user name and kept in PlayerPrefs with
    /// the granted permissions, so a later start (FB.Init) finds the session again, as the SDK's
    /// cached token does. A session belongs to the data folder it was started in.
    /// </summary>
    public static class FB
    {
        private const string UserIdKey = "FacebookStandIn.UserId";
        private const string PermissionsKey = "FacebookStandIn.Permissions";

        private static string initializedIn;
        private static int callbackId;

        public static bool IsInitialized
        {
            get { return initializedIn != null && initializedIn == Application.persistentDataPath; }
        }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            LaterFrame.Run(() =>
            {
                initializedIn = Application.persistentDataPath;
                AccessToken.CurrentAccessToken = PlayerPrefs.HasKey(PermissionsKey)
                    ? new AccessToken(LocalUserId(), PlayerPrefs.GetString(PermissionsKey, string.Empty).Split(','))
                    : null;
                Debug.Log("Facebook: initialized, " + (IsLoggedIn ? "signed in as " + AccessToken.CurrentAccessToken.UserId : "not signed in"));
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        /// <summary>
        /// The SDK reports an app activation event to Facebook; this stub only writes a log line.
        /// </summary>
        public static void ActivateApp()
        {
            Debug.Log("Facebook: app activated");
        }

        /// <summary>
        /// Unlike the SDK, which shows a login dialog the user may cancel or partly decline, this
        /// signs in at once and grants every requested permission, so declined_permissions is
        /// always empty.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var granted = permissions.ToArray();
            LaterFrame.Run(() =>
            {
                if (!IsInitialized)
                {
                    Answer(callback, Failure("FB.Init() has not been called"));
                    return;
                }
                var token = new AccessToken(LocalUserId(), granted);
                AccessToken.CurrentAccessToken = token;
                PlayerPrefs.SetString(PermissionsKey, string.Join(",", granted));
                Debug.Log("Facebook: signed in local user " + token.UserId);
                Answer(callback, new FacebookResult(new Dictionary<string, object>
                {
                    { "permissions", string.Join(",", granted) },
                    { "expiration_timestamp", new DateTimeOffset(token.ExpirationTime).ToUnixTimeSeconds() },
                    { "access_token", token.TokenString },
                    { "user_id", token.UserId },
                    { "last_refresh", new DateTimeOffset(token.LastRefresh.Value).ToUnixTimeSeconds() },
                    { "granted_permissions", granted },
                    { "declined_permissions", string.Empty },
                    { "callback_id", ++callbackId }
                }));
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            PlayerPrefs.DeleteKey(PermissionsKey);
            Debug.Log("Facebook: signed out");
        }

        /// <summary>
        /// "me/invitable_friends": the local user has no Facebook friends. "/me/picture": a picture
        /// file in the data folder, which may be absent.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            // Any query other than the two handled fails, and the method argument is ignored,
            // whereas the SDK sends the query to the Graph API.
            LaterFrame.Run(() =>
            {
                if (!IsLoggedIn)
                {
                    Answer(callback, Failure("An active access token must be used to query information about the current user."));
                }
                else if (query.Contains("invitable_friends"))
                {
                    Answer(callback, new FacebookResult(new Dictionary<string, object> { { "data", new object[0] } }));
                }
                else if (query.Contains("me/picture"))
                {
                    var file = Path.Combine(Application.persistentDataPath, "facebook_" + AccessToken.CurrentAccessToken.UserId + ".png");
                    Answer(callback, new FacebookResult(new Dictionary<string, object>
                    {
                        { "data", new Dictionary<string, object> { { "url", new Uri(file).AbsoluteUri }, { "is_silhouette", !File.Exists(file) } } }
                    }));
                }
                else
                {
                    Answer(callback, Failure("Unsupported Graph query " + query));
                }
            });
        }

        /// <summary>
        /// No request dialog is shown: every id in to is reported as sent, and filters, excludeIds,
        /// maxRecipients, data and title are ignored, where the SDK lets the user pick and confirm
        /// recipients.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            var recipients = to.ToArray();
            LaterFrame.Run(() =>
            {
                if (!IsLoggedIn)
                {
                    Answer(callback, Failure("Not signed in"));
                    return;
                }
                Debug.Log("Facebook: app request \"" + message + "\" to " + string.Join(",", recipients));
                Answer(callback, new FacebookResult(new Dictionary<string, object>
                {
                    { "request", (++callbackId).ToString() },
                    { "to", recipients }
                }));
            });
        }

        private static FacebookResult Failure(string error)
        {
            Debug.Log("Facebook: " + error);
            return new FacebookResult(new Dictionary<string, object> { { "error", error } }, error);
        }

        private static void Answer<T>(FacebookDelegate<T> callback, FacebookResult result) where T : class, IResult
        {
            if (callback != null)
            {
                callback(result as T);
            }
        }

        private static string LocalUserId()
        {
            if (!PlayerPrefs.HasKey(UserIdKey))
            {
                var hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.UserName));
                PlayerPrefs.SetString(UserIdKey, (BitConverter.ToUInt64(hash, 0) % 900000000000000UL + 100000000000000UL).ToString());
            }
            return PlayerPrefs.GetString(UserIdKey, string.Empty);
        }
    }
}
