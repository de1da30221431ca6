/*
 * Holds exactly 273 doubles in a zero-based array that is read and written through an internal
 * indexer, enumerated in storage order, copied by Clone and compared slot by slot with == and !=.
 * The constructor always allocates the full length, so Clone and both operators loop to 273
 * without checking lengths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MultiTerminal
{
    public sealed class DoubleArrayFixed273 : IEnumerable, IEnumerable<double>
    {
        internal double[] NullBasedArray;

        public DoubleArrayFixed273()
        {
            NullBasedArray = new double[273];
        }

        public DoubleArrayFixed273 Clone()
        {
            DoubleArrayFixed273 val = new DoubleArrayFixed273();
            // The new instance already owns a 273-slot array, so this only fills it, and the copy
            // shares no storage with the original.
            Array.Copy(NullBasedArray, val.NullBasedArray, 273);
            return val;
        }

        [IndexerName("index")]
        internal double this[int param]
        {
            get { return NullBasedArray[param]; }
            set { NullBasedArray[param] = value; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return NullBasedArray.GetEnumerator();
        }

        public IEnumerator<double> GetEnumerator()
        {
            return ((IEnumerable<double>)NullBasedArray).GetEnumerator();
        }

        public static bool operator ==(DoubleArrayFixed273 a, DoubleArrayFixed273 b)
        {
            // Using is null avoids calling this operator again, so the check cannot recurse. Two
            // nulls are equal, and one null is not.
            if (a is null || b is null) return (a is null) == (b is null);
            for (int i = 0; i < 273; i++)
            {
                if (a.NullBasedArray[i] != b.NullBasedArray[i]) return false;
            }

            return true;
        }

        public static bool operator !=(DoubleArrayFixed273 a, DoubleArrayFixed273 b)
        {
            if (a is null || b is null) return (a is null) != (b is null);
            for (int i = 0; i < 273; i++)
            {
                if (a.NullBasedArray[i] != b.NullBasedArray[i]) return true;
            }

            return false;
        }
    }
}
