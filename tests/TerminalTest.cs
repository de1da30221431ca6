/*
 * Gives the program's tests a shared base that resets its static state, a helper that runs its
 * loop on a background thread, and a local HTTP exchange that answers by path.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;
using Impl = GraphABC_implementation______.GraphABC_implementation______;
using Program = MultiTerminal.MultiTerminal;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MultiTerminal.Tests
{
    /// <summary>
    /// Starts the program's modules once, as Main does, and gives each test a fresh board, the
    /// shipped trading settings and an empty working folder.
    /// </summary>
    public abstract class TerminalTest
    {
        static TerminalTest()
        {
            // A static constructor runs once per process, so module start-up is not repeated for
            // each test.
            Program.EnsureInitialized();
        }

        protected TerminalTest()
        {
            Program.InitializeState();
            Program.i_max = Program.start1 = Program.orders = 0;
            Program.profitsum = 0;
            Program.ind = new StringArrayOneBased();
            Program.price = new PriceTable();
            Program.buy = new DoubleBufferFixed273();
            Program.buyPrice = new DoubleVectorFixed273();
            Program.perc_UP = Program.perc_DOWN = 1;
            Program.setBUY = Program.setSELL = "AUTO";
            Program.BUY_amount = 100;
            Program.balance = Program.startbalance = 1000;
            Program.fee = 0.998;
            // Each test gets its own empty temporary folder, so files written by one test are not
            // read by the next.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>Lists a pair at index i with a flat price history.</summary>
        protected static void Pair(int i, string symbol, double price, double step)
        {
            // i_max grows to the highest listed index, so pairs may be listed in any order and
            // with gaps.
            Program.i_max = Math.Max(Program.i_max, i);
            Program.ind.NullBasedArray[i - 1] = symbol;
            Program.stepsize.NullBasedArray[i - 1] = step;
            for (int slot = 0; slot < 70; slot++) Program.price[i].NullBasedArray[slot] = price;
        }

        protected static int Pixel(int x, int y)
        {
            // Takes the lock GraphABC draws under, so a pixel is not read while a draw is in
            // progress.
            lock (Impl.graphControl) return Impl.bufferBitmap.GetPixel(x, y).ToArgb();
        }

        protected static T OnWindow<T>(Func<T> read)
        {
            return (T)Impl._MainForm.Invoke(read);
        }

        protected static void WaitFor(Func<bool> done)
        {
            // Checks up to 200 times, 50 ms apart, about ten seconds, then asserts once more, so a
            // success after the last sleep still passes.
            for (int i = 0; i < 200 && !done(); i++) Thread.Sleep(50);
            Assert.True(done());
        }

        /// <summary>Runs the program's loop until its exchange goes away.</summary>
        protected static Thread RunTerminal()
        {
            var run = new Thread(() =>
            {
                // A WebException from the loop, once the exchange stops answering, ends the thread
                // quietly so a test can join it.
                try { Program.RunTerminal(); } catch (WebException) { }
            }) { IsBackground = true };
            run.Start();
            return run;
        }
    }

    /// <summary>An exchange on this machine that answers each path with the given function.</summary>
    public sealed class Exchange : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly string Address;

        public Exchange(Func<string, string> answer)
        {
            // Binding to port 0 lets the system pick a free port, which is released for
            // HttpListener to take.
            var free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Address = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext call = listener.GetContext();
                        byte[] body = Encoding.UTF8.GetBytes(answer(call.Request.Url.AbsolutePath));
                        call.Response.OutputStream.Write(body, 0, body.Length);
                        call.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
