/*
 * Stores UpperIndex ints behind a one-based indexer, so slot n lives at NullBasedArray[n - 1].
 * Clone gives an independent copy. The enumerators and equality operators read the zero-based
 * array directly, so they start at slot 1 and cover exactly UpperIndex values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MultiTerminal
{
    public sealed partial class IntArrayOneBased : IEnumerable, IEnumerable<int>
    {
        internal int[] NullBasedArray;

        public IntArrayOneBased()
        {
            // Every slot starts at 0 because new int[] zero-fills.
            NullBasedArray = new int[UpperIndex];
        }

        public IntArrayOneBased Clone()
        {
            IntArrayOneBased val = new IntArrayOneBased();
            Array.Copy(NullBasedArray, val.NullBasedArray, UpperIndex);
            return val;
        }

        [IndexerName("index")]
        internal int this[int param]
        {
            // For example, this[5] maps to element 4. this[0] throws IndexOutOfRangeException.
            get { return NullBasedArray[param - 1]; }
            set { NullBasedArray[param - 1] = value; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return NullBasedArray.GetEnumerator();
        }

        public IEnumerator<int> GetEnumerator()
        {
            return ((IEnumerable<int>)NullBasedArray).GetEnumerator();
        }

        /// <summary>
        /// Compares element by element over UpperIndex entries; a null operand equals
        /// only null.
        /// </summary>
        public static bool operator ==(IntArrayOneBased a, IntArrayOneBased b)
        {
            if (a is null || b is null) return (a is null) == (b is null);
            for (int i = 0; i < UpperIndex; i++)
            {
                if (a.NullBasedArray[i] != b.NullBasedArray[i]) return false;
            }

            return true;
        }

        public static bool operator !=(IntArrayOneBased a, IntArrayOneBased b)
        {
            if (a is null || b is null) return (a is null) != (b is null);
            for (int i = 0; i < UpperIndex; i++)
            {
                // The first differing element ends the scan with true. Only a full match reaches
                // the false return.
                if (a.NullBasedArray[i] != b.NullBasedArray[i]) return true;
            }

            return false;
        }
    }
}
