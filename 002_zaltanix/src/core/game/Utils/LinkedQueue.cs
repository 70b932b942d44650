using System.Collections.Generic;

namespace Zaltanix.Core.Game.Utils
{
    /// <summary>
    /// A first-in first-out queue that can also drop an element from its middle.
    /// </summary>
    public class LinkedQueue<T>
    {
        private readonly LinkedList<T> _list = new LinkedList<T>();

        public int Count => _list.Count;

        public void Enqueue(T item)
        {
            _list.AddLast(item);
        }

        public T Dequeue()
        {
            T item = _list.First.Value;
            _list.RemoveFirst();
            return item;
        }

        public bool Remove(T item)
        {
            return _list.Remove(item);
        }

        public void Clear()
        {
            _list.Clear();
        }
    }
}
