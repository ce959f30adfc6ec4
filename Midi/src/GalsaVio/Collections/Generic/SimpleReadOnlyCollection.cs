using System;
using System.Collections;
using System.Collections.Generic;

namespace GalsaVio.Collections.Generic
{
    /// <summary>
    /// A read-only list of the items it was built from; the items are copied once, so later
    /// changes to the source are not seen.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public abstract class SimpleReadOnlyCollection<T> :
        IReadOnlyList<T>
    {
        private readonly List<T> items;

        /// <summary>
        /// Initializes a new SimpleReadOnlyCollection with the items of a collection.
        /// </summary>
        /// <param name="collection">The items, in order.</param>
        protected SimpleReadOnlyCollection(IEnumerable<T> collection)
        {
            items = new List<T>(collection);
        }

        /// <summary>
        /// The number of items.
        /// </summary>
        public Int32 Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// The item at a zero-based index.
        /// </summary>
        public T this[Int32 index]
        {
            get { return items[index]; }
        }

        /// <summary>
        /// Returns an enumerator over the items, in order.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
