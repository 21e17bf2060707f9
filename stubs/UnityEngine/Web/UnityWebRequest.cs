// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest and its upload and download handlers (engine not available here): real HTTP over WebFetch; results land in the loop's thread.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        readonly string url;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        long responseCode;
        public UploadHandlerRaw uploadHandler;
        public readonly DownloadHandler downloadHandler = new DownloadHandler();
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        UnityWebRequest(string url, string form)
        {
            this.url = url;
            uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(form)) { contentType = "application/x-www-form-urlencoded" };
        }

        public static UnityWebRequest Post(string uri, string postData) => new UnityWebRequest(uri, WebUtility.UrlEncode(postData));

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var parts = new List<string>();
            if (formFields != null) foreach (var f in formFields) parts.Add(WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value));
            return new UnityWebRequest(uri, string.Join("&", parts));
        }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public AsyncOperation SendWebRequest()
        {
            var op = new AsyncOperation();
            WebFetch.Start(url, uploadHandler != null ? uploadHandler.data : new byte[0], uploadHandler?.contentType, headers, null, CancellationToken.None,
                r => WebFetch.OnMainThread(() =>
                {
                    responseCode = r.code;
                    isNetworkError = r.network;
                    error = r.network ? r.error : r.code >= 400 ? "HTTP/1.1 " + r.code + " " + r.reason : null;
                    downloadHandler.data = r.data;
                    op.isDone = true;
                }));
            return op;
        }
    }

    public class UploadHandlerRaw
    {
        internal readonly byte[] data;
        public string contentType;
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        internal byte[] data;
        public string text => WebFetch.Text(data);
    }
}
