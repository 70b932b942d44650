// Stand-in for the Haxe maps as the C# target emits them (haxe.ds.StringMap, haxe.ds.IntMap and
// the StringMap value iterator), with the members the generated files call.
using System.Collections.Generic;
using haxe.lang;

namespace haxe.ds
{
    public class StringMap<T> : HxObject
    {
        internal readonly Dictionary<string, T> items = new Dictionary<string, T>();

        public void @set(string key, T value)
        {
            items[key] = value;
        }

        /// <summary>The default value (null) for a missing key.</summary>
        public T @get(string key)
        {
            return items.TryGetValue(key, out T value) ? value : default(T);
        }

        public bool exists(string key)
        {
            return items.ContainsKey(key);
        }

        public bool remove(string key)
        {
            return items.Remove(key);
        }
    }

    public class IntMap<T> : HxObject
    {
        private readonly Dictionary<int, T> _items = new Dictionary<int, T>();

        public void @set(int key, T value)
        {
            _items[key] = value;
        }

        public T @get(int key)
        {
            return _items.TryGetValue(key, out T value) ? value : default(T);
        }
    }
}

namespace haxe.ds._StringMap
{
    /// <summary>Walks a snapshot of the map's values.</summary>
    public class StringMapValueIterator<T> : HxObject
    {
        private readonly List<T> _values;
        private int _index;

        public StringMapValueIterator(StringMap<T> map)
        {
            _values = new List<T>(map.items.Values);
        }

        public bool hasNext()
        {
            return _index < _values.Count;
        }

        public T next()
        {
            return _values[_index++];
        }
    }
}
