// Stand-in for UnityEngine's LayerMask (the Unity engine is not available outside Unity).
namespace UnityEngine
{
    public struct LayerMask
    {
        private const int FirstUserLayer = 8;

        private static readonly object _lock = new object();
        private static readonly string[] _layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= _layerNames.Length)
            {
                return "";
            }
            lock (_lock)
            {
                return _layerNames[layer];
            }
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (_lock)
            {
                for (var i = 0; i < _layerNames.Length; i++)
                {
                    if (_layerNames[i] == layerName)
                    {
                        return i;
                    }
                }
                for (var i = FirstUserLayer; i < _layerNames.Length; i++)
                {
                    if (_layerNames[i].Length == 0)
                    {
                        _layerNames[i] = layerName;
                        return i;
                    }
                }
                return -1;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            var mask = 0;
            foreach (var layerName in layerNames)
            {
                var layer = NameToLayer(layerName);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
