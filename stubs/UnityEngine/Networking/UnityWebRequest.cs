// Stand-in for UnityEngine.Networking's UnityWebRequest and DownloadHandlerAssetBundle (there is no network here: every request ends with an error).
using System;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly string requestUrl;

        UnityWebRequest(string url) { requestUrl = url; }

        public bool isError { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest GetAssetBundle(string uri) { return new UnityWebRequest(uri); }

        public AsyncOperation Send()
        {
            isError = true;
            error = "Cannot connect to destination host (" + requestUrl + ")";
            return new AsyncOperation { isDone = true };
        }

        public void Dispose() { }
    }

    public sealed class DownloadHandlerAssetBundle
    {
        // A failed request has no bundle.
        public static AssetBundle GetContent(UnityWebRequest www) { return null; }
    }
}
