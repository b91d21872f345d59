// Stand-in for UnityEngine.WWW (Unity engine): file:// URLs are read from disk, http(s) ones fetched with HttpClient in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient();

        private volatile bool done;
        private byte[] data = new byte[0];
        private string failure;

        /// <summary>
        /// Starts the request; a coroutine that yields it resumes once it is done. A URL that is
        /// not absolute fails as malformed.
        /// </summary>
        public WWW(string url)
        {
            this.url = url;
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                Finish(new byte[0], "Malformed URL: " + url);
            }
            else if (uri.IsFile)
            {
                string path = uri.LocalPath;
                if (File.Exists(path))
                    Finish(File.ReadAllBytes(path), null);
                else
                    Finish(new byte[0], "Couldn't open file " + path);
            }
            else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                Task.Run(() => Download(uri));
            }
            else
            {
                Finish(new byte[0], "Unsupported protocol: " + uri.Scheme);
            }
        }

        public string url { get; }

        public override bool keepWaiting => !done;

        /// <summary>Null on success; the reason (e.g. "404 Not Found") on failure.</summary>
        public string error => done ? failure : null;

        public byte[] bytes => done ? data : new byte[0];

        public int bytesDownloaded => done ? data.Length : 0;

        public Texture2D texture
        {
            get
            {
                var result = new Texture2D(2, 2) { name = FileName };
                result.LoadImage(bytes);
                return result;
            }
        }

        /// <summary>A clip named after the file; audio is not decoded here, so it has no samples.</summary>
        public AudioClip GetAudioClip() => AudioClip.Create(FileName, 0, 1, 44100, false);

        private string FileName => Uri.TryCreate(url, UriKind.Absolute, out Uri uri)
            ? Path.GetFileNameWithoutExtension(uri.AbsolutePath)
            : string.Empty;

        private async Task Download(Uri uri)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(uri))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    string reason = response.IsSuccessStatusCode
                        ? null
                        : string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                    Finish(body, reason);
                }
            }
            catch (HttpRequestException e)
            {
                Finish(new byte[0], e.Message);
            }
            catch (TaskCanceledException)
            {
                Finish(new byte[0], "Request timeout");
            }
        }

        private void Finish(byte[] body, string reason)
        {
            data = body;
            failure = reason;
            done = true;
        }
    }
}
