/*
 * Stores UpperIndex strings behind a one-based indexer and starts every slot as the empty string.
 * Slot n of the indexer is element n - 1 of NullBasedArray. Clone, the enumerators and the
 * equality operators all walk the zero-based array from element 0 to UpperIndex - 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MultiTerminal
{
    public sealed partial class StringArrayOneBased : IEnumerable, IEnumerable<string>
    {
        internal string[] NullBasedArray;

        public StringArrayOneBased()
        {
            // The array begins full of nulls, and the loop then replaces each one with an empty
            // string.
            NullBasedArray = new string[UpperIndex];
            for (int i = 0; i < UpperIndex; i++) // Initialize default values
            {
                NullBasedArray[i] = "";
            }
        }

        public StringArrayOneBased Clone()
        {
            StringArrayOneBased val = new StringArrayOneBased();
            // References are copied rather than the strings themselves, which is enough because
            // strings cannot be changed in place.
            Array.Copy(NullBasedArray, val.NullBasedArray, UpperIndex);
            return val;
        }

        [IndexerName("index")]
        internal string this[int param]
        {
            // For example, this[2] reads element 1. Indexes outside 1 to UpperIndex throw
            // IndexOutOfRangeException, and storing null here makes that slot unequal to an empty
            // one.
            get { return NullBasedArray[param - 1]; }
            set { NullBasedArray[param - 1] = value; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return NullBasedArray.GetEnumerator();
        }

        public IEnumerator<string> GetEnumerator()
        {
            return ((IEnumerable<string>)NullBasedArray).GetEnumerator();
        }

        /// <summary>
        /// Compares ordinally over UpperIndex slots; a null operand equals only null.
        /// </summary>
        public static bool operator ==(StringArrayOneBased a, StringArrayOneBased b)
        {
            if (a is null || b is null) return (a is null) == (b is null);
            for (int i = 0; i < UpperIndex; i++)
            {
                if (a.NullBasedArray[i] != b.NullBasedArray[i]) return false;
            }

            return true;
        }

        public static bool operator !=(StringArrayOneBased a, StringArrayOneBased b)
        {
            // Exactly one null operand gives true, and two nulls give false.
            if (a is null || b is null) return (a is null) != (b is null);
            for (int i = 0; i < UpperIndex; i++)
            {
                if (a.NullBasedArray[i] != b.NullBasedArray[i]) return true;
            }

            return false;
        }
    }
}
