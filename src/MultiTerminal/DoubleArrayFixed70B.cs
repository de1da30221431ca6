/*
 * Keeps 70 doubles in a zero-based array that only this class can touch. Other code reads and
 * writes it through the internal indexer and enumerators, duplicates it with Clone and compares it
 * slot by slot with == and !=.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MultiTerminal
{
    public sealed class DoubleArrayFixed70B : IEnumerable, IEnumerable<double>
    {
        /// <summary>
        /// This field is private, so outside code reaches the values only through the indexer and
        /// enumerators. The operators can still read the other operand's field because access is
        /// granted per class.
        /// </summary>
        private double[] NullBasedArray;

        public DoubleArrayFixed70B()
        {
            NullBasedArray = new double[70];
        }

        public DoubleArrayFixed70B Clone()
        {
            DoubleArrayFixed70B val = new DoubleArrayFixed70B();
            Array.Copy(NullBasedArray, val.NullBasedArray, 70);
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

        public static bool operator ==(DoubleArrayFixed70B a, DoubleArrayFixed70B b)
        {
            if (a is null || b is null) return (a is null) == (b is null);
            for (int i = 0; i < 70; i++)
            {
                if (a.NullBasedArray[i] != b.NullBasedArray[i]) return false;
            }

            return true;
        }

        public static bool operator !=(DoubleArrayFixed70B a, DoubleArrayFixed70B b)
        {
            // Written as the exact negation of ==, this returns true at the first differing slot,
            // so both operators must change together.
            if (a is null || b is null) return (a is null) != (b is null);
            for (int i = 0; i < 70; i++)
            {
                if (a.NullBasedArray[i] != b.NullBasedArray[i]) return true;
            }

            return false;
        }
    }
}
