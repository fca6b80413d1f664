using System.Collections.Generic;

namespace Zenvodor.XQuest1.Common.Decorators
{
    /// <summary>
    /// A stack that can also drop entries from the middle; used as the back-stack of scene names
    /// (the last pushed scene is the current one). Pop and Peek on an empty stack give
    /// default(T) instead of throwing.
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
        /// Removes and returns the top entry, or default(T) when empty.
        /// </summary>
        public T Pop()
        {
            if (items.Count == 0)
            {
                return default(T);
            }
            T item = items[items.Count - 1];
            items.RemoveAt(items.Count - 1);
            return item;
        }

        /// <summary>
        /// Returns the top entry without removing it, or default(T) when empty.
        /// </summary>
        public T Peek()
        {
            return items.Count == 0 ? default(T) : items[items.Count - 1];
        }

        /// <summary>
        /// Removes every entry.
        /// </summary>
        public void Clear()
        {
            items.Clear();
        }

        /// <summary>
        /// True when the entry is anywhere in the stack.
        /// </summary>
        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        /// <summary>
        /// Removes every occurrence of the entry; true when at least one was removed.
        /// </summary>
        public bool Remove(T item)
        {
            return items.RemoveAll(x => EqualityComparer<T>.Default.Equals(x, item)) > 0;
        }

        /// <summary>
        /// Removes the topmost occurrence of the entry together with everything pushed after it,
        /// e.g. [Main, Quests, Hub, Shop].RemoveFrom(Hub) leaves [Main, Quests]. False (and no
        /// change) when the entry is not in the stack.
        /// </summary>
        public bool RemoveFrom(T item)
        {
            int index = items.LastIndexOf(item);
            if (index < 0)
            {
                return false;
            }
            items.RemoveRange(index, items.Count - index);
            return true;
        }
    }
}
