// Stand-in for Spine.ExposedList<T> (Spine runtime): a list whose array and count are public fields.
using System;

namespace Spine
{
    /// <summary>
    /// Growable list that exposes its backing array (Items) and its length in use (Count).
    /// </summary>
    public class ExposedList<T>
    {
        public T[] Items = new T[4];
        public int Count;

        public void Add(T item)
        {
            if (Count == Items.Length)
            {
                Array.Resize(ref Items, Count * 2);
            }
            Items[Count++] = item;
        }
    }
}
