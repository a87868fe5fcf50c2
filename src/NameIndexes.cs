using System;
using System.Collections.Generic;

namespace LvConverter
{
    /// <summary>
    /// One running number per converter type, used to name objects that have no name of their
    /// own ("Box1", "Line1", "OLEObject_1").
    /// </summary>
    public class NameIndexes
    {
        private readonly Dictionary<Type, int> _indexes = new Dictionary<Type, int>();

        /// <summary>
        /// Returns the next number for the type, starting at 1, and counts it as used.
        /// </summary>
        public int GetIndexAndInc(Type type)
        {
            int index;
            _indexes.TryGetValue(type, out index);
            _indexes[type] = ++index;
            return index;
        }
    }
}
