/*
 * Checks PABCSystem's 1-based string helpers and their out-of-range cases, word-wise Read against
 * line-wise Readln on a temporary file, dot-separated number text under another culture, and
 * rounding.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;
using PABC = PABCSystem.PABCSystem;

namespace MultiTerminal.Tests
{
    public class PABCSystemTests
    {
        [Fact]
        public void PosAndCopyCountFromOne()
        {
            // From position 4 the search skips the first c and finds the second at 6, while a
            // start past the end returns 0.
            Assert.Equal(new[] { 3, 6, 0, 0 }, new[] { PABC.Pos("c", "abcabc", 1), PABC.Pos("c", "abcabc", 4), PABC.Pos("x", "abc", 1), PABC.Pos("c", "abc", 4) });
            // A count past the end is cut to the characters left, and a start past the end or a
            // negative count gives an empty string.
            Assert.Equal(new[] { "bc", "c", "", "" }, new[] { PABC.Copy("abc", 2, 2), PABC.Copy("abc", 3, 10), PABC.Copy("abc", 4, 1), PABC.Copy("abc", 1, -2) });
        }

        [Fact]
        public void ReadTakesAWordAcrossLineBreaksAndReadlnTheRestOfTheLine()
        {
            string name = Path.GetTempFileName();
            File.WriteAllText(name, "\n  12 apples\r\n0.5\nlast");
            PABCSystem.Text f = null;
            PABC.TextFileInit(ref f);
            PABC.Assign(f, name);
            PABC.Reset(f);
            int whole = 0;
            double part = 0;
            string rest = null, line = null;
            PABC.Read(f, ref whole);
            // Read stops before the space after 12, so this Readln returns " apples" with its
            // space, and the next Read skips the line break to reach 0.5.
            PABC.Readln(f, ref rest);
            PABC.Read(f, ref part);
            PABC.Readln(f);
            PABC.Readln(f, ref line);
            Assert.Equal(new object[] { 12, " apples", 0.5, "last", true }, new object[] { whole, rest, part, line, PABC.Eof(f) });
            PABC.Close(f);
        }

        [Fact]
        public void NumbersConvertWithADotWhateverTheCulture()
        {
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            Assert.Equal(1234.5, PABC.StrToFloat("1234.5"));
            Assert.Equal("-0.25", PABC.FloatToStr(-0.25));
            Thread.CurrentThread.CurrentCulture = before;
        }

        [Fact]
        public void RoundGoesToTheNearestWholeNumberOrDigit()
        {
            Assert.Equal(new[] { 2L, -54L, 4L }, new[] { PABC.Round(2.4), PABC.Round(-54.09), PABC.Round(3.5) });
            Assert.Equal(-5.4, PABC.Round(-5.36, 1));
        }
    }
}
