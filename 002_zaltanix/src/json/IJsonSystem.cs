/*
 * JSON serialization, population of existing objects, and in-place merging of one dictionary into
 * another.
 */
using System.Collections.Generic;

namespace zaltanix.json
{
    public interface IJsonSystem
    {
        string SerializeObject(object value);
        void PopulateObject(string json, object target);
        void PopulateDictionary<TKey, TValue>(IDictionary<TKey, TValue> target, IDictionary<TKey, TValue> source);
    }
}
