/*
 * Keeps an ordered list of unique items and, for each item, whether it is partial and the time it
 * was last updated, as read from a time provider. A list gives order and indexing, while a
 * dictionary keyed by the same items holds a mutable info node; add, insert, set, remove and clear
 * update both together. Any item added or set starts partial with the current time, and expiry is
 * computed from that time plus a fixed duration. Queries on items that are not present throw
 * instead of returning a default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Collections.Trees.BinaryTree;
using Zaltanix.Core.Game.Utils;


namespace Zaltanix.Kernel.Collections
{
    public class ExpirablePartialUniqueList<T> : IList<T>, IExpirableCollection<T>, IPartialDataCollection<T>
    {
        /// <summary>
        /// Gives the order and backs Contains, which scans it linearly, so every per-item query
        /// starts with a linear search.
        /// </summary>
        private readonly List<T> _list;
        /// <summary>
        /// Holds one entry for each item in the list, under the same default equality.
        /// </summary>
        private readonly Dictionary<T, InfoNode> _info;
        private readonly ITimeProvider _timeProvider;
        /// <summary>
        /// The expiry length, in the same units as the time provider's Time value.
        /// </summary>
        private readonly int _expirationDuration;

        public int Count => _list.Count;
        public bool IsReadOnly => false;
        /// <summary>
        /// Setting an index drops the old item's info and gives the new value fresh info: partial,
        /// and updated now.
        /// </summary>
        public T this[int index] { get { return _list[index]; } set { _info.Remove(_list[index]); _list[index] = value; _info[value] = new InfoNode {isPartial = true, lastUpdateTime = _timeProvider.Time}; } }
        
        /// <summary>
        /// List that keeps track of item's partiality and expiration.
        /// </summary>
        /// <param name="timeProvider">Time container</param>
        /// <param name="expirationDuration">Seconds to expire</param>
        public ExpirablePartialUniqueList(ITimeProvider timeProvider, int expirationDuration)
        {
            _list = new List<T>();
            _info = new Dictionary<T, InfoNode>();
            _expirationDuration = expirationDuration;
            _timeProvider = timeProvider;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #region IExpirableCollection implementation
        /// <summary>
        /// An item counts as expired once no time remains, including exactly at the expiry moment.
        /// </summary>
        public bool IsExpired(T element)
        {
            if(!Contains(element))
                throw new ItemNotFoundException($"Element {element} is not present in collection.");

            return CalculateTimeToExpire(element) <= 0f;
        }
        #endregion

        #region IPartialDataCollection implementation
        
        public bool IsComplete(T element)
        {
            if(!Contains(element))
                throw new ItemNotFoundException($"Element {element} is not present in collection.");
            
            return !_info[element].isPartial;
        }
        public bool IsPartial(T element)
        {
            // Complete and partial are opposites, so IsPartial also throws for a missing item
            // through IsComplete.
            return !IsComplete(element);
        }

        public void SetAsPartial(T element)
        {
            if(!Contains(element))
                throw new ItemNotFoundException($"Element {element} is not present in collection.");

            _info[element].isPartial = true;
        }
        
        public void SetAsComplete(T element)
        {
            if(!Contains(element))
                throw new ItemNotFoundException($"Element {element} is not present in collection.");
            
            _info[element].isPartial = false;
        }
        #endregion
        
        #region IExpirablePartialCollection implementation

        public float LastUpdateTime(T element)
        {
            if(!Contains(element))
                throw new ItemNotFoundException($"Element {element} is not present in collection."); 
            
            return _info[element].lastUpdateTime;
        }
        public void SetAsUpdated(T element)
        {
            if(!Contains(element))
                throw new ItemNotFoundException($"Element {element} is not present in collection.");
            
            _info[element].lastUpdateTime = _timeProvider.Time;
        }
        public int CalculateTimeToExpire(T element)
        {
            if(!Contains(element))
                throw new ItemNotFoundException($"Element {element} is not present in collection.");
            
            // Example: updated at 100 with a duration of 30 gives expiry at 130; at time 125 this
            // returns 5, at 130 it returns 0, and at 140 it returns -10.
            int expirationTime = _info[element].lastUpdateTime + _expirationDuration;
            int currentTime = _timeProvider.Time;
            
            return expirationTime - currentTime;
        }
        
        #endregion
        
        #region ICollection<T>
        public void Add(T item)
        {
            if(Contains(item))
                throw new DuplicateItemException($"Element {item} is already present in list.");
            
            // New items start partial and count as just updated.
            InfoNode node = new InfoNode {isPartial = true, lastUpdateTime = _timeProvider.Time};

            // Both stores are written only after the duplicate check, which keeps them in step.
            _list.Add(item);
            _info.Add(item, node);
        }

        public void Clear()
        {
            _list.Clear();
            _info.Clear();
        }

        public bool Contains(T item)
        {
            return _list.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item)
        {
            if(!Contains(item))
                return false;

            // List.Remove takes the first equal item, which is the only one because items are
            // unique.
            _list.Remove(item);
            _info.Remove(item);
            
            return true;
        }

        public int IndexOf(T item)
        {
            return _list.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            if(Contains(item))
                throw new DuplicateItemException($"Element {item} is already present in list.");

            // If the index is out of range, the list throws before the info entry is added, so the
            // two stores stay in step.
            _list.Insert(index, item);
            InfoNode node = new InfoNode {isPartial = true, lastUpdateTime = _timeProvider.Time};
            
            _info.Add(item, node);
        }

        public void RemoveAt(int index)
        {
            // The item is read first so that its info entry can be removed after the list no
            // longer holds it.
            T item = _list[index];
            _list.RemoveAt(index);
            _info.Remove(item);
        }
        
        #endregion

        /// <summary>
        /// A reference type, so SetAsPartial, SetAsComplete and SetAsUpdated change the node in
        /// place through the dictionary indexer with no write-back.
        /// </summary>
        class InfoNode
        {
            public bool isPartial;
            public int lastUpdateTime;
        }
    }
    
}
