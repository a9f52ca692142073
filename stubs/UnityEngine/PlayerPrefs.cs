// Stand-in for UnityEngine.PlayerPrefs (the Unity engine is not available outside Unity): kept in memory for the run.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static void SetInt(string key, int value)
        {
            _values[key] = value;
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) && value is int ? (int) value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            _values[key] = value;
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) && value is string ? (string) value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            _values.Remove(key);
        }

        public static void DeleteAll()
        {
            _values.Clear();
        }

        public static void Save()
        {
        }
    }
}
