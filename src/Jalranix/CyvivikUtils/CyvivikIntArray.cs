/*
 * Wraps a List<int> that grows only through add. The indexer reads and writes existing positions,
 * so an index outside 0 to Count - 1 throws from the list, and clear empties the same list.
 */
using System.Collections.Generic;

namespace Jalranix.CyvivikUtils
{
    /// <summary>
    /// A growable array of int.
    /// </summary>
    public class CyvivikIntArray
    {
        public int Count
        {
            get { return mValues.Count; }
        }

        public int this[int index]
        {
            get { return mValues[index]; }
            set { mValues[index] = value; }
        }

        public void add(int value)
        {
            mValues.Add(value);
        }

        public void clear()
        {
            mValues.Clear();
        }

        private readonly List<int> mValues = new List<int>();
    }
}
