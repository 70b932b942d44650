using System.Collections.Generic;
using Newtonsoft.Json;

namespace zaltanix.json
{
    /// <summary>
    /// IJsonSystem on Newtonsoft.Json.
    /// </summary>
    public class JsonSystem : IJsonSystem
    {
        /// <summary>
        /// The container's JsonConverters (such as the creation converters of interface types)
        /// read the replies.
        /// </summary>
        [Zenject.InjectOptional] private Zenject.DiContainer _container;

        private JsonSerializerSettings Settings =>
            _container == null ? null : new JsonSerializerSettings { Converters = _container.ResolveAll<JsonConverter>() };

        public string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public void PopulateObject(string json, object target)
        {
            JsonConvert.PopulateObject(json, target, Settings);
        }

        /// <summary>
        /// Merges source into target: an entry target already holds is populated in place, a new
        /// one is added, so target keeps its instances.
        /// </summary>
        public void PopulateDictionary<TKey, TValue>(IDictionary<TKey, TValue> target, IDictionary<TKey, TValue> source)
        {
            if (source == null || ReferenceEquals(target, source))
                return;

            foreach (var pair in source)
            {
                if (target.TryGetValue(pair.Key, out TValue existing) && existing != null && !typeof(TValue).IsValueType && typeof(TValue) != typeof(string))
                    PopulateObject(SerializeObject(pair.Value), existing);
                else
                    target[pair.Key] = pair.Value;
            }
        }
    }
}
