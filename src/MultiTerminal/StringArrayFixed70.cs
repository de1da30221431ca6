/*
 * Holds 70 strings in a zero-based array, with every slot starting as the empty string instead of
 * null. It is read and written through the internal indexer, enumerated in storage order, copied
 * by Clone and compared slot by slot with == and !=.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MultiTerminal
{
    public sealed class StringArrayFixed70 : IEnumerable, IEnumerable<string>
    {
        internal string[] NullBasedArray;

        public StringArrayFixed70()
        {
            // Without the loop below, new string[70] would leave every slot null, and readers
            // would see null rather than an empty string.
            NullBasedArray = new string[70];
            for (int i = 0; i < 70; i++) // Initialize default values
            {
                NullBasedArray[i] = "";
            }
        }

        public StringArrayFixed70 Clone()
        {
            StringArrayFixed70 val = new StringArrayFixed70();
            // Strings are immutable, so copying the references is enough. The clone's
            // constructor-filled empty strings are simply overwritten.
            Array.Copy(NullBasedArray, val.NullBasedArray, 70);
            return val;
        }

        [IndexerName("index")]
        internal string this[int param]
        {
            get { return NullBasedArray[param]; }
            // The setter accepts null, and a null slot then compares unequal to an empty slot in
            // the operators.
            set { NullBasedArray[param] = value; }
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
        /// Uses ordinal string equality per slot; a null operand equals only null.
        /// </summary>
        public static bool operator ==(StringArrayFixed70 a, StringArrayFixed70 b)
        {
            if (a is null || b is null) return (a is null) == (b is null);
            for (int i = 0; i < 70; i++)
            {
                if (a.NullBasedArray[i] != b.NullBasedArray[i]) return false;
            }

            return true;
        }

        public static bool operator !=(StringArrayFixed70 a, StringArrayFixed70 b)
        {
            if (a is null || b is null) return (a is null) != (b is null);
            for (int i = 0; i < 70; i++)
            {
                // The != operator mirrors ==, returning true at the first slot whose strings
                // differ.
                if (a.NullBasedArray[i] != b.NullBasedArray[i]) return true;
            }

            return false;
        }
    }
}
