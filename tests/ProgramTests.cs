/*
 * Tests the program's steps on the fresh state TerminalTest sets up. They cover reading config.cfg
 * and currency.txt, taking sizes and prices from exchange JSON placed in html, one buy and sell,
 * and Area's auto-trading and drawing, the last checked through pixels of the shared buffer.
 */
using System.Drawing;
using System.IO;
using Xunit;
using Program = MultiTerminal.MultiTerminal;

namespace MultiTerminal.Tests
{
    public class ProgramTests : TerminalTest
    {
        [Fact]
        public void InitializeStateCreatesTheArraysThatAreMissing()
        {
            Program.x1 = null;
            Program.startPrice = null;
            Program.InitializeState();
            Assert.True(Program.x1 != null && Program.startPrice != null && new DoubleArrayFixed70() != null);
        }

        [Fact]
        public void GetConfigReadsTheEightLinesInOrder()
        {
            // Words after the number on a line, as in "1.5 percent up" and "7 seconds", leave the
            // values read unchanged.
            File.WriteAllText("config.cfg", "1.5 percent up\nAUTO\n2.5\nMANUAL\n7 seconds\n50\n2000.5\n0.1\n");
            Program.GetConfig();
            Assert.Equal(new object[] { 1.5, "AUTO", 2.5, "MANUAL", 7, 50, 2000.5, 0.998, 2000.5 },
                new object[] { Program.perc_UP, Program.setBUY, Program.perc_DOWN, Program.setSELL, Program.time_out, Program.BUY_amount, Program.balance, Program.fee, Program.startbalance });
        }

        [Fact]
        public void GetIndexReadsOneSymbolALine()
        {
            File.WriteAllText("currency.txt", "BTCUSDT\nETHUSDT\n");
            Program.GetIndex();
            Assert.Equal(2, Program.i_max);
            // i_max is 2 for the two lines, and slot 2 keeps the empty string of the fresh array.
            Assert.Equal(new[] { "BTCUSDT", "ETHUSDT", "" }, new[] { Program.ind.NullBasedArray[0], Program.ind.NullBasedArray[1], Program.ind.NullBasedArray[2] });
        }

        [Fact]
        public void GetLimitsWritesTheSizesOfListedSymbolsAndSkipsMissingOnes()
        {
            Pair(1, "BTCUSDT", 1, 1);
            Pair(2, "NOPEUSDT", 1, 1);
            Pair(3, "ETHUSDT", 1, 1);
            Program.html = "{\"symbols\":[" +
                "{\"symbol\":\"BTCUSDT\",\"filters\":[{\"filterType\":\"PRICE_FILTER\",\"tickSize\":\"0.01000000\"},{\"filterType\":\"LOT_SIZE\",\"minQty\":\"0.00001000\",\"stepSize\":\"0.00001000\"}]}," +
                "{\"symbol\":\"ETHUSDT\",\"filters\":[{\"filterType\":\"PRICE_FILTER\",\"tickSize\":\"0.10000000\"},{\"filterType\":\"LOT_SIZE\",\"stepSize\":\"0.00100000\"}]}]}";
            // NOPEUSDT has no entry in the reply and gets no lines, and each listed symbol writes
            // three lines, with 0.00001 coming out as 1E-05. Pair 3's sizes sit at zero-based slot
            // 2.
            Program.GetLimits();
            Assert.Equal(new[] { "BTCUSDT", "0.01", "1E-05", "ETHUSDT", "0.1", "0.001" }, File.ReadAllLines("limits.txt"));
            Assert.Equal(0.001, Program.stepsize.NullBasedArray[2]);
            Assert.Equal(0.1, Program.ticksize.NullBasedArray[2]);
        }

        [Fact]
        public void ParsingPriceTakesEachListedSymbolsPrice()
        {
            Pair(1, "ETHUSDT", 5, 1);
            Pair(2, "NOPEUSDT", 5, 1);
            Program.html = "[{\"symbol\":\"BTCUSDT\",\"price\":\"43000.12000000\"},{\"symbol\":\"ETHUSDT\",\"price\":\"2301.55000000\"}]";
            Program.ParsingPrice();
            // The newest price sits in slot 0 of pair 1's history, with its symbol beside it in
            // simbol; pair 2, absent from the reply, keeps the 5 that Pair wrote.
            Assert.Equal(2301.55, Program.price[1].NullBasedArray[0]);
            Assert.Equal("ETHUSDT", Program.simbol[1].NullBasedArray[0]);
            Assert.Equal(5, Program.price[2].NullBasedArray[0]);
        }

