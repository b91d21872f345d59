/*
 * Runs the game against a local S3-compatible content store, started by shell scripts, and a local
 * PlayFab server kept as a JSON file. The tests check that configs, the required version and a
 * lost connection come from the store, and that saved progress, Facebook linking and friends go
 * through the server. The ContentStore fixture picks a free loopback port, exports it as
 * BAT_S3_ENDPOINT, switches LoadingScene to online and starts the store once for the class.
 * Disposing it stops the store and undoes both settings. Every test in the class shares that
 * fixture and its bucket, so a test that changes store objects or stops the store puts them back
 * in a finally block. Saved server state is checked by reading the JSON file under the data path
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using BAT.Backend;
using BAT.Host;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

namespace BAT.Tests
{
    /// <summary>
    /// The local content store (stubs/s3) on a free port for the online tests, and the host started online.
    /// </summary>
    public sealed class ContentStore : IDisposable
    {
        /// <summary>
        /// Base URL of the store. The game receives it through BAT_S3_ENDPOINT, and Put and Delete
        /// use it for their S3 clients.
        /// </summary>
        public readonly string Endpoint;
        /// <summary>
        /// Kept as a string because it is passed as the only argument to the start and stop
        /// scripts.
        /// </summary>
        private readonly string port;

        public ContentStore()
        {
            // Binding to port 0 lets the OS choose a free loopback port. The listener is stopped
            // right away so that the store script can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Endpoint = "http://127.0.0.1:" + port;
            // Set before the store starts and before any test runs, so every game start in this
            // class reads from the local store.
            Environment.SetEnvironmentVariable("BAT_S3_ENDPOINT", Endpoint);
            // Online loading stays on for the whole class and is switched off again in Dispose.
            LoadingScene.Online = true;
            Start();
        }

        /// <summary>
        /// Tests can call Start and Stop again on the running fixture, for example to take the
        /// store away and bring it back.
        /// </summary>
        public void Start() => Script("start.sh");

        public void Stop() => Script("stop.sh");

        public void Put(string key, string body)
        {
            // Each call builds a fresh client with fixed local credentials pointing at Endpoint.
            // It blocks on the upload, so the object is in the bucket before the test goes on.
            using (var s3 = new AmazonS3Client(new BasicAWSCredentials("local", "local"), new AmazonS3Config { ServiceURL = Endpoint }))
            {
                s3.PutObjectAsync(new PutObjectRequest { BucketName = "bat-content", Key = key, ContentBody = body }).Wait();
            }
        }

        /// <summary>
        /// Removes an object so the store lacks that key. Like Put, it blocks until the request
        /// completes.
        /// </summary>
        public void Delete(string key)
        {
            using (var s3 = new AmazonS3Client(new BasicAWSCredentials("local", "local"), new AmazonS3Config { ServiceURL = Endpoint }))
            {
                s3.DeleteObjectAsync(new DeleteObjectRequest { BucketName = "bat-content", Key = key }).Wait();
            }
        }

        private void Script(string name)
        {
            var dir = AppContext.BaseDirectory;
            // Walks up from the test binary folder until a folder containing stubs/s3/<name> is
            // found. TrimEnd makes GetDirectoryName return the parent: "/repo/bin/Debug/" becomes
            // "/repo/bin/Debug" and then "/repo/bin".
            while (!File.Exists(Path.Combine(dir, "stubs/s3", name)))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            // Runs the script with bash and the port. A non-zero exit code fails the current test,
            // or the fixture constructor if it happens during the first start.
            using (var process = Process.Start("bash", new[] { Path.Combine(dir, "stubs/s3", name), port }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        /// <summary>
        /// Stops the store first, then restores offline loading and clears the endpoint so later
        /// test classes start offline.
        /// </summary>
        public void Dispose()
        {
            Stop();
            LoadingScene.Online = false;
            Environment.SetEnvironmentVariable("BAT_S3_ENDPOINT", null);
        }
    }

    /// <summary>
    /// xUnit builds a single ContentStore and passes it to every test in this class, so the store
    /// keeps running between tests.
    /// </summary>
    public class OnlineTests : IClassFixture<ContentStore>
    {
        private readonly ContentStore store;

        public OnlineTests(ContentStore store)
        {
            this.store = store;
        }

        [Fact]
        public void ConfigsComeFromTheStoreAndProgressIsFoundOnTheServer()
        {
            // The store copy differs from the bundled player.json only in the starting soft
            // amount, 1234 instead of 1500. The balance therefore shows which source the game
            // loaded.
            var player = File.ReadAllText(Path.Combine(Application.dataPath, "Resources/Release/player.json"));
            store.Put("Release/player.json", player.Replace("\"amount\":1500", "\"amount\":1234"));
            // A config the store lacks keeps the bundled one.
            var boosters = File.ReadAllText(Path.Combine(Application.dataPath, "Resources/Release/boosters.json"));
            // The bundled text was read first so that the finally block can upload it again.
            store.Delete("Release/boosters.json");
            string dataPath;
            try
            {
                // StartToMenu returns this run's data path, which is used below to read the server
                // file and to restart.
                dataPath = GameHost.StartToMenu();
                Assert.Equal(1234, PlayerManager.Instance.GetCurrencyBalance("soft"));
            }
            finally
            {
                // Runs even when the assertion fails, so later tests in the shared fixture see the
                // shipped configs again.
                store.Put("Release/player.json", player);
                store.Put("Release/boosters.json", boosters);
            }

            // Values saved while a save is on its way keep their own visibility, and a batch adds to them.
            BackendManager.Instance.UpdateUserData("first", "1", true);
            BackendManager.Instance.UpdateUserData("private", "2", false);
            BackendManager.Instance.UpdateUserData("public", "3", true);
            BackendManager.Instance.UpdateUserData(new Dictionary<string, string> { { "batch", "4" } }, true);
            Engine.Run(1f);
            // Single requires exactly one account in this run's server file; its user data records
            // carry the permission each key was saved with.
            var saved = JsonConvert.DeserializeObject<PlayFabLocalServer.Data>(File.ReadAllText(Path.Combine(dataPath, PlayFabLocalServer.FileName))).Accounts.Single().UserData;
            Assert.Equal(UserDataPermission.Private, saved["private"].Permission);
            Assert.Equal(UserDataPermission.Public, saved["public"].Permission);

            // A restart on the same data path must bring back the 1234 balance from saved
            // progress, without falling into offline mode.
            GameHost.Restart(dataPath);
            GameHost.Tap("CloseButton");
            GameHost.AssertScene("menuScene");
            Assert.Equal(1234, PlayerManager.Instance.GetCurrencyBalance("soft"));
            Assert.False(BackendManager.Instance.IsOfflineMode);
        }

        [Fact]
        public void RequiredVersionAboveTheBuildShowsTheUpdateScreenAndOneBelowPasses()
        {
            // 99.0.0 is above the build's version, so loading stops on the update screen and
            // GameManager never initialises. Later, 0.9.5 is below it, so StartToMenu gets
            // through.
            store.Put("Release/requiredVersion.json", "{\"version\":\"99.0.0\"}");
            try
            {
                GameHost.Start();
                GameHost.Tap("CloseButton");
                Assert.True(Engine.RunUntil(() => GuiRequiredUpdateScreen.Instance.IsActive, 30f));
                Assert.False(GameManager.Instance.IsInited);

                store.Put("Release/requiredVersion.json", "{\"version\":\"0.9.5\"}");
                GameHost.StartToMenu();
            }
            finally
            {
                // Sets the required version to the build's own version, so other tests pass the
                // check.
                store.Put("Release/requiredVersion.json", "{\"version\":\"" + Application.version + "\"}");
            }
        }

        [Fact]
        public void NoConnectionScreenRetriesOnceTheStoreIsBack()
        {
            // The store is down before the game starts, so loading cannot reach it. The test then
            // waits up to 30 seconds of engine time for the no-connection screen.
            store.Stop();
            try
            {
                GameHost.Start();
                GameHost.Tap("SkipTutorialToggle");
                GameHost.Tap("CloseButton");
                Assert.True(Engine.RunUntil(() => GuiNoConnectionScreen.Instance.IsActive, 30f));
            }
            finally
            {
                // Brought back in finally so the shared fixture is running again even if the wait
                // failed. The TryButton tap below then retries the load and must reach the menu.
                store.Start();
            }
            GameHost.Tap("TryButton");
            GameHost.AssertScene("menuScene");
        }

        [Fact]
        public void FacebookLinkedByOnePlayerIsOfferedToTheSecond()
        {
            // A fresh folder per run, given through BAT_PLAYFAB_DATA, puts both players on one
            // server file that no other test uses.
            var server = Path.Combine(Path.GetTempPath(), "bat-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("BAT_PLAYFAB_DATA", server);
            try
            {
                var firstData = GameHost.StartToMenu();
                int linked = 0;
                // Counts AccountLinkingEH raises. The first link raises it once and needs no
                // confirmation, because no account holds the Facebook id yet.
                BackendManager.Instance.AccountLinkingEH += () => linked++;
                GameHost.Tap("SettingsButton");
                GameHost.Tap("FacebookButton");
                Assert.Equal(1, linked);
                Assert.False(GuiConfirmPopup.Instance.ConfirmPopup.activeSelf);
                var first = PlayerManager.Instance.PlayerId;
                Assert.Equal(first, FacebookOwner(server));

                // A different device id makes the next start log in as a new player on the same
                // server.
                Environment.SetEnvironmentVariable("BAT_DEVICE_ID", "second-device");
                GameHost.StartToMenu();
                // Changes the second player's hard currency, which the first device is later
                // expected to show (150 hard).
                GameHost.Tap("Add_hard");
                GameHost.Tap("SettingsButton");
                GameHost.Tap("FacebookButton");
                // The id is owned by the first player, so a confirmation opens and ownership stays
                // unchanged until YesButton moves it to the second player.
                Assert.True(GuiConfirmPopup.Instance.ConfirmPopup.activeSelf);
                Assert.Equal(first, FacebookOwner(server));
                GameHost.Tap("YesButton");
                Assert.Equal(PlayerManager.Instance.PlayerId, FacebookOwner(server));
                Assert.NotEqual(first, PlayerManager.Instance.PlayerId);

                // The first device, logging in with that Facebook, shows the second player's progress and keeps it on a save.
                Environment.SetEnvironmentVariable("BAT_DEVICE_ID", null);
                // Restarts on the first device's own local data, with the device id cleared back
                // to the default.
                GameHost.Restart(firstData);
                GameHost.Tap("CloseButton");
                GameHost.AssertScene("menuScene");
                GameHost.Tap("SettingsButton");
                GameHost.Tap("FacebookServerLogin");
                GameHost.AssertScene("menuScene");
                Assert.Equal(string.Empty, BackendManager.Instance.GetTitleData("configs" + GameManager.Instance.ConfigsVersion));
                Assert.Equal("150", GameObject.Find("Currency_hard").GetComponent<UnityEngine.UI.Text>().text);
                GameHost.Tap("Add_soft");
                // User data values are JSON stored as strings inside the server JSON. Removing the
                // escaping backslashes lets the saved hard amount of 150 be matched as plain text
                // after Add_soft triggers a save.
                Assert.Contains("\"hard\",\"amount\":150", File.ReadAllText(Path.Combine(server, PlayFabLocalServer.FileName)).Replace("\\", ""));
            }
            finally
            {
                // Cleared even on failure, so later tests use the default server location and
                // device.
                Environment.SetEnvironmentVariable("BAT_PLAYFAB_DATA", null);
                Environment.SetEnvironmentVariable("BAT_DEVICE_ID", null);
            }
        }

        /// <summary>
        /// Single throws unless exactly one account holds a Facebook id, so every call also asserts
        /// that the id never sits on two accounts.
        /// </summary>
        private static string FacebookOwner(string server)
        {
            var data = JsonConvert.DeserializeObject<PlayFabLocalServer.Data>(File.ReadAllText(Path.Combine(server, PlayFabLocalServer.FileName)));
            return data.Accounts.Single(a => a.Ids.ContainsKey("Facebook")).PlayFabId;
        }

        [Fact]
        public void FriendsFromTheServerFillTheTeamScreen()
        {
            // The server already holds this device's account with one friend who has played.
            var dataPath = Path.Combine(Path.GetTempPath(), "bat-tests", Guid.NewGuid().ToString("N"));
            // The friend's player record holds the character and name the team screen reads; "Rex"
            // is checked at the end.
            var friend = new PlayFabLocalServer.Account { PlayFabId = "FRIEND1" };
            friend.UserData["player"] = new UserDataRecord { Value = "{\"characterId\":\"hero_guitarist\",\"playerName\":\"Rex\"}" };
            var own = new PlayFabLocalServer.Account { PlayFabId = "PLAYER1", Friends = { "FRIEND1" } };
            // Setting CustomId to this machine's device id makes the game log in to PLAYER1
            // instead of creating a new account.
            own.Ids["CustomId"] = SystemInfo.deviceUniqueIdentifier;
            var data = new PlayFabLocalServer.Data { Accounts = { friend, own } };
            Directory.CreateDirectory(dataPath);
            // Written before Restart so the server starts from this file.
            File.WriteAllText(Path.Combine(dataPath, PlayFabLocalServer.FileName), JsonConvert.SerializeObject(data));

            GameHost.Restart(dataPath);
            GameHost.Tap("SkipTutorialToggle");
            GameHost.Tap("CloseButton");
            GameHost.AssertScene("menuScene");
            GameHost.Tap("mission_1");

            // First throws if no character button is bound to FRIEND1, so this line already checks
            // that the friend reached the team.
            var slot = UnityEngine.Object.FindObjectsOfType<GuiCharButton>().First(b => b.CharacterUsage != null && b.CharacterUsage.playerId == "FRIEND1");
            Assert.Equal("Rex", slot.PlayerNameText.text);
        }
    }
}
