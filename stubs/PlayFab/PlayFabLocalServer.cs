// Stand-in for the game's PlayFab title server (PlayFab): accounts, identities, user data, friends, title data and catalogs in <persistentDataPath>/playfab.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace PlayFab
{
    /// <summary>
    /// One server per data file: when Application.persistentDataPath changes, the server loads that
    /// folder's file and the session ends, as on another device. Each answer returns either a
    /// result or a PlayFabError. BAT_PLAYFAB_DATA names a folder for a server that several data
    /// folders (devices) share.
    /// </summary>
    public static class PlayFabLocalServer
    {
        public const string FileName = "playfab.json";

        /// <summary>
        /// Identities by kind ("CustomId", "Facebook", "Email", ...); Password serves the
        /// Username and Email logins.
        /// </summary>
        public class Account
        {
            public string PlayFabId;
            public string Password;
            public Dictionary<string, string> Ids = new Dictionary<string, string>();
            public Dictionary<string, UserDataRecord> UserData = new Dictionary<string, UserDataRecord>();
            public List<string> Friends = new List<string>();
        }

        public class Data
        {
            public Dictionary<string, string> TitleData = new Dictionary<string, string>();
            public Dictionary<string, List<CatalogItem>> Catalogs = new Dictionary<string, List<CatalogItem>>();
            public List<Account> Accounts = new List<Account>();
        }

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            Converters = { new StringEnumConverter() }
        };

        private static string path;
        private static Data data;
        private static Account current;

        private static Data Store
        {
            get
            {
                var file = Path.Combine(Environment.GetEnvironmentVariable("BAT_PLAYFAB_DATA") ?? Application.persistentDataPath, FileName);
                if (file != path)
                {
                    path = file;
                    current = null;
                    data = File.Exists(file) ? JsonConvert.DeserializeObject<Data>(File.ReadAllText(file), settings) : new Data();
                }
                return data;
            }
        }

        public static bool IsLoggedIn
        {
            get { return Store != null && current != null; }
        }

        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(data, settings));
        }

        private static PlayFabError Error(PlayFabErrorCode code, int httpCode, string message)
        {
            return new PlayFabError { Error = code, HttpCode = httpCode, ErrorMessage = message };
        }

        private static PlayFabError NotLoggedIn()
        {
            return IsLoggedIn ? null : Error(PlayFabErrorCode.NotAuthenticated, 401, "Must be logged in to call this method");
        }

        private static Account Find(string kind, string id)
        {
            string value;
            return Store.Accounts.FirstOrDefault(a => a.Ids.TryGetValue(kind, out value) && value == id);
        }

        /// <summary>
        /// A password is given only by the Username and Email logins, which never create an account.
        /// </summary>
        public static object Login(string kind, string id, string password, bool createAccount, GetPlayerCombinedInfoRequestParams info)
        {
            if (string.IsNullOrEmpty(id))
            {
                return Error(PlayFabErrorCode.InvalidParams, 400, "Missing " + kind);
            }
            var account = Find(kind, id);
            bool created = false;
            if (account == null)
            {
                if (!createAccount)
                {
                    return Error(PlayFabErrorCode.AccountNotFound, 400, "User not found");
                }
                account = new Account { PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant() };
                account.Ids[kind] = id;
                Store.Accounts.Add(account);
                Save();
                created = true;
            }
            else if (password != null && password != account.Password)
            {
                return Error(PlayFabErrorCode.InvalidUsernameOrPassword, 400, "Invalid username or password");
            }
            // Logging in gives no session ticket; the stub keeps only this one static account, so
            // a single player is logged in at a time and a new login replaces it, where PlayFab
            // issues a SessionTicket for each login.
            current = account;

            var payload = new GetPlayerCombinedInfoResultPayload();
            if (info != null && info.GetUserData)
            {
                payload.UserData = new Dictionary<string, UserDataRecord>(account.UserData);
            }
            if (info != null && info.GetTitleData)
            {
                payload.TitleData = Store.TitleData
                    .Where(p => info.TitleDataKeys == null || info.TitleDataKeys.Contains(p.Key))
                    .ToDictionary(p => p.Key, p => p.Value);
            }
            return new LoginResult
            {
                PlayFabId = account.PlayFabId,
                NewlyCreated = created,
                SettingsForUser = new UserSettings(),
                InfoResultPayload = payload
            };
        }

        /// <summary>
        /// An identity of another account, or a second one of a kind this account already has, is
        /// refused unless forceLink moves it here.
        /// </summary>
        public static PlayFabError Link(string kind, string id, bool forceLink)
        {
            var error = NotLoggedIn();
            if (error != null)
            {
                return error;
            }
            if (string.IsNullOrEmpty(id))
            {
                return Error(PlayFabErrorCode.InvalidParams, 400, "Missing " + kind);
            }
            var owner = Find(kind, id);
            if (owner == current)
            {
                return null;
            }
            if (!forceLink && owner != null)
            {
                return Error(PlayFabErrorCode.LinkedAccountAlreadyClaimed, 400, "This " + kind + " is already linked to another player");
            }
            if (!forceLink && current.Ids.ContainsKey(kind))
            {
                return Error(PlayFabErrorCode.AccountAlreadyLinked, 400, "This player already has a " + kind);
            }
            if (owner != null)
            {
                owner.Ids.Remove(kind);
            }
            current.Ids[kind] = id;
            Save();
            return null;
        }

        public static PlayFabError UpdateUserData(UpdateUserDataRequest request)
        {
            var error = NotLoggedIn();
            if (error != null)
            {
                return error;
            }
            if (request.Data != null)
            {
                foreach (var pair in request.Data)
                {
                    current.UserData[pair.Key] = new UserDataRecord
                    {
                        Value = pair.Value,
                        Permission = request.Permission ?? UserDataPermission.Private
                    };
                }
            }
            if (request.KeysToRemove != null)
            {
                foreach (var key in request.KeysToRemove)
                {
                    current.UserData.Remove(key);
                }
            }
            Save();
            return null;
        }

        public static object GetTime()
        {
            return (object)NotLoggedIn() ?? new GetTimeResult { Time = DateTime.UtcNow };
        }

        /// <summary>
        /// An unknown catalog version answers an empty catalog.
        /// </summary>
        public static object GetCatalog(string version)
        {
            List<CatalogItem> items;
            // A null version looks up the catalog stored under an empty-string key, where PlayFab
            // answers a null CatalogVersion with the title's primary catalog.
            Store.Catalogs.TryGetValue(version ?? string.Empty, out items);
            return (object)NotLoggedIn() ?? new GetCatalogItemsResult { Catalog = new List<CatalogItem>(items ?? new List<CatalogItem>()) };
        }

        public static object GetFriends()
        {
            return (object)NotLoggedIn() ?? new GetFriendsListResult
            {
                Friends = current.Friends.Select(id => new FriendInfo { FriendPlayFabId = id }).ToList()
            };
        }

        /// <summary>
        /// The title's one cloud script, "getFriendsChars": {"friends":[{playerId, characterId,
        /// playerName}]} for each friend who has saved player data (user data key "player").
        /// </summary>
        public static object ExecuteCloudScript(string functionName)
        {
            var error = NotLoggedIn();
            if (error != null)
            {
                return error;
            }
            if (functionName != "getFriendsChars")
            {
                return Error(PlayFabErrorCode.CloudScriptNotFound, 400, "No cloud script function " + functionName);
            }
            var friends = new List<JsonObject>();
            foreach (var id in current.Friends)
            {
                var friend = Store.Accounts.FirstOrDefault(a => a.PlayFabId == id);
                UserDataRecord record;
                if (friend == null || !friend.UserData.TryGetValue("player", out record) || string.IsNullOrEmpty(record.Value))
                {
                    continue;
                }
                // This stub builds the function's result in C# from the friends' stored "player"
                // JSON and returns it as a JsonObject, where PlayFab runs the title's uploaded
                // CloudScript and can report script errors inside the result.
                var player = JObject.Parse(record.Value);
                friends.Add(new JsonObject
                {
                    { "playerId", id },
                    { "characterId", (string)player["characterId"] },
                    { "playerName", (string)player["playerName"] }
                });
            }
            return new ExecuteCloudScriptResult { FunctionResult = new JsonObject { { "friends", friends } } };
        }
    }
}
