/*
 * Drives the real window. The program runs against a local exchange that stays silent or answers
 * with scripted prices, xdotool moves and clicks the pointer, and the input panel's Enter handler
 * is called on the window thread. A separately started program is closed through an X11 client
 * message, so the tests need an X display, xdotool, mono and libX11.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Impl = GraphABC_implementation______.GraphABC_implementation______;
using Program = MultiTerminal.MultiTerminal;

namespace MultiTerminal.Tests
{
    public class WindowTests : TerminalTest
    {
        private const string Caption = "MULTITERMINAL.GRAPH.BOT.XXI.BINANCE";

        [Fact]
        public void RunTerminalOpensTheFixedBlackWindowWithTheLoadingText()
        {
            // An exchange that never answers keeps the program on its loading screen.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            // The listener accepts connections but never replies, so the program's first request
            // waits.
            Program.ApiAddress = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port;
            // Runs in the test's build folder, so the program reads the files there rather than
            // the empty temporary folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // TextOut fills behind its text with the brush colour, so white at (542, 352) tells
            // the text apart from the black background.
            GraphABC.GraphABC.SetBrushColor(Color.White);
            Thread run = RunTerminal();
            Form form = Impl._MainForm;
            WaitFor(() => OnWindow(() => form.Text) == Caption);
            Assert.Equal(new object[] { new Size(1298, 734), new Point(62, 4), FormBorderStyle.FixedSingle, false },
                OnWindow(() => new object[] { form.ClientSize, form.Location, form.FormBorderStyle, form.MaximizeBox }));
            Assert.Equal(Color.Black.ToArgb(), Pixel(5, 5));
            Assert.Equal(Color.White.ToArgb(), Pixel(542, 352));
            silent.Stop();
            // Stopping the listener drops the waiting request, and the loop's thread must then end
            // within ten seconds.
            Assert.True(run.Join(10000));
        }

        [Fact]
        public void EachPollTradesAndShowsTheStatisticsInTheCaption()
        {
            // Config lines: thresholds of 1 % up and down, both AUTO, time_out 0, BUY_amount 100,
            // balance 1000 and fee 0.1.
            File.WriteAllText("config.cfg", "1\nAUTO\n1\nAUTO\n0\n100\n1000\n0.1\n");
            File.WriteAllText("currency.txt", "ETHUSDT\n");
            // The price rises 10 % on the second poll, which buys 0.9, and halves on the third, which sells.
            string[] prices = { "100.00000000", "110.00000000", "55.00000000" };
            int poll = 0;
            using (var exchange = new Exchange(path => path == "/api/v1/exchangeInfo"
                ? "{\"symbols\":[{\"symbol\":\"ETHUSDT\",\"filters\":[{\"filterType\":\"PRICE_FILTER\",\"tickSize\":\"0.01000000\"},{\"filterType\":\"LOT_SIZE\",\"stepSize\":\"0.01000000\"}]}]}"
                : "[{\"symbol\":\"ETHUSDT\",\"price\":\"" + prices[Math.Min(poll++, 2)] + "\"}]"))
            {
                Program.ApiAddress = exchange.Address;
                Thread run = RunTerminal();
                WaitFor(() => OnWindow(() => Impl._MainForm.Text).Contains("1  BUY-SELL"));
                // Buying at 110 costs 0.9 × 110 = 99, leaving 901. Selling at 55 gives 49.5 ×
                // 0.998 = 49.401, so the balance is 950.401, shown as 950.4, and the profit
                // -49.599 shows as -49.6 and -5 % of 1000.
                Assert.Equal(Caption + "      ::      1 pairs to USDT     ::      1  BUY-SELL completed      ::      Σ profit $: -49.6 (-5 %)      ::      Σ assets $:  950.4      ::      balance: 950.4 $",
                    OnWindow(() => Impl._MainForm.Text));
                // Closing the exchange makes the next request fail, which ends the loop's thread.
                exchange.Dispose();
                Assert.True(run.Join(10000));
            }
        }

        [Fact]
        public void LeftClickBuysOrSellsAndRightClickRedrawsTheTile()
        {
            Pair(1, "ETHUSDT", 100, 0.01);
            Program.CurrentIndex = 1;
            Program.ColumnIndex = 0;
            Program.perc_price = 0;
            Program.Area();
            GraphABC.GraphABC.OnMouseDown = Program.MouseDown;
            Point tile = OnWindow(() => Impl.graphControl.PointToScreen(new Point(40, 20)));
            // Button 1 is the left button: the first click buys, and the second sells and counts
            // one order.
            Click(tile, 1);
            WaitFor(() => Program.buy.NullBasedArray[1] > 0);
            Click(tile, 1);
            WaitFor(() => Program.orders == 1 && Program.buy.NullBasedArray[1] == 0);
            GraphABC.GraphABC.SetBrushColor(Color.Navy);
            // Button 3 is X's right button, which redraws the tile; the navy brush set just before
            // shows at (4, 20).
            Click(tile, 3);
            WaitFor(() => Pixel(4, 20) == Color.Navy.ToArgb());
        }

        private static void Click(Point at, int button)
        {
            Process.Start("xdotool", "mousemove " + at.X + " " + at.Y + " click " + button).WaitForExit();
        }

        [Fact]
        public void EnterInTheInputPanelHandsTheLineToTheWaitingThread()
        {
            // The reader suspends itself, and the assertions below show the Enter handler resumes
            // it once the line is in readbuffer.
            var reader = new Thread(() => Thread.CurrentThread.Suspend());
            reader.Start();
            WaitFor(() => (reader.ThreadState & System.Threading.ThreadState.Suspended) != 0);
            Impl.MainThread = reader;
            OnWindow(() =>
            {
                Impl.SetIOPanelVisible();
                Impl.InputBox.Text = "42";
                // The key handler is called directly on the window thread instead of through a
                // real key press.
                Impl.ReadlnTextBoxKeyDown(Impl.InputBox, new KeyEventArgs(Keys.Return));
                return Impl.IOPanel.Visible;
            });
            Assert.Equal("42" + Environment.NewLine, Impl.readbuffer);
            Assert.False(OnWindow(() => Impl.IOPanel.Visible));
            Assert.True(reader.Join(5000));
        }

        [Fact]
        public void ClosingTheWindowEndsTheProgram()
        {
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            var start = new ProcessStartInfo("mono", "MultiTerminal.exe") { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false };
            // The child reads MULTITERMINAL_API, so it polls the silent listener and stays on its
            // loading screen.
            start.EnvironmentVariables["MULTITERMINAL_API"] = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port;
            // Only the started program's window keeps the caption that xdotool looks for.
            GraphABC.GraphABC.SetWindowCaption("tests");
            using (Process program = Process.Start(start))
            {
                // --sync waits until a window with the caption exists, timeout caps that wait at
                // 30 seconds, and the first output line is the window id in decimal.
                var search = new ProcessStartInfo("timeout", "30 xdotool search --sync --name " + Caption) { UseShellExecute = false, RedirectStandardOutput = true };
                string window = Process.Start(search).StandardOutput.ReadLine();
                SendDeleteWindow(new IntPtr(long.Parse(window)));
                bool ended = program.WaitForExit(10000);
                if (!ended) program.Kill();
                silent.Stop();
                // Exit code 0 matches the Environment.Exit(0) the control calls when its window
                // closes.
                Assert.True(ended && program.ExitCode == 0);
            }
        }

        /// <summary>Asks the window to close, as a window manager's close button does.</summary>
        private static void SendDeleteWindow(IntPtr window)
        {
            IntPtr display = XOpenDisplay(null);
            var message = new XClientMessageEvent
            {
                type = 33,
                window = window,
                message_type = XInternAtom(display, "WM_PROTOCOLS", false),
                format = 32,
                l0 = XInternAtom(display, "WM_DELETE_WINDOW", false),
            };
            XSendEvent(display, window, false, IntPtr.Zero, ref message);
            XCloseDisplay(display);
        }

        /// <summary>
        /// Padded so XSendEvent can read a whole event; the fields follow the client-message layout
        /// with the data as five longs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 192)]
        private struct XClientMessageEvent
        {
            public int type;
            public IntPtr serial;
            public int send_event;
            public IntPtr display;
            public IntPtr window;
            public IntPtr message_type;
            public int format;
            public IntPtr l0, l1, l2, l3, l4;
        }

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(string name);

        [DllImport("libX11.so.6")]
        private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);

        [DllImport("libX11.so.6")]
        private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XClientMessageEvent e);

        [DllImport("libX11.so.6")]
        private static extern int XCloseDisplay(IntPtr display);
    }
}
