// Stand-in for UnityEngine.Resources (the Unity engine is not available outside Unity): assets the host registers, shipped text files, else blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        public static string root { get; set; }

        public static void Register(string path, Object asset)
        {
            _assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T) Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (_assets.TryGetValue(path, out asset) && systemTypeInstance.IsInstanceOfType(asset))
            {
                return asset;
            }
            if (systemTypeInstance == typeof(TextAsset))
            {
                string file = FindFile(path);
                return file == null ? null : new TextAsset(File.ReadAllText(file)) {name = Path.GetFileName(path)};
            }
            if (systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object) || systemTypeInstance.IsAbstract || typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                return null;
            }
            Object placeholder = (Object) Activator.CreateInstance(systemTypeInstance, true);
            placeholder.name = Path.GetFileName(path);
            return placeholder;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = _assets.Where(pair => pair.Key.StartsWith(path)).Select(pair => pair.Value).OfType<T>().ToList();
            string folder = root == null ? null : Path.Combine(root, path);
            if (typeof(T) == typeof(TextAsset) && folder != null && Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder).OrderBy(f => f))
                {
                    found.Add((T) (Object) new TextAsset(File.ReadAllText(file)) {name = Path.GetFileNameWithoutExtension(file)});
                }
            }
            return found.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            ResourceRequest request = new ResourceRequest {asset = Load<T>(path)};
            request.Finish();
            return request;
        }

        private static string FindFile(string path)
        {
            if (root == null)
            {
                return null;
            }
            foreach (string extension in new[] {".json", ".txt", ".bytes", ".csv", ""})
            {
                string file = Path.Combine(root, path + extension);
                if (File.Exists(file))
                {
                    return file;
                }
            }
            return null;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
