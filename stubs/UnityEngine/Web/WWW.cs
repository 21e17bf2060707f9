// Stand-in for Unity's UnityEngine.WWW (engine not available here): a yieldable download over WebFetch (HTTP, file:// or a local path).
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string url;
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        volatile bool done;
        volatile float prog;
        byte[] data = new byte[0];
        string err;

        public WWW(string url)
        {
            this.url = url;
            WebFetch.Start(url, null, null, null, p => prog = p, cts.Token, r =>
            {
                data = r.data;
                err = r.error;
                prog = 1;
                done = true;
            });
        }

        public override bool keepWaiting => !done;
        public bool isDone => done;
        public float progress => prog;
        public byte[] bytes => done ? data : new byte[0];
        public string text => done ? WebFetch.Text(data) : "";
        public string error => done ? err : null;
        public Texture2D texture => Texture2D.FromImage(bytes);
        /// <summary>
        /// This stub ignores threeD, stream and audioType and builds the clip from the downloaded
        /// bytes, named after the URL's file name, whereas Unity uses audioType to pick the
        /// decoder.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) => AudioClip.FromBytes(Path.GetFileNameWithoutExtension(url), bytes);
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public void Dispose() { cts.Cancel(); }
    }
}
