// Stand-in for UnityEngine.Networking's asset-bundle download (the Unity engine and the game's bundle server are not available here): every request completes at once with an empty bundle.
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
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        public AssetBundle assetBundle { get; } = new AssetBundle();
    }

    public class UnityWebRequest
    {
        private UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        public string url { get; }

        public DownloadHandler downloadHandler { get; }

        public bool isDone { get; private set; }

        public bool isError
        {
            get { return false; }
        }

        public string error
        {
            get { return null; }
        }

        public ulong downloadedBytes
        {
            get { return 0; }
        }

        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            return new UnityWebRequest(uri, new DownloadHandlerAssetBundle());
        }

        public AsyncOperation Send()
        {
            AsyncOperation operation = new AsyncOperation();
            isDone = true;
            operation.Finish();
            return operation;
        }
    }
}
