/*
 * Stores key-value pairs in insertion order, allows repeated keys, and presents the values sorted
 * by key. The order is kept as a separate permutation of indices that is rebuilt lazily: every
 * change clears issorted, and indexing and enumeration call Sort first. Equal keys keep their
 * insertion order. SortedListEnumerator walks the values through the sorted indexer.
 */
using System;
using System.Collections.Generic;
using System.Collections;


namespace Lantelix.DataManager
{
    public class NonUniqueSortedList<KeyType, ValueType> : IEnumerable<ValueType>, IEnumerable
        where KeyType : IComparable
    { 

        /// <summary>
        /// true while sortedlist matches list; Add, Clear and any removal that finds a match reset
        /// it.
        /// </summary>
        bool issorted = false;

        List<KeyValuePair<KeyType, ValueType>> list = new List<KeyValuePair<KeyType, ValueType>>();
        /// <summary>
        /// sortedlist[k] is the index in list of the k-th entry in key order.
        /// </summary>
        List<int> sortedlist = new List<int>();

        public NonUniqueSortedList()
        { }

        private void Sort()
        {
            if (issorted)
            { return; }

            List<int> rang = new List<int>();

            for (int i = 0; i < list.Count; i++)
            {
                int posi = 0;
                KeyValuePair<KeyType, ValueType> app = list[i];
                KeyType keyi = app.Key;

                // The rank of entry i counts the keys smaller than its own plus the equal keys
                // inserted before it. The ranks therefore form a permutation of 0..n-1, and ties
                // stay in insertion order. Both passes take time quadratic in the count.
                for (int j = 0; j < list.Count; j++)
                {
                    KeyType keyj = list[j].Key;

                    if (j != i)
                    {
                        int comp = keyi.CompareTo(keyj);
                        // Keys [5, 2, 5] give ranks [1, 0, 2]: the first 5 passes only the 2, and
                        // the second 5 passes the 2 and the earlier 5.
                        if ((comp > 0) || (comp == 0) && (i > j))
                        {
                            posi++;
                        }
                    }

                }

                rang.Add(posi);
            }

            sortedlist.Clear();
            //Sorting
            for (int i = 0; i < rang.Count; i++)
            {
                // Inverts the ranks: position r receives the index whose rank is r. Keys [7, 2, 5]
                // have ranks [2, 0, 1] and give sortedlist [1, 2, 0], the order 2, 5, 7.
                sortedlist.Add(rang.IndexOf(i));
            }

            issorted = true;
        }

        public void Add(KeyValuePair<KeyType, ValueType> item)
        {
            issorted = false;
            list.Add(item);
        }

        public void Add(KeyType key, ValueType value)
        {
            Add(new KeyValuePair<KeyType, ValueType>(key, value));
        }

        #region Void

        public void Clear()
        {
            issorted = false;
            // sortedlist is left stale but unused, since issorted is false and the next read
            // rebuilds it.
            list.Clear();
        }
        #endregion

        public bool Contains(KeyValuePair<KeyType, ValueType> item)
        {
            // KeyValuePair equality compares both the key and the value.
            return list.Contains(item);
        }

        public bool Contains_key(KeyType key)
        {
            foreach (KeyValuePair<KeyType, ValueType> item in list)
            {
                if (item.Key.Equals(key))
                {
                    return true;
                }
            }
            return false;
        }

        public bool Contains_value(ValueType value)
        {
            foreach (KeyValuePair<KeyType, ValueType> item in list)
            {
                if (item.Value.Equals(value))
                {
                    return true;
                }
            }
            return false;
        }

        public int Count
        {
            get { return list.Count; }
        }

        #region Remove

        public bool Remove(KeyValuePair<KeyType, ValueType> item)
        {
            bool ret = false;
            // Every entry matching both key and value is removed, not just one; iterating
            // backwards keeps RemoveAt from skipping entries.
            for (int index = list.Count - 1; index >= 0; index--)
            {
                KeyValuePair<KeyType, ValueType> i = list[index];
                if (item.Key.Equals(i.Key))
                {
                    if (item.Value.Equals(i.Value))
                    {
                        list.RemoveAt(index);
                        ret = true;
                    }
                }
            }

            if (ret)
            { issorted = false; }

            return ret;
        }

        public bool Remove(KeyType key, ValueType value)
        {
            return Remove(new KeyValuePair<KeyType, ValueType>(key, value));
        }

        public bool Remove_key(KeyType key)
        {
            bool ret = false;
            for (int index = list.Count - 1; index >= 0; index--)
            {
                // Removes every entry with this key, found by Equals.
                if (key.Equals(list[index].Key))
                {
                    list.RemoveAt(index);
                    ret = true;
                }
            }

            if (ret)
            {
                issorted = false;
            }
            return ret;
        }
        #endregion

        #region Enumerator

        public IEnumerator<ValueType> GetEnumerator()
        {
            Sort();

            // The enumerator keeps no snapshot: each step reads through the indexer, so a change
            // made during enumeration is seen, re-sorted, at the next step.
            return new SortedListEnumerator<KeyType, ValueType>(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region Geters

        /// <summary>
        /// Retourne la valeur du ieme élément trié selon keytype
        /// </summary>
        /// <param name="index">Element a retournée</param>
        /// <returns>Value</returns>
        public ValueType this[int index]
        {
            get { return get_value(index); }
        }

        /// <summary>
        /// Retourne la clé du ieme élément trié selon keytype
        /// </summary>
        /// <param name="index">Element a retournée</param>
        /// <returns>Key</returns>
        public KeyType get_key(int index)
        {
            return get_pair(index).Key;
        }

        /// <summary>
        /// Retourne la valeur du ieme élément trié selon keytype
        /// </summary>
        /// <param name="index">Element a retournée</param>
        /// <returns>Value</returns>
        public ValueType get_value(int index)
        {
            return get_pair(index).Value;
        }

        /// <summary>
        /// Retourne le ieme élément trié selon keytype
        /// </summary>
        /// <param name="index">Element a retournée</param>
        /// <returns>KeyValuePair</returns>
        public KeyValuePair<KeyType, ValueType> get_pair(int index)
        {
            Sort();
            // An out-of-range index throws InvalidOperationException carrying the index and the
            // size, e.g. "Index=3; Taille=3".
            if (index >= 0 && index < Count)
            {
                return list[sortedlist[index]];
            }
            throw new InvalidOperationException("Index en dehors de la plage (Index=" + index.ToString() +
                              "; Taille=" + Count.ToString() + ")");
        }

       
        #endregion

    }

    class SortedListEnumerator<KeyType, ValueType> :
                                       IEnumerator<ValueType>,
                                       IDisposable
        where KeyType : IComparable
    {
        #region Private members

        /// <summary>
        /// Reference to the SortedList to enumerate
        /// </summary>
        private NonUniqueSortedList<KeyType, ValueType> list;

        /// <summary>
        /// Current position of the enumerator
        /// </summary>
        private int position = -1;

        #endregion

        public SortedListEnumerator(NonUniqueSortedList<KeyType, ValueType> list)
        {
            this.list = list;
        }


        public object Current
        {
            get
            {
                // Past the end this returns null instead of throwing; the generic Current below
                // has no such check.
                if (position < list.Count)
                {
                    return list[position];
                }

                return null;
            }
        }

        public bool MoveNext()
        {
            position++;
            // Count is read live, so adding or removing entries between steps changes where
            // enumeration stops.
            return (position < list.Count);
        }


        public void Reset()
        {
            position = -1;
        }

        #region IEnumerator<ValueType> Members

        ValueType IEnumerator<ValueType>.Current
        {
            get
            {
                return list[position];
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Nothing is held, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
