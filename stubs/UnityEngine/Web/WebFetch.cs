// Stand-in for Unity's web transport under WWW and UnityWebRequest (engine not available here): real HTTP through one shared HttpClient to this machine only (nothing leaves it), file:// and local paths from disk, on a background task.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal class WebResult
    {
        public long code;
        public string reason, error;
        public byte[] data = new byte[0];
        public bool network;
    }

    internal static class WebFetch
    {
        static readonly HttpClient client = new HttpClient();
        static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        static readonly AutoResetEvent finished = new AutoResetEvent(false);
        static int pending;
        static WebFetch() { EngineHost.afterFrame += Pump; }

        // While a request is in flight a frame lasts up to its real duration, so simulated time doesn't race past the network.
        static void Pump()
        {
            if (Volatile.Read(ref pending) > 0) finished.WaitOne(TimeSpan.FromSeconds(EngineHost.frameTime));
            while (mainThread.TryDequeue(out Action a)) a();
        }

        // Runs the action in the loop's thread at the end of a later frame.
        internal static void OnMainThread(Action a) => mainThread.Enqueue(a);

        internal static string Text(byte[] b) => b == null ? null : new StreamReader(new MemoryStream(b), Encoding.UTF8).ReadToEnd();

        static string LocalPath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string p = Uri.UnescapeDataString(url.Substring(7));
                while (p.StartsWith("//")) p = p.Substring(1);
                return p.Length > 2 && p[0] == '/' && p[2] == ':' ? p.Substring(1) : p;
            }
            return !url.Contains("://") && Path.IsPathRooted(url) ? url : null;
        }

        // Fetches on a background task, then hands the result to done (on that task).
        internal static void Start(string url, byte[] body, string contentType, Dictionary<string, string> headers, Action<float> progress, CancellationToken ct, Action<WebResult> done)
        {
            Interlocked.Increment(ref pending);
            Task.Run(async () =>
            {
                WebResult r = await Fetch(url, body, contentType, headers, progress, ct);
                try { done(r); }
                finally { Interlocked.Decrement(ref pending); finished.Set(); }
            });
        }

        static async Task<WebResult> Fetch(string url, byte[] body, string contentType, Dictionary<string, string> headers, Action<float> progress, CancellationToken ct)
        {
            try
            {
                string path = LocalPath(url);
                if (path != null) return new WebResult { data = File.ReadAllBytes(path) };
                var req = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, url);
                // The refusal comes back as a network error, so UnityWebRequest sets
                // isNetworkError; Unity would reach the host.
                if (!req.RequestUri.IsLoopback) return new WebResult { error = "Cannot resolve destination host: only this machine is reachable here", network = true };
                if (body != null)
                {
                    req.Content = new ByteArrayContent(body);
                    if (contentType != null) req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                }
                if (headers != null)
                    foreach (var h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                        {
                            req.Content.Headers.Remove(h.Key);
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                using var resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct);
                long? len = resp.Content.Headers.ContentLength;
                var ms = new MemoryStream();
                using Stream s = await resp.Content.ReadAsStreamAsync(ct);
                byte[] buf = new byte[81920];
                int n;
                while ((n = await s.ReadAsync(buf, ct)) > 0)
                {
                    ms.Write(buf, 0, n);
                    if (len > 0) progress?.Invoke((float)ms.Length / len.Value);
                }
                int code = (int)resp.StatusCode;
                return new WebResult { code = code, reason = resp.ReasonPhrase, data = ms.ToArray(), error = code >= 400 ? code + " " + resp.ReasonPhrase : null };
            }
            catch (Exception e)
            {
                return new WebResult { error = e.Message, network = true };
            }
        }
    }
}
