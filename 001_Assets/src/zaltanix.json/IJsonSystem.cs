using System.Collections.Generic;

namespace zaltanix.json
{
    public interface IJsonSystem
    {
        string SerializeObject(object value);

        T DeserializeObject<T>(string json);

        void PopulateObject(string json, object target);

        void PopulateDictionary<TKey, TValue>(IDictionary<TKey, TValue> target, IDictionary<TKey, TValue> source);
    }
}
