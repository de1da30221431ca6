using System.Runtime.CompilerServices;

namespace MultiTerminal
{
    /// <summary>
    /// Each pair's price history, reached as price[i] for i from 1: 70 slots, slot 0 the newest.
    /// </summary>
    public sealed class PriceTable
    {
        private DoubleArrayFixed70[] NullBasedArray;

        public PriceTable()
        {
            NullBasedArray = new DoubleArrayFixed70[272];
            for (int i = 0; i < 272; i++) NullBasedArray[i] = new DoubleArrayFixed70();
        }

        [IndexerName("index")]
        internal DoubleArrayFixed70 this[int param]
        {
            get { return NullBasedArray[param - 1]; }
        }
    }

    /// <summary>
    /// Each pair's symbol history, reached as simbol[i] for i from 1, in the same shape as PriceTable.
    /// </summary>
    public sealed class SymbolTable
    {
        private StringArrayFixed70[] NullBasedArray;

        public SymbolTable()
        {
            NullBasedArray = new StringArrayFixed70[272];
            for (int i = 0; i < 272; i++) NullBasedArray[i] = new StringArrayFixed70();
        }

        [IndexerName("index")]
        internal StringArrayFixed70 this[int param]
        {
            get { return NullBasedArray[param - 1]; }
        }
    }
}
