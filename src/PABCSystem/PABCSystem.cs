using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace PABCSystem
{
    /// <summary>
    /// A text file: Assign names it, Reset opens it for reading and Rewrite for writing.
    /// </summary>
    public class Text
    {
        public string Name;
        public StreamReader Reader;
        public StreamWriter Writer;
    }

    /// <summary>
    /// The system routines the program calls. Strings are 1-based as in Pascal, and numbers are
    /// read and written with a dot, as the exchange API sends them.
    /// </summary>
    public static class PABCSystem
    {
        public static bool IsConsoleApplication;
        public static Dictionary<string, object> __CONFIG__ = new Dictionary<string, object>();

        public static void TextFileInit(ref Text f)
        {
            f = new Text();
        }

        public static void Assign(Text f, string name)
        {
            f.Name = name;
        }

        public static void Reset(Text f)
        {
            f.Reader = new StreamReader(f.Name);
        }

        public static void Rewrite(Text f)
        {
            f.Writer = new StreamWriter(f.Name);
        }

        public static void Close(Text f)
        {
            if (f.Reader != null) f.Reader.Close();
            if (f.Writer != null) f.Writer.Close();
            f.Reader = null;
            f.Writer = null;
        }

        public static bool Eof(Text f)
        {
            return f.Reader.Peek() < 0;
        }

        /// <summary>
        /// Skips white space, line breaks included, and reads one word: the characters up to the
        /// next white space. The rest of the line stays for the next read.
        /// </summary>
        private static string ReadWord(Text f)
        {
            while (f.Reader.Peek() >= 0 && char.IsWhiteSpace((char)f.Reader.Peek())) f.Reader.Read();
            var word = new System.Text.StringBuilder();
            while (f.Reader.Peek() >= 0 && !char.IsWhiteSpace((char)f.Reader.Peek())) word.Append((char)f.Reader.Read());
            return word.ToString();
        }

        public static void Read(Text f, ref double x)
        {
            x = StrToFloat(ReadWord(f));
        }

        public static void Read(Text f, ref int x)
        {
            x = int.Parse(ReadWord(f), CultureInfo.InvariantCulture);
        }

        /// <summary>Skips the rest of the current line.</summary>
        public static void Readln(Text f)
        {
            f.Reader.ReadLine();
        }

        /// <summary>Reads the rest of the current line, without its line break.</summary>
        public static void Readln(Text f, ref string s)
        {
            s = f.Reader.ReadLine() ?? "";
        }

        public static void Writeln(Text f, string s)
        {
            f.Writer.WriteLine(s);
        }

        public static void Writeln(Text f, double x)
        {
            f.Writer.WriteLine(FloatToStr(x));
        }

        /// <summary>
        /// The 1-based position of subs in s, searched from the position from; 0 when it is absent.
        /// </summary>
        public static int Pos(string subs, string s, int from)
        {
            if (from < 1 || from > s.Length) return 0;
            return s.IndexOf(subs, from - 1, StringComparison.Ordinal) + 1;
        }

        /// <summary>
        /// count characters of s from the 1-based position index, fewer where s ends first.
        /// </summary>
        public static string Copy(string s, int index, int count)
        {
            if (index < 1 || index > s.Length || count <= 0) return "";
            return s.Substring(index - 1, Math.Min(count, s.Length - index + 1));
        }

        public static int Length(string s)
        {
            return s.Length;
        }

        public static double StrToFloat(string s)
        {
            return double.Parse(s, CultureInfo.InvariantCulture);
        }

        public static string FloatToStr(double x)
        {
            return x.ToString(CultureInfo.InvariantCulture);
        }

        public static string IntToStr(long x)
        {
            return x.ToString(CultureInfo.InvariantCulture);
        }

        public static char Chr(int code)
        {
            return (char)code;
        }

        public static long Trunc(double x)
        {
            return (long)Math.Truncate(x);
        }

        public static double Frac(double x)
        {
            return x - Math.Truncate(x);
        }

        /// <summary>Rounds to the nearest whole number, a half to the even one.</summary>
        public static long Round(double x)
        {
            return (long)Math.Round(x);
        }

        public static double Round(double x, int digits)
        {
            return Math.Round(x, digits);
        }

        public static double Sqr(double x)
        {
            return x * x;
        }

        public static double Abs(double x)
        {
            return Math.Abs(x);
        }

        /// <summary>The whole numbers from low to high, both included.</summary>
        public static IEnumerable<int> CreateDiapason(int low, int high)
        {
            return Enumerable.Range(low, Math.Max(0, high - low + 1));
        }

        public static HashSet<int> CreateSet(IEnumerable<int> elements)
        {
            return new HashSet<int>(elements);
        }

        public static bool InSet(int x, HashSet<int> set)
        {
            return set.Contains(x);
        }

        public static bool InRangeInternal(double x, double low, double high)
        {
            return low <= x && x <= high;
        }

        public static void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }
}

namespace PABCSystem_implementation______
{
    public class PABCSystem_implementation______
    {
        /// <summary>The module's initialiser: PABCSystem's state is set where it is declared.</summary>
        public static void RunModuleInit()
        {
        }
    }
}

namespace PABCExtensions_implementation______
{
    public class PABCExtensions_implementation______
    {
        /// <summary>The module's initialiser: the program uses no extension that needs state.</summary>
        public static void RunModuleInit()
        {
        }
    }
}
