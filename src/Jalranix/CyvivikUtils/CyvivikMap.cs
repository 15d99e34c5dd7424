using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Jalranix.CyvivikUtils
{
    /// <summary>
    /// A map from keys to values. Keys compare by Equals, and a null key can be stored; adding a
    /// key that is already there replaces its value.
    /// </summary>
    public class CyvivikMap : IDisposable
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public bool find(object key)
        {
            return indexOf(key) >= 0;
        }

        public void add(object key, object value)
        {
            int idx = indexOf(key);
            if (idx >= 0)
            {
                mValues[idx] = value;
            }
            else
            {
                mKeys.Add(key);
                mValues.Add(value);
            }
        }

        public void remove(object key)
        {
            int idx = indexOf(key);
            if (idx >= 0)
            {
                mKeys.RemoveAt(idx);
                mValues.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Returns null for a key that is not stored.
        /// </summary>
        public object getValue(object key)
        {
            int idx = indexOf(key);
            return idx >= 0 ? mValues[idx] : null;
        }

        public void Dispose()
        {
            mKeys.Clear();
            mValues.Clear();
        }

        private int indexOf(object key)
        {
            for (int i = 0; i < mKeys.Count; i++)
            {
                if (Equals(mKeys[i], key))
                {
                    return i;
                }
            }
            return -1;
        }

        private readonly List<object> mKeys = new List<object>();
        private readonly List<object> mValues = new List<object>();
    }
}
