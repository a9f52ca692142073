// Stand-in for UnityEngine.Networking (the Unity engine and the game's servers are not available here): asset-bundle requests complete at once with an empty bundle; POST requests go to the in-process host registered for their URL (InProcessHosts) and complete on a later frame, or fail as a network error.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Hash128
    {
        private readonly string _value;

        public Hash128(string value)
        {
            _value = value;
        }

        public static Hash128 Parse(string hashString)
        {
            return new Hash128(hashString);
        }

        public override string ToString()
        {
            return _value ?? string.Empty;
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        public AssetBundle assetBundle { get; } = new AssetBundle();
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        private readonly Dictionary<string, string> _form;

        private UnityWebRequest(string url, string method, DownloadHandler downloadHandler, Dictionary<string, string> form)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            _form = form;
        }

        public string url { get; }

        public string method { get; }

        public DownloadHandler downloadHandler { get; }

        public bool isDone { get; private set; }

        public bool isNetworkError { get; private set; }

        public bool isHttpError
        {
            get { return responseCode >= 400; }
        }

        public bool isError
        {
            get { return isNetworkError || isHttpError; }
        }

        public string error { get; private set; }

        public long responseCode { get; private set; }

        public ulong downloadedBytes
        {
            get { return downloadHandler.text == null ? 0UL : (ulong) System.Text.Encoding.UTF8.GetByteCount(downloadHandler.text); }
        }

        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(), null);
        }

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new Dictionary<string, string>(formFields ?? new Dictionary<string, string>()));
        }

        public AsyncOperation Send()
        {
            AsyncOperation operation = new AsyncOperation();
            isDone = true;
            operation.Finish();
            return operation;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation {webRequest = this};
            if (_form == null)
            {
                isDone = true;
                operation.Finish();
                return operation;
            }
            InProcessHosts.Enqueue(this, operation);
            return operation;
        }

        internal void Deliver()
        {
            Func<string, IDictionary<string, string>, string> handler;
            string path;
            if (!InProcessHosts.TryFind(url, out handler, out path))
            {
                isNetworkError = true;
                error = "Cannot connect to destination host";
            }
            else
            {
                try
                {
                    downloadHandler.text = handler(path, _form);
                    responseCode = 200;
                }
                catch (Exception e)
                {
                    responseCode = 500;
                    error = "HTTP/1.1 500 Internal Server Error";
                    Debug.LogException(e);
                }
            }
            isDone = true;
        }

        public void Dispose()
        {
        }
    }

    public static class InProcessHosts
    {
        private struct Pending
        {
            public UnityWebRequest request;
            public UnityWebRequestAsyncOperation operation;
            public int frame;
        }

        private static readonly Dictionary<string, Func<string, IDictionary<string, string>, string>> _hosts = new Dictionary<string, Func<string, IDictionary<string, string>, string>>();
        private static readonly List<Pending> _pending = new List<Pending>();
        private static bool _attached;

        public static void Register(string baseUrl, Func<string, IDictionary<string, string>, string> handler)
        {
            _hosts[Normalize(baseUrl)] = handler;
        }

        public static void Unregister(string baseUrl)
        {
            _hosts.Remove(Normalize(baseUrl));
        }

        internal static bool TryFind(string url, out Func<string, IDictionary<string, string>, string> handler, out string path)
        {
            string best = null;
            foreach (string baseUrl in _hosts.Keys)
            {
                if ((url + "/").StartsWith(baseUrl, StringComparison.OrdinalIgnoreCase) && (best == null || baseUrl.Length > best.Length))
                {
                    best = baseUrl;
                }
            }
            handler = best == null ? null : _hosts[best];
            path = best == null ? null : url.Length >= best.Length ? url.Substring(best.Length) : string.Empty;
            return best != null;
        }

        internal static void Enqueue(UnityWebRequest request, UnityWebRequestAsyncOperation operation)
        {
            if (!_attached)
            {
                _attached = true;
                EngineLoop.endOfFrame += DeliverPending;
            }
            _pending.Add(new Pending {request = request, operation = operation, frame = Time.frameCount});
        }

        private static void DeliverPending()
        {
            List<Pending> ready = _pending.FindAll(p => p.frame != Time.frameCount);
            _pending.RemoveAll(p => p.frame != Time.frameCount);
            foreach (Pending pending in ready)
            {
                pending.request.Deliver();
                try
                {
                    pending.operation.Finish();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static string Normalize(string baseUrl)
        {
            return baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/";
        }
    }
}
