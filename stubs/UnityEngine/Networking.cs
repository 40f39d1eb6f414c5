// Stand-in for Unity's UnityWebRequest: a real HTTP GET on a worker thread.
using System;
using System.Net;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        public DownloadHandler downloadHandler { get; private set; }
        public bool isNetworkError { get; private set; }
        /// <summary>Null on success; "HTTP/1.1 404 Not Found" and the like for an HTTP error, which is no network error.</summary>
        public string error { get; private set; }

        internal UnityWebRequest(string url, DownloadHandler handler)
        {
            this.url = url;
            downloadHandler = handler;
        }

        public static UnityWebRequest Get(string url) { return new UnityWebRequest(url, new DownloadHandler()); }

        public AsyncOperation Send()
        {
            AsyncOperation op = new AsyncOperation();
            new Thread(() =>
            {
                try
                {
                    using (WebClient client = new WebClient()) downloadHandler.data = client.DownloadData(url);
                }
                catch (WebException e) when (e.Response is HttpWebResponse)
                {
                    HttpWebResponse r = (HttpWebResponse)e.Response;
                    error = "HTTP/1.1 " + (int)r.StatusCode + " " + r.StatusDescription;
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = e.Message;
                }
                Thread.MemoryBarrier();
                op.isDone = true;
            }) { IsBackground = true }.Start();
            return op;
        }

        public void Dispose() { }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>A Texture2D sized from the PNG header; null when the data is not a PNG.</summary>
        public static Texture2D GetContent(UnityWebRequest www) { return Texture2D.FromPng(www.downloadHandler.data); }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri, new DownloadHandlerTexture()); }
    }
}