        [Fact]
        public void BuyRoundsTheQuantityDownToTheStepAndSellTakesTheFee()
        {
            Pair(1, "ETHUSDT", 3, 0.1);
            // 100 dollars at price 3 is 33.33, rounded down to the step 0.1 as 33.3, which costs
            // 99.9 and leaves 900.1; the 273-slot buy array is read at the pair index 1.
            Program.BuyNow(1);
            Assert.Equal(33.3, Program.buy.NullBasedArray[1], 9);
            Assert.Equal(900.1, Program.balance, 9);
            Program.price[1].NullBasedArray[0] = 4;
            // Selling 33.3 at 4 yields 133.2 times the fee factor 0.998, 132.9336, so the balance
            // reaches 1033.0336 and the profit over the 99.9 paid is 33.0336.
            Program.SellNow(1);
            Assert.Equal(new double[] { 0, 1, 1033.0336, 33.0336 }, new[] { Program.buy.NullBasedArray[1], Program.orders, System.Math.Round(Program.balance, 9), System.Math.Round(Program.profitsum, 9) });
        }

        /// <summary>
        /// With both thresholds at 1, a 5 % rise buys only in AUTO and not with a balance of 50,
        /// under the BUY_amount of 100. A 5 % fall sells a held pair only in AUTO, and no move
        /// keeps it.
        /// </summary>
        [Theory]
        [InlineData(5, "AUTO", 1000, false, true)]
        [InlineData(5, "MANUAL", 1000, false, false)]
        [InlineData(5, "AUTO", 50, false, false)]
        [InlineData(-5, "AUTO", 1000, true, false)]
        [InlineData(-5, "MANUAL", 1000, true, true)]
        [InlineData(0, "AUTO", 1000, true, true)]
        public void AreaTradesOnThresholdsWhenSetToAuto(double move, string mode, double balance, bool held, bool heldAfter)
        {
            Pair(1, "ETHUSDT", 100, 0.01);
            Program.setBUY = Program.setSELL = mode;
            Program.balance = balance;
            Program.buy.NullBasedArray[1] = held ? 1 : 0;
            Program.buyPrice.NullBasedArray[1] = 100;
            Program.CurrentIndex = 1;
            Program.perc_price = move;
            Program.Area();
            Assert.Equal(heldAfter, Program.buy.NullBasedArray[1] > 0);
        }

        [Fact]
        public void AreaDrawsTheTileInItsRowColouredByTheMoveWithItsChart()
        {
            // Index 18 is row 1, column 1: the tile spans (82,44) to (162,86).
            Pair(18, "ETHUSDT", 100, 0.01);
            Program.CurrentIndex = 18;
            Program.ColumnIndex = 1;
            Program.perc_price = -5;
            Program.Area();
            // The -5 move fills the tile dark red at (84, 65), its top edge at y 44 is DarkRed,
            // and (150, 82) near its bottom holds the chart colour.
            Assert.Equal(Color.FromArgb(80, 20, 20).ToArgb(), Pixel(84, 65));
            Assert.Equal(Color.DarkRed.ToArgb(), Pixel(122, 44));
            Assert.Equal(Color.FromArgb(100, 100, 180).ToArgb(), Pixel(150, 82));

            // A symbol the exchange lacks keeps price 0: its flat chart still lies in its tile.
            Pair(19, "NOPEUSDT", 0, 0);
            Program.CurrentIndex = 19;
            Program.ColumnIndex = 2;
            Program.perc_price = double.NaN;
            Program.Area();
            Assert.Equal(Color.FromArgb(100, 100, 180).ToArgb(), Pixel(200, 82));
        }

        [Fact]
        public void PercentLabelShowsBeyondHalfTheThresholdOrWhileHeld()
        {
            Pair(1, "ETHUSDT", 100, 0.01);
            Program.CurrentIndex = 1;
            Program.ColumnIndex = 0;
            // With perc_UP at 1, 0.4 stays under half of it and shows no lime label while 0.6
            // shows one; a -0.6 fall shows no lime.
            Assert.Equal(new[] { false, true, false }, new[] { Label(0.4, Color.Lime), Label(0.6, Color.Lime), Label(-0.6, Color.Lime) });
            Program.buy.NullBasedArray[1] = 1;
            Program.buyPrice.NullBasedArray[1] = 110;
            // Held at 110 with the price at 100, a red label appears although the move is 0.
            Assert.True(Label(0, Color.FromArgb(255, 50, 50)));
        }

        /// <summary>
        /// Draws the tile at column 0, adds the percent label, and looks for the exact colour in
        /// the area x 4 to 39, y 14 to 27.
        /// </summary>
        private static bool Label(double move, Color colour)
        {
            Program.perc_price = move;
            Program.Area();
            Program.IF_percent();
            for (int x = 4; x < 40; x++)
                for (int y = 14; y < 28; y++)
                    if (Pixel(x, y) == colour.ToArgb()) return true;
            return false;
        }
    }
}
