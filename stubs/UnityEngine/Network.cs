// Stand-in for Unity's WWW, WWWForm and SystemInfo: WWW makes a real HTTP request to this machine (the stand-in game
// server on loopback; other hosts fail as unreachable); it is done on the frame after it was made.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StandIn;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        static readonly List<WWW> _pending = new List<WWW>();
        static WWW() => Engine.FrameUpdate += Finish;

        readonly Task<(string text, byte[] bytes, string error)> _task;
        bool _done;
        public string url { get; }
        public string text { get; private set; } = "";
        public byte[] bytes { get; private set; } = Array.Empty<byte>();
        public string error { get; private set; }
        public bool isDone => _done;
        /// <summary>
        /// Always a blank 64×64 texture named after the URL, whatever the response held; Unity
        /// decodes the downloaded image into the texture.
        /// </summary>
        public Texture2D texture => new Texture2D(64, 64) { name = url };
        public override bool keepWaiting => !_done;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            _task = Send(url, form);
            _pending.Add(this);
        }

        static async Task<(string, byte[], string)> Send(string url, WWWForm form)
        {
            // This machine reaches no network but its own: a request elsewhere fails as on a device offline.
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || !uri.IsLoopback)
                return ("", Array.Empty<byte>(), "Cannot resolve destination host");
            try
            {
                HttpResponseMessage r = form == null
                    ? await _client.GetAsync(url).ConfigureAwait(false)
                    : await _client.PostAsync(url, new FormUrlEncodedContent(form._fields)).ConfigureAwait(false);
                byte[] body = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                string err = r.IsSuccessStatusCode ? null : $"{(int)r.StatusCode} {r.ReasonPhrase}";
                return (Encoding.UTF8.GetString(body), body, err);
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is UriFormatException || ex is InvalidOperationException)
            {
                return ("", Array.Empty<byte>(), ex.InnerException?.Message ?? ex.Message);
            }
        }

        static void Finish()
        {
            foreach (WWW w in _pending.ToArray())
            {
                _pending.Remove(w);
                (w.text, w.bytes, w.error) = w._task.GetAwaiter().GetResult();
                w._done = true;
            }
        }

        /// <summary>
        /// Does nothing here; Unity's Dispose aborts a download that is still in progress.
        /// </summary>
        public void Dispose() { }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed identifier that the host may set; Unity's is read-only and comes from the
        /// device.
        /// </summary>
        public static string deviceUniqueIdentifier { get; set; } = "0123-4567-89ab-cdef";
        public static string deviceModel => "Stand-in Device";
        public static string operatingSystem => "Android OS 7.0 / API-24";
    }
}
