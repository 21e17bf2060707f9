// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest and its handlers (engine not available here): real HTTP over WebFetch; results land in the loop's thread.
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
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler = new DownloadHandlerBuffer();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public bool isDone { get; private set; }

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

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            WebFetch.Start(url, uploadHandler != null ? uploadHandler.data : new byte[0], uploadHandler?.contentType, headers, null, CancellationToken.None,
                r => WebFetch.OnMainThread(() =>
                {
                    responseCode = r.code;
                    isNetworkError = r.network;
                    error = r.network ? r.error : r.code >= 400 ? "HTTP/1.1 " + r.code + " " + r.reason : null;
                    downloadHandler.data = r.data;
                    isDone = true;
                    op.isDone = true;
                }));
            return op;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => WebFetch.Text(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }
}
