/*
 * Stores UpperIndex doubles and exposes them with one-based indexing, so indexer slot n maps to
 * element n - 1 of NullBasedArray. Clone, enumeration and the equality operators work on the
 * zero-based array directly. As a result, enumeration yields slot 1 first, and the loops run from
 * 0 to UpperIndex - 1. The constructor sizes the array to UpperIndex, which every loop here
 * assumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MultiTerminal
{
    public sealed partial class DoubleArrayOneBased : IEnumerable, IEnumerable<double>
    {
        internal double[] NullBasedArray;

        public DoubleArrayOneBased()
        {
            NullBasedArray = new double[UpperIndex];
        }

        public DoubleArrayOneBased Clone()
        {
            DoubleArrayOneBased val = new DoubleArrayOneBased();
            Array.Copy(NullBasedArray, val.NullBasedArray, UpperIndex);
            return val;
        }

        [IndexerName("index")]
        internal double this[int param]
        {
            // Valid indexes run from 1 to UpperIndex. For example, this[3] reads
            // NullBasedArray[2], while this[0] becomes -1 and throws IndexOutOfRangeException.
            get { return NullBasedArray[param - 1]; }
            set { NullBasedArray[param - 1] = value; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return NullBasedArray.GetEnumerator();
        }

        public IEnumerator<double> GetEnumerator()
        {
            return ((IEnumerable<double>)NullBasedArray).GetEnumerator();
        }

        /// <summary>
        /// Uses double != per slot, so NaN makes an instance unequal to itself; a null operand
        /// equals only null.
        /// </summary>
        public static bool operator ==(DoubleArrayOneBased a, DoubleArrayOneBased b)
        {
            if (a is null || b is null) return (a is null) == (b is null);
            for (int i = 0; i < UpperIndex; i++)
            {
                if (a.NullBasedArray[i] != b.NullBasedArray[i]) return false;
            }

            return true;
        }

        public static bool operator !=(DoubleArrayOneBased a, DoubleArrayOneBased b)
        {
            // Returns true exactly when one operand is null, mirroring the null branch of ==.
            if (a is null || b is null) return (a is null) != (b is null);
            for (int i = 0; i < UpperIndex; i++)
            {
                if (a.NullBasedArray[i] != b.NullBasedArray[i]) return true;
            }

            return false;
        }
    }
}
