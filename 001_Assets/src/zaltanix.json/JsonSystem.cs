using System.Collections.Generic;
using Newtonsoft.Json;

namespace zaltanix.json
{
    public class JsonSystem : IJsonSystem
    {
        public string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public void PopulateObject(string json, object target)
        {
            JsonConvert.PopulateObject(json, target);
        }

        public void PopulateDictionary<TKey, TValue>(IDictionary<TKey, TValue> target, IDictionary<TKey, TValue> source)
        {
            if (source == null || ReferenceEquals(source, target))
            {
                return;
            }
            foreach (KeyValuePair<TKey, TValue> pair in source)
            {
                TValue existing;
                if (target.TryGetValue(pair.Key, out existing) && existing != null && pair.Value != null && !(existing is string) && !typeof(TValue).IsValueType)
                {
                    JsonConvert.PopulateObject(JsonConvert.SerializeObject(pair.Value), existing, new JsonSerializerSettings {ObjectCreationHandling = ObjectCreationHandling.Replace});
                }
                else
                {
                    target[pair.Key] = pair.Value;
                }
            }
        }
    }
}
