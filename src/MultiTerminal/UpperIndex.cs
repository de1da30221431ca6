namespace MultiTerminal
{
    // The one-based arrays hold 272 slots: every pair index i up to i_max is read at i - 1 here and
    // at i in the 273-slot arrays.
    public sealed partial class DoubleArrayOneBased
    {
        internal const int UpperIndex = 272;
    }

    public sealed partial class DoubleSeriesOneBased
    {
        internal const int UpperIndex = 272;
    }

    public sealed partial class IntArrayOneBased
    {
        internal const int UpperIndex = 272;
    }

    public sealed partial class StringArrayOneBased
    {
        internal const int UpperIndex = 272;
    }
}
