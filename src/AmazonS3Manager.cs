using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using BAT.Crypto;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// Reads the content store (configs, required version, sounds) through the S3 client. Requests
    /// run on a worker task; callbacks come back on the main thread from a coroutine.
    /// Settings, each from PlayerPrefs or else the environment: endpoint "S3Endpoint" /
    /// BAT_S3_ENDPOINT (default this machine), bucket "S3Bucket" / BAT_S3_BUCKET. Credentials come from AWS_ACCESS_KEY_ID
    /// and AWS_SECRET_ACCESS_KEY, or are dummies for a local store.
    /// </summary>
    public class AmazonS3Manager : Singleton<AmazonS3Manager>
    {
        private const string DEFAULT_ENDPOINT = "http://127.0.0.1:4566";
        private const string DEFAULT_BUCKET = "bat-content";
        private const string DUMMY_CREDENTIAL = "local";
        private const int FRAME_WAIT_MS = 33;

        /// <summary>
        /// What GetVersionInfo reports for an object: its file name without extension and its version id.
        /// </summary>
        public class sVersionInfo
        {
            public string key;
            public string version;
        }

        private AmazonS3Client _client;
        private string _bucket;
        private string _urlPrepath;

        /// <summary>
        /// Public address of the bucket with a trailing slash; an object's URL is this plus its key.
        /// </summary>
        public string UrlPrepath
        {
            get
            {
                Connect();
                return _urlPrepath;
            }
        }

        /// <summary>
        /// On failure the callback still gets an empty, non-null byte array.
        /// </summary>
        public void GetObject(string key, Action<bool, string, byte[]> callback)
        {
            Connect();
            var task = Task.Run(async () =>
            {
                using (var response = await _client.GetObjectAsync(_bucket, key))
                using (var memory = new MemoryStream())
                {
                    await response.ResponseStream.CopyToAsync(memory);
                    return memory.ToArray();
                }
            });
            StartCoroutine(WaitFor(task, key, bytes => callback(bytes != null, key, bytes ?? new byte[0])));
        }

        /// <summary>
        /// Every version of every object in the folder, delete markers included. The prefix is
        /// taken as a folder, so "Release" does not also list "ReleaseEven/".
        /// </summary>
        public void GetObjects(string prefix, Action<bool, List<S3ObjectVersion>> callback)
        {
            Connect();
            if (!string.IsNullOrEmpty(prefix) && !prefix.EndsWith("/"))
            {
                prefix += "/";
            }
            var task = Task.Run(async () =>
            {
                var versions = new List<S3ObjectVersion>();
                var request = new ListVersionsRequest { BucketName = _bucket, Prefix = prefix };
                ListVersionsResponse response;
                do
                {
                    response = await _client.ListVersionsAsync(request);
                    versions.AddRange(response.Versions);
                    request.KeyMarker = response.NextKeyMarker;
                    request.VersionIdMarker = response.NextVersionIdMarker;
                }
                while (response.IsTruncated);
                return versions;
            });
            StartCoroutine(WaitFor(task, prefix, versions => callback(versions != null, versions ?? new List<S3ObjectVersion>())));
        }

        public sVersionInfo GetVersionInfo(S3ObjectVersion objectVersion)
        {
            return new sVersionInfo
            {
                key = Path.GetFileNameWithoutExtension(objectVersion.Key),
                version = objectVersion.VersionId
            };
        }

        /// <summary>
        /// Checks the request once a frame and hands the result (default on failure) to the main
        /// thread. Each frame waits for the reply at most one frame's length, so the game's clock
        /// keeps pace with the request while it runs.
        /// </summary>
        private IEnumerator WaitFor<T>(Task<T> task, string what, Action<T> onDone)
        {
            while (!((IAsyncResult)task).AsyncWaitHandle.WaitOne(FRAME_WAIT_MS))
            {
                yield return null;
            }
            if (task.Status == TaskStatus.RanToCompletion)
            {
                onDone(task.Result);
            }
            else
            {
                var error = task.Exception != null ? task.Exception.GetBaseException().Message : "cancelled";
                Debug.LogErrorFormat("S3 request \"{0}\" failed: {1}", what, error);
                onDone(default(T));
            }
        }

        private void Connect()
        {
            if (_client != null)
            {
                return;
            }

            var endpoint = Setting("S3Endpoint", "BAT_S3_ENDPOINT", DEFAULT_ENDPOINT);
            _bucket = Setting("S3Bucket", "BAT_S3_BUCKET", DEFAULT_BUCKET);
            _urlPrepath = string.Format("{0}/{1}/", endpoint.TrimEnd('/'), _bucket);

            var config = new AmazonS3Config
            {
                ServiceURL = endpoint,
                Timeout = TimeSpan.FromSeconds(15),
                MaxErrorRetry = 1
            };

            var accessKey = Environment.GetEnvironmentVariable("AWS_ACCESS_KEY_ID");
            var secretKey = Environment.GetEnvironmentVariable("AWS_SECRET_ACCESS_KEY");
            var credentials = string.IsNullOrEmpty(accessKey) || string.IsNullOrEmpty(secretKey)
                ? new BasicAWSCredentials(DUMMY_CREDENTIAL, DUMMY_CREDENTIAL)
                : new BasicAWSCredentials(accessKey, secretKey);
            _client = new AmazonS3Client(credentials, config);
        }

        private static string Setting(string prefsKey, string envVariable, string defaultValue)
        {
            var value = DataStorage.GetString(prefsKey, string.Empty);
            if (string.IsNullOrEmpty(value))
            {
                value = Environment.GetEnvironmentVariable(envVariable);
            }
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        protected override void OnDestroy()
        {
            if (_client != null)
            {
                _client.Dispose();
                _client = null;
            }
            base.OnDestroy();
        }
    }
}
