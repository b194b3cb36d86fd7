using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VehicleDatabase.DataModel
{
    /// <summary>
    /// Serializable wrapper of a list, so that a collection can be a field of an asset.
    /// </summary>
    /// <typeparam name="T">Type of the elements</typeparam>
    [Serializable]
    public class ListWrapper<T> : IEnumerable<T>
    {
        [SerializeField]
        protected List<T> list = new List<T>();

        public T this[int index]
        {
            get
            {
                return list[index];
            }
        }

        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        public void Add(T item)
        {
            list.Add(item);
        }

        public bool Remove(T item)
        {
            return list.Remove(item);
        }

        public bool Contains(T item)
        {
            return list.Contains(item);
        }

        public int FindIndex(Predicate<T> match)
        {
            return list.FindIndex(match);
        }

        public bool IsIndexValid(int index)
        {
            return index >= 0 && index < list.Count;
        }

        public void Swap(int indexA, int indexB)
        {
            T item = list[indexA];
            list[indexA] = list[indexB];
            list[indexB] = item;
        }

        public void Set(int index, T item)
        {
            list[index] = item;
        }

        /// <summary>
        /// Sets the item at index only if the list does not hold it already. Returns whether it was set.
        /// </summary>
        public bool SetUnique(int index, T item)
        {
            if (list.Contains(item))
            {
                return false;
            }

            list[index] = item;
            return true;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
