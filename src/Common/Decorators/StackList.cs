using System.Collections.Generic;

namespace Zenvodor.XQuest1.Common.Decorators
{
    /// <summary>
    /// A stack that can also drop entries from the middle; used as the back-stack of scene names
    /// (the last pushed scene is the current one).
    /// </summary>
    public class StackList<T>
    {
        /// <summary>
        /// Entries from bottom (index 0) to top (last index).
        /// </summary>
        private readonly List<T> items = new List<T>();

        /// <summary>
        /// Number of entries.
        /// </summary>
        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Puts an entry on top.
        /// </summary>
        public void Push(T item)
        {
            items.Add(item);
        }

        /// <summary>
        /// Removes and returns the top entry; the stack must not be empty.
        /// </summary>
        public T Pop()
        {
            T item = Peek();
            items.RemoveAt(items.Count - 1);
            return item;
        }

        /// <summary>
        /// Returns the top entry without removing it; the stack must not be empty.
        /// </summary>
        public T Peek()
        {
            return items[items.Count - 1];
        }

        /// <summary>
        /// Removes every entry.
        /// </summary>
        public void Clear()
        {
            items.Clear();
        }

        /// <summary>
        /// Removes every occurrence of the entry.
        /// </summary>
        public void Remove(T item)
        {
            items.RemoveAll(x => EqualityComparer<T>.Default.Equals(x, item));
        }
    }
}
