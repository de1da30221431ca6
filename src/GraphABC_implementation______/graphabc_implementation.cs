/*
 * Runs a windowed monitor of exchange trading pairs on top of a small graphics module. The
 * graphics part builds a form with a drawing control, a screen-sized back buffer and a hidden
 * input panel; its Enter button or Return key stores a line in readbuffer and resumes MainThread.
 * The terminal part polls the exchange's HTTP API, keeps a 70-sample price history per pair, draws
 * one tile per pair and keeps a local balance that BuyNow and SellNow change without sending any
 * request. The shared static tables price, buy, buyPrice and startPrice are indexed by the 1-based
 * pair number, while ind, the tile corners and the limits use that number minus one.
 */
namespace GraphABC_implementation______ 
{
using System;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Runtime;
using GraphABC;



[ModuleMarker]public class GraphABC_implementation______
{
/// <summary>
/// Set by __InitModule to the thread that initialised the module; both Enter handlers resume it
/// after filling readbuffer.
/// </summary>
public static Thread MainThread;
/// <summary>
/// Holds the last submitted input line with Environment.NewLine appended; each submission replaces
/// it.
/// </summary>
public static String readbuffer = "";
public static GraphABCWindow _Window = new GraphABCWindow();
public static Form _MainForm;
public static ABCControl _GraphABCControl;
public static GraphABCPen _Pen = new GraphABCPen();
public static GraphABCBrush _Brush = new GraphABCBrush();
public static GraphABCFont _Font = new GraphABCFont();

/// <summary>
/// Refers to the same bitmap as bufferBitmap once InitBMP has run.
/// </summary>
public static Bitmap __buffer;
public static Bitmap bufferBitmap;
public static Graphics mainGraphics;
public static Graphics bufferGraphics;

public static ABCControl graphControl;
public static TextBox InputBox;
public static Panel IOPanel;
public static Button EnterButton;
      
public static SolidBrush CurrentSolidBrush;
	
public static HatchBrush CurrentHatchBrush;
	
public static LinearGradientBrush CurrentGradientBrush;
	
public static SolidBrush PixelBrush;
public static int x_coord = 0,y_coord = 0;
public static bool NotLockDrawing;
      
/// <summary>
/// Set in InitForm0 after InitForm finishes and before the message loop starts.
/// </summary>
public static bool StartIsComplete = false;
      
public static Thread MainFormThread;
            
/// <summary>
/// ResizeHelper follows so that mainGraphics is rebuilt after the form changes size.
/// </summary>
public static void ChangeFormClientSize(int w,int h)
{
  GraphABC.MainForm().ClientSize = new System.Drawing.Size(w,h);
  ResizeHelper();
}
      
public static void ResizeHelper()
{
  // The Graphics made from a window handle is replaced, and the old one disposed, after a resize.
  // The transform and smoothing mode are carried over, and the lock keeps other users of
  // graphControl out while the object is swapped.
  Monitor.Enter(graphControl);
  System.Drawing.Drawing2D.SmoothingMode sm = mainGraphics.SmoothingMode;
  Matrix t = mainGraphics.Transform;
  mainGraphics.Dispose();
  mainGraphics = System.Drawing.Graphics.FromHwnd(GraphABC_implementation______.graphControl.Handle);
  mainGraphics.Transform = t;
  mainGraphics.SmoothingMode = sm;
  Monitor.Exit(graphControl);
}
      
public static void ChangeFormPos(int l,int t)
{
  GraphABC.MainForm().Left = l;
  GraphABC.MainForm().Top = t;
}
      
public static void SetMaximizeBoxInternal(bool b)
{
  GraphABC.MainForm().MaximizeBox = b;
}
      
public static void SetBorderStyleInternal(FormBorderStyle st)
{
  GraphABC.MainForm().FormBorderStyle = st;
}
      
public static void ChangeFormTitle(String s)
{
  GraphABC.MainForm().Text = s;
}
public static void RunModuleInit()
{
    __InitModule();
}
/// <summary>
/// MainThread is recorded before InitGraphABC runs, so the Enter handlers later resume the thread
/// that initialised the module.
/// </summary>
public static void __InitModule()
{
    MainThread = System.Threading.Thread.CurrentThread;
    GraphABC.InitGraphABC();
}
	
/// <summary>
/// InitForm must finish before StartIsComplete is set; Application.Run then blocks this thread and
/// handles the main form's messages until it closes.
/// </summary>
public static void InitForm0()
{
  InitForm();
  StartIsComplete = true;
  Application.Run(GraphABC.MainForm());
}

/// <summary>
/// mainGraphics is taken from the control's handle before InitBMP runs, because the buffer bitmap
/// is created from mainGraphics.
/// </summary>
public static void InitForm()
{
  GraphABCHelper.GraphABCHelper._CurrentTextBrush = new SolidBrush(Color.Black);
  GraphABCHelper.GraphABCHelper._ColorLinePen = new Pen(Color.Black);
  graphControl = new ABCControl(640,480);
  _MainForm = new Form();
  _MainForm.Text = "GraphABC.NET";
  _MainForm.ClientSize = new Size(640,480);
  _MainForm.BackColor = Color.White;
  _MainForm.Controls.Add(graphControl);
  _MainForm.StartPosition = FormStartPosition.CenterScreen;
  _MainForm.FormClosing += new System.Windows.Forms.FormClosingEventHandler(graphControl.OnClosing);

  IOPanel = new Panel();
  IOPanel.Dock = DockStyle.Bottom;
  InputBox = new TextBox();
  InputBox.Dock = DockStyle.Fill;
  InputBox.Top = 480;
  EnterButton = new Button();
  EnterButton.Text = "Ввести";
  EnterButton.Dock = DockStyle.Right;
  EnterButton.Click += new EventHandler(EnterButtonClick);
  // The panel starts hidden and is shown only by SetIOPanelVisible; its height is that of one text
  // box.
  IOPanel.Visible = false;
  IOPanel.Size = new Size(640,InputBox.Height);
  IOPanel.Controls.Add(InputBox);
  IOPanel.Controls.Add(EnterButton);
  // KeyPreview lets the form see the Return key before the focused text box does, so
  // ReadlnTextBoxKeyDown can submit the input.
  _MainForm.KeyPreview = true;
  _MainForm.KeyDown += new KeyEventHandler(ReadlnTextBoxKeyDown);
  _MainForm.Controls.Add(IOPanel);
  mainGraphics = Graphics.FromHwnd(graphControl.Handle);
  InitBMP();	
}
public static void EnterButtonClick(object Sender, EventArgs e)
{
    // Clicks are ignored while no input is requested.
    if (!IOPanel.Visible) return;
    readbuffer = InputBox.Text+Environment.NewLine;
    // The panel is hidden through Invoke, on the thread that owns it, before the waiting thread is
    // resumed.
    IOPanel.Invoke (new PanelHideCallback(SetIOPanelInVisible));
    MainThread.Resume();
}
public static void SetIOPanelInVisible()
{
    IOPanel.Visible = false;
    GraphABC.MainForm().ActiveControl = graphControl;
    // This undoes the height that SetIOPanelVisible added, so the drawing area keeps its size.
    GraphABC.MainForm().Height -= InputBox.Height;
}
public static void ReadlnTextBoxKeyDown(object Sender, KeyEventArgs e)
{
    // Same submit path as EnterButtonClick, but taken only for the Return key.
    if (!IOPanel.Visible) return;
    if (e.KeyCode.Equals(Keys.Return))
    {
        readbuffer = InputBox.Text+Environment.NewLine;
        IOPanel.Invoke(new PanelHideKeyCallback(SetIOPanelInVisible));
        MainThread.Resume();
        // Suppressing the key press keeps the Return from reaching the text box.
        e.SuppressKeyPress = true;
    }
}
/// <summary>
/// The buffer is sized to the whole screen rather than the window, so a larger window needs no new
/// bitmap. It is filled white to match the form.
/// </summary>
public static void InitBMP()
{
	int maxx = GraphABC.ScreenWidth();
	int maxy = GraphABC.ScreenHeight();
	bufferBitmap = new Bitmap(maxx,maxy,mainGraphics);
	bufferGraphics = Graphics.FromImage(bufferBitmap);
	__buffer = bufferBitmap;
  bufferGraphics.FillRectangle(Brushes.White,0,0,maxx,maxy);
}
public static void EmptyHook()
{
}
public static Point writecoords = new Point(1,1);
/// <summary>
/// Returns to column 1 and steps down one text height less a pixel. With a TextHeight of 16, Y goes
/// 1, 16, 31 and so on, and wraps to 1 once it passes the window height.
/// </summary>
public static void NextLine()
{
  writecoords.X = 1;
  writecoords.Y += GraphABC.TextHeight("a") - 1;
  if (writecoords.Y > GraphABC.Window().Height) writecoords.Y = 1;
}
/// <summary>
/// The form grows by the text box height so the panel does not cover the drawing area, and the
/// cleared input box takes the focus.
/// </summary>
public static void SetIOPanelVisible()
{
    InputBox.Text = "";
    IOPanel.Visible = true;
    GraphABC.MainForm().Height += InputBox.Height;
    GraphABC.MainForm().ActiveControl = InputBox;
}
public static StringFormat textFormat;
public static bool firstcall = true;
}

public class ModuleMarkerAttribute: Attribute
{ 
}
}

namespace MultiTerminal
{
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using System.IO;
using System.Drawing;
using System.Numerics;


[TerminalMarker]public partial class MultiTerminal
{
/// <summary>
/// Holds the last body returned by AskApi; GetLimits and ParsingPrice read it by substring search.
/// </summary>
public static String html;
public static SymbolTable simbol;
public static PriceTable price;
/// <summary>
/// Percent difference between the current pair's price and the mean of its previous ten samples.
/// </summary>
public static double perc_price;
/// <summary>
/// GetIndex only increments it, so reading the symbol file twice appends to the list.
/// </summary>
public static int i_max;
public static PABCSystem.Text InputFile;
public static PABCSystem.Text flog;
public static PABCSystem.Text fact;
public static PABCSystem.Text fconf;
public static PABCSystem.Text flim;
/// <summary>
/// balance falls on each buy and rises on each sell; startbalance keeps the configured value for
/// the profit percentage; active is rebuilt each pass as holdings plus balance.
/// </summary>
public static double profit, sred_price, balance, startbalance, active;
/// <summary>
/// Counts passes of the RunTerminal loop; zero means no prices have been fetched yet.
/// </summary>
public static int start1;
/// <summary>
/// With AUTO set, a pair rising above perc_UP is bought, and a held pair falling below minus
/// perc_DOWN is sold.
/// </summary>
public static double perc_UP;
public static int time_out;
public static int BUY_amount;
/// <summary>
/// After GetConfig this holds the multiplier applied to sale proceeds, not the raw config value.
/// </summary>
public static double fee;
public static int orders;
public static double profitsum;
public static string profitsumstr, persprofit;
public static double perc_DOWN;
public static int CurrentIndex, ColumnIndex;
public static string setBUY, setSELL;
public static int steppos;
public static int tickpos;
public static int kavpos;
public static bool IsInitialized;




// PROCEDURES ===========================================================
public static void AskApi(string url, string askmetod, ref string answerstr)
{
// Sends a synchronous request and blocks until the whole body is read as UTF-8; answerstr is set
// only after the read completes.
HttpWebRequest MyHttpWebRequest = (HttpWebRequest)WebRequest.Create(url );
MyHttpWebRequest.Method = askmetod;
WebResponse mResponse = MyHttpWebRequest.GetResponse();
StreamReader mLoader = new StreamReader(mResponse.GetResponseStream(), Encoding.UTF8);
answerstr = mLoader.ReadToEnd();
mLoader.Close();
mResponse.Close();
}



// PROCEDURES ===========================================================
public static void GetLimits()
{
// Rewrites limits.txt from the exchangeInfo text in html. Pairs not found in it are skipped and
// their limits are left unchanged.
PABCSystem.PABCSystem.Assign(flim, "limits.txt");
PABCSystem.PABCSystem.Rewrite(flim);
for (int i=1; i <= i_max; i++)
{
// Pos returns 0 when the quoted symbol is absent; the leading quote makes the match begin at the
// start of a symbol.
if (PABCSystem.PABCSystem.Pos("\"" + (ind.NullBasedArray[i-1]), html, 1) != 0)
{
// Both searches start at the symbol's position, so they find the first tickSize and stepSize that
// follow it.
tickpos = PABCSystem.PABCSystem.Pos("tickSize", html, PABCSystem.PABCSystem.Pos("\"" + (ind.NullBasedArray[i-1]), html, 1));
steppos = PABCSystem.PABCSystem.Pos("stepSize", html, PABCSystem.PABCSystem.Pos("\"" + (ind.NullBasedArray[i-1]), html, 1));
kavpos = PABCSystem.PABCSystem.Pos("}", html, steppos);
// The offset 11 skips the eight letters of the key and the three characters after them, so the
// copy starts at the value. The tick value is a fixed 10 characters.
ticksize.NullBasedArray[i-1] = (PABCSystem.PABCSystem.StrToFloat(PABCSystem.PABCSystem.Copy(html, tickpos+11, 10)));
// The step value ends two characters before the next brace. With stepSize at 100 and the brace at
// 126, the copy starts at 111 and takes 126-100-12 = 14 characters, ending at 124.
stepsize.NullBasedArray[i-1] = (PABCSystem.PABCSystem.StrToFloat(PABCSystem.PABCSystem.Copy(html, steppos+11, kavpos-steppos-12)));
PABCSystem.PABCSystem.Writeln(flim, (ind.NullBasedArray[i-1]));
PABCSystem.PABCSystem.Writeln(flim, (ticksize.NullBasedArray[i-1]));
PABCSystem.PABCSystem.Writeln(flim, (stepsize.NullBasedArray[i-1]));

}
}
PABCSystem.PABCSystem.Close(flim);
}



// PROCEDURES ===========================================================
public static void BuyNow(int i)
{
// Buys the largest whole number of steps that BUY_amount covers at the current price.
GraphABC.GraphABC.SetPenColor(Color.Yellow);
GraphABC.GraphABC.DrawRoundRect(x1.NullBasedArray[i-1], y1.NullBasedArray[i-1], x2.NullBasedArray[i-1], y2.NullBasedArray[i-1], 10, 10);
// With BUY_amount 20, price 3 and stepsize 0.1: 20/3/0.1 = 66.67, truncated to 66, times 0.1 gives
// 6.6 units, and the balance falls by 19.8.
buy.NullBasedArray[i] = PABCSystem.PABCSystem.Trunc((BUY_amount / price[i].NullBasedArray[0] / (stepsize.NullBasedArray[i-1]))) * (stepsize.NullBasedArray[i-1]);
buyPrice.NullBasedArray[i] = price[i].NullBasedArray[0];
balance = balance - buy.NullBasedArray[i] * price[i].NullBasedArray[0];
}



// PROCEDURES ===========================================================
public static void SellNow(int i)
{
GraphABC.GraphABC.SetPenColor(Color.DarkSlateGray);
GraphABC.GraphABC.DrawRoundRect(x1.NullBasedArray[i-1], y1.NullBasedArray[i-1], x2.NullBasedArray[i-1], y2.NullBasedArray[i-1], 10, 10);
orders = orders+1;
// With fee 0.998, 40 units bought at 0.5 and sold at 0.55 give 0.998*40*0.55 = 21.956, less 20, a
// profit of 1.956.
profit = fee * buy.NullBasedArray[i] * price[i].NullBasedArray[0] - buy.NullBasedArray[i] * buyPrice.NullBasedArray[i];
profitsum = profitsum + profit;
balance = balance + fee * buy.NullBasedArray[i] * price[i].NullBasedArray[0] ;
// A zero buy marks the pair as not held; MouseDown, Area and IF_percent all test buy against zero.
buyPrice.NullBasedArray[i] = 0;
buy.NullBasedArray[i] = 0;
}



// PROCEDURES ===========================================================
public static void Grafik(int i)
{
double u;
var values = new double[70];
for (int i1 = 69; i1 >= 0; --i1) values[i1] = (5.0E07 * price[i].NullBasedArray[i1]);

// A flat history would make Max equal Min. Nudging the oldest value keeps the scale u finite; an
// all-zero history, left by a symbol the exchange lacks, is nudged to 1.
if (values.Max() == values.Min()) values[69]=(values[69] == 0) ? 1 : values[69]*1.0001;
u = 35.0/(PABCSystem.PABCSystem.Sqr(values.Max()*(values.Max()-values.Min()))-values.Min());
// Each sample sits one pixel right of the previous one, from x1+7 for entry 69 to x1+76 for entry
// 0. Heights rise from y2-4, scaled by u.
GraphABC.GraphABC.MoveTo(x1.NullBasedArray[i-1]+7, (int)(PABCSystem.PABCSystem.Round(y2.NullBasedArray[i-1]-4-(PABCSystem.PABCSystem.Sqr(values[69]*(values[69]-values.Min())) * u))));
for (int i1 = 69; i1 >= 0; --i1)
{
GraphABC.GraphABC.LineTo(x1.NullBasedArray[i-1]+7 + (69 - i1), (int)(PABCSystem.PABCSystem.Round(y2.NullBasedArray[i-1]-4-(PABCSystem.PABCSystem.Sqr(values[i1]*(values[i1]-values.Min())) * u))), (GraphABC.GraphABC.RGB(100, 100, 180)));
}
}



// PROCEDURES ===========================================================
public static void MouseDown(int x, int y, int mousebutton)
{
// Button 1 buys an unheld pair or sells a held one; button 2 redraws the tile's inner area and its
// chart.
for (int i=1; i <= i_max; i++)
{
if (PABCSystem.PABCSystem.InSet(x, PABCSystem.PABCSystem.CreateSet((PABCSystem.PABCSystem.CreateDiapason(x1.NullBasedArray[i - 1], x2.NullBasedArray[i - 1])))) && 
PABCSystem.PABCSystem.InSet(y, PABCSystem.PABCSystem.CreateSet((PABCSystem.PABCSystem.CreateDiapason(y1.NullBasedArray[i - 1], y2.NullBasedArray[i - 1])))))
{
if (mousebutton == 1) 
{
if (buy.NullBasedArray[i] == 0)
{
// A buy needs a balance strictly above BUY_amount.
if (balance > BUY_amount){ BuyNow(i);}
}
else{ SellNow(i);}
}
if (mousebutton == 2) 
{
// The fill is inset one pixel so the tile's outline survives.
GraphABC.GraphABC.RoundRect(x1.NullBasedArray[i-1]+1, y1.NullBasedArray[i-1]+1, x2.NullBasedArray[i-1]-1, y2.NullBasedArray[i-1]-1, 10, 10);
Grafik(i);
}

}
}
}



// PROCEDURES ===========================================================
public static void Area()
{
// Tiles run 16 to a row, each 80 by 42 pixels on an 81 by 43 grid. For CurrentIndex 18 the row is
// 1 and the column is 1, so x1 is 82, y1 44, x2 162 and y2 86.
if (PABCSystem.PABCSystem.Frac((CurrentIndex-1) / 16.0) == 0) {ColumnIndex = 0;}

x1.NullBasedArray[CurrentIndex-1] = 1+ColumnIndex*81;

y1.NullBasedArray[CurrentIndex-1] = 1+(int)(PABCSystem.PABCSystem.Trunc((CurrentIndex-1) / 16.0) * 43);

x2.NullBasedArray[CurrentIndex-1] = (81+ColumnIndex*81);

y2.NullBasedArray[CurrentIndex-1] = (43+(int)(PABCSystem.PABCSystem.Trunc((CurrentIndex-1) /16.0) * 43));

if (PABCSystem.PABCSystem.InRangeInternal(perc_price, -perc_DOWN, perc_UP))
{
 if (buy.NullBasedArray[CurrentIndex] > 0) { GraphABC.GraphABC.SetPenColor(Color.Yellow); } 
else{ GraphABC.GraphABC.SetPenColor((GraphABC.GraphABC.RGB(20, 20, 20)));}
 GraphABC.GraphABC.SetBrushColor((GraphABC.GraphABC.RGB(40, 40, 40)));
}

if (perc_price > (perc_UP))
{
if (buy.NullBasedArray[CurrentIndex] > 0) { GraphABC.GraphABC.SetPenColor(Color.Yellow); } 
else
{
// With AUTO set, an unheld pair is bought on this pass and outlined dark green; from the next pass
// on it shows yellow.
if (setBUY == "AUTO") {if (balance > BUY_amount) {BuyNow(CurrentIndex);}}
GraphABC.GraphABC.SetPenColor(Color.DarkGreen); 
}

 GraphABC.GraphABC.SetBrushColor((GraphABC.GraphABC.RGB(10, 70, 10)));
}

if (perc_price < (-perc_DOWN))
{
if (buy.NullBasedArray[CurrentIndex] > 0) 
{
// With AUTO set, a held pair is sold here and keeps the dark slate gray pen that SellNow set.
if (setSELL == "AUTO") { SellNow(CurrentIndex);} else {GraphABC.GraphABC.SetPenColor(Color.Yellow);}
} 

else
{ 
GraphABC.GraphABC.SetPenColor(Color.DarkRed);
}
 GraphABC.GraphABC.SetBrushColor((GraphABC.GraphABC.RGB(80, 20, 20)));
}

// Drawn after any BuyNow or SellNow call, so this outline replaces the one they drew.
GraphABC.GraphABC.RoundRect(x1.NullBasedArray[CurrentIndex-1], y1.NullBasedArray[CurrentIndex-1], x2.NullBasedArray[CurrentIndex-1], y2.NullBasedArray[CurrentIndex-1], 10, 10);

Grafik(CurrentIndex);

GraphABC.GraphABC.SetFontSize(9);
GraphABC.GraphABC.SetFontStyle(GraphABC.FontStyleType.fsBold);
GraphABC.GraphABC.SetFontColor(Color.Lavender);
// The last four characters of the symbol are dropped, so BTCUSDT shows as BTC.
GraphABC.GraphABC.TextOut(x1.NullBasedArray[CurrentIndex-1] + 5, y1.NullBasedArray[CurrentIndex-1] + 1, PABCSystem.PABCSystem.Copy(ind.NullBasedArray[CurrentIndex-1], 1, PABCSystem.PABCSystem.Length(ind.NullBasedArray[CurrentIndex-1])-4));
GraphABC.GraphABC.SetFontColor(Color.DarkSeaGreen);
GraphABC.GraphABC.TextOut(x1.NullBasedArray[CurrentIndex-1] + 5, y1.NullBasedArray[CurrentIndex-1] + 26, PABCSystem.PABCSystem.FloatToStr(price[CurrentIndex].NullBasedArray[0]));
}



// PROCEDURES ===========================================================
public static void TextIfBuy()
{
// Price 0.55 against buyPrice 0.5 gives 1000*0.1 = 100, which is rounded and times 0.1 shows as
// +10 %. It runs only for held pairs, whose buyPrice BuyNow set.
if (price[CurrentIndex].NullBasedArray[0] / (buyPrice.NullBasedArray[CurrentIndex]) - 1 > 0)
{
GraphABC.GraphABC.SetFontColor(Color.Lime);
GraphABC.GraphABC.TextOut(x1.NullBasedArray[CurrentIndex-1] + 3, y1.NullBasedArray[CurrentIndex-1] + 13, 
"+" + PABCSystem.PABCSystem.FloatToStr((0.1 * PABCSystem.PABCSystem.Round((1000 * (price[CurrentIndex].NullBasedArray[0] / buyPrice.NullBasedArray[CurrentIndex] - 1)))))+" %");
}
else
{
GraphABC.GraphABC.SetFontColor(GraphABC.GraphABC.RGB(255, 50, 50));
GraphABC.GraphABC.TextOut(x1.NullBasedArray[CurrentIndex-1] + 3, y1.NullBasedArray[CurrentIndex-1] + 13, "-" + PABCSystem.PABCSystem.FloatToStr(PABCSystem.PABCSystem.Abs((0.1 * PABCSystem.PABCSystem.Round((1000 * (price[CurrentIndex].NullBasedArray[0] / buyPrice.NullBasedArray[CurrentIndex] - 1))))))+" %");
}
}



// PROCEDURES ===========================================================
public static void IF_percent()
{
// Thresholds here are half the trading ones: with perc_UP 2, a rise above 1 % is written in green,
// and a held pair shows its change since purchase instead.
if (perc_price > (perc_UP / 2))
{
GraphABC.GraphABC.SetFontColor(Color.Lime);
if (buy.NullBasedArray[CurrentIndex] == 0)
{GraphABC.GraphABC.TextOut(x1.NullBasedArray[CurrentIndex-1] + 3, y1.NullBasedArray[CurrentIndex-1] + 13, "+" + PABCSystem.PABCSystem.FloatToStr(PABCSystem.PABCSystem.Round(perc_price, 1))+" %");
} 
else 
{ TextIfBuy();}
}

if (perc_price < (-perc_DOWN / 2))
{
GraphABC.GraphABC.SetFontColor(GraphABC.GraphABC.RGB(255, 50, 50));
if (buy.NullBasedArray[CurrentIndex] == 0)
{GraphABC.GraphABC.TextOut(x1.NullBasedArray[CurrentIndex-1] + 3, y1.NullBasedArray[CurrentIndex-1] + 13, PABCSystem.PABCSystem.FloatToStr(PABCSystem.PABCSystem.Round(perc_price, 1))+" %");
} 

else {TextIfBuy();}
}

// In the middle band, only held pairs get a line.
if (PABCSystem.PABCSystem.InRangeInternal(perc_price, -perc_DOWN / 2, perc_UP / 2))
{
if (buy.NullBasedArray[CurrentIndex] > 0) 
{
TextIfBuy();
}
}
}



// PROCEDURES ===========================================================
public static void GetConfig()
{
// Reads perc_UP, the buy mode, perc_DOWN, the sell mode, time_out, BUY_amount, balance and fee in
// that order. The Readln after each number drops the rest of its line.
PABCSystem.PABCSystem.Assign(fconf, "config.cfg");
PABCSystem.PABCSystem.Reset(fconf);
PABCSystem.PABCSystem.Read(fconf, ref perc_UP);
PABCSystem.PABCSystem.Readln(fconf);
PABCSystem.PABCSystem.Readln(fconf, ref setBUY);

PABCSystem.PABCSystem.Read(fconf, ref perc_DOWN);
PABCSystem.PABCSystem.Readln(fconf);
PABCSystem.PABCSystem.Readln(fconf, ref setSELL);

PABCSystem.PABCSystem.Read(fconf, ref time_out);
PABCSystem.PABCSystem.Readln(fconf);

PABCSystem.PABCSystem.Read(fconf, ref BUY_amount);
PABCSystem.PABCSystem.Readln(fconf);

PABCSystem.PABCSystem.Read(fconf, ref balance);
PABCSystem.PABCSystem.Readln(fconf);

PABCSystem.PABCSystem.Read(fconf, ref fee);
PABCSystem.PABCSystem.Readln(fconf);

// A config fee of 0.1 becomes 1 - 0.002 = 0.998, the share of the sale value that SellNow keeps.
fee = 1 - 0.02 * fee;
startbalance = balance;
PABCSystem.PABCSystem.Close(fconf);
}



// PROCEDURES ===========================================================
public static void GetIndex()
{
// Reads one symbol per line into ind until end of file, counting them in i_max.
PABCSystem.PABCSystem.Assign(InputFile, "currency.txt");
PABCSystem.PABCSystem.Reset(InputFile);
while (true)
{
if (PABCSystem.PABCSystem.Eof(InputFile)) break;
i_max = i_max+1;
PABCSystem.PABCSystem.Readln(InputFile, ref ind.NullBasedArray[i_max-1]);
}
PABCSystem.PABCSystem.Close(InputFile);
}



// PROCEDURES ===========================================================
public static void ParsingPrice()
{
// A pair absent from the ticker reply keeps its old value in entry 0.
for (int i=1; i <= i_max; i++)
{
if (PABCSystem.PABCSystem.Pos("\"" + (ind.NullBasedArray[i-1]), html, 1) != 0)
{ 
simbol[i].NullBasedArray[0] = ind.NullBasedArray[i-1];
// The offset 8 skips the five letters of the key and the three characters after them; 10
// characters of the value are parsed.
price[i].NullBasedArray[0] = (PABCSystem.PABCSystem.StrToFloat(PABCSystem.PABCSystem.Copy(html, PABCSystem.PABCSystem.Pos("price", html, PABCSystem.PABCSystem.Pos("\"" + (ind.NullBasedArray[i-1]), html, 1)) + 8, 10)));

}
}
}



/// <summary>
/// After loading config, symbols and limits, loops forever: shift the history, fetch and parse
/// prices, wait, draw every tile and update the caption.
/// </summary>
public static void RunTerminal()
{
GraphABC.GraphABC.SetWindowSize(1298, 734);
GraphABC.GraphABC.SetWindowPos(62, 4);
GraphABC.GraphABC.SetWindowIsFixedSize(true);
GraphABC.GraphABC.ClearWindow(Color.Black);
GraphABC.GraphABC.TextOut(540, 350, "      Loading data from BINANCE ...   ");
GraphABC.GraphABC.SetWindowCaption("MULTITERMINAL.GRAPH.BOT.XXI.BINANCE");

GetConfig();
GetIndex();
AskApi(ApiAddress + "/api/v1/exchangeInfo", "GET", ref html);
GetLimits();
while (true)
{
if (start1 > 0)
{
  // From the second pass on, each history moves one step older before the fetch. Entry 69 is
  // dropped, and entry 0 then receives the new price.
  for (int i_a = 69; i_a >= 1; --i_a) for (int i_idx = 1; i_idx <= i_max; ++i_idx) 
  {
  price[i_idx].NullBasedArray[i_a] = price[i_idx].NullBasedArray[i_a - 1];
  }
}
AskApi(ApiAddress + "/api/v3/ticker/price", "GET", ref html);
ParsingPrice();
if (start1 == 0)
{
// On the first pass the whole history is filled with the first price, so the mean and the chart
// start flat, and startPrice records that price.
for (int i_a = 1; i_a <= 69; ++i_a) for (int i_idx = 1; i_idx <= i_max; ++i_idx) 
{
price[i_idx].NullBasedArray[i_a] = price[i_idx].NullBasedArray[0];
startPrice.NullBasedArray[i_idx] = price[i_idx].NullBasedArray[0];
}
}
start1 = start1+1;
ColumnIndex = 0;
active = 0;
GraphABC.GraphABC.OnMouseDown = new GraphABC.MouseDownHandler(MouseDown);
// time_out is in seconds.
PABCSystem.PABCSystem.Sleep(time_out * 1000);
// The first clear removes the loading message.
if (start1 == 1) GraphABC.GraphABC.ClearWindow(Color.Black);

for (CurrentIndex = 1; CurrentIndex <= i_max; ++CurrentIndex)
{
 // The mean covers entries 1 to 10 and excludes the newest price; a mean of 100 with a price of
 // 102 gives a perc_price of 2.
 sred_price = (price[CurrentIndex].NullBasedArray[1] + price[CurrentIndex].NullBasedArray[2] + price[CurrentIndex].NullBasedArray[3] + price[CurrentIndex].NullBasedArray[4] + price[CurrentIndex].NullBasedArray[5] + price[CurrentIndex].NullBasedArray[6] + price[CurrentIndex].NullBasedArray[7] + price[CurrentIndex].NullBasedArray[8] + price[CurrentIndex].NullBasedArray[9] + price[CurrentIndex].NullBasedArray[10]) / 10;
 perc_price = 100 * (price[CurrentIndex].NullBasedArray[0] / sred_price - 1);
 

 Area();
 // Counted after Area, so a pair that Area has just bought or sold is valued once.
 active = active + buy.NullBasedArray[CurrentIndex] * price[CurrentIndex].NullBasedArray[0];
 IF_percent();
 ColumnIndex = ColumnIndex+1;
}


// Holdings plus balance, rounded to cents: 1234.567 becomes 1234.57.
active = PABCSystem.PABCSystem.Round((active + balance) * 100) / 100.0;
profitsumstr = PABCSystem.PABCSystem.FloatToStr(PABCSystem.PABCSystem.Round(profitsum * 100) / 100.0);
// Profit of 5 on a startbalance of 1000 gives Round(5) times 0.1, shown as 0.5.
persprofit = PABCSystem.PABCSystem.FloatToStr(0.1 * PABCSystem.PABCSystem.Round(1000 * profitsum / startbalance));

GraphABC.GraphABC.SetWindowCaption("MULTITERMINAL.GRAPH.BOT.XXI.BINANCE      ::      " + (PABCSystem.PABCSystem.IntToStr(i_max)) + " pairs to USDT     ::      " + (PABCSystem.PABCSystem.IntToStr(orders)) + "  BUY-SELL completed      ::      " 
+ (PABCSystem.PABCSystem.Chr(931).ToString()) + " profit $: " + profitsumstr + " (" + persprofit + " %)      ::      " + (PABCSystem.PABCSystem.Chr(931).ToString()) + " assets $:  " + (PABCSystem.PABCSystem.FloatToStr(active)) + "      ::      balance: " 
+ PABCSystem.PABCSystem.FloatToStr(PABCSystem.PABCSystem.Round(balance * 100) / 100.0) + " $");

}
}

public static void EnsureInitialized()
{
    if (!IsInitialized)
    {
    // The flag is set before the work, so a call reached during initialisation does nothing.
    IsInitialized = true;
    PABCSystem.PABCSystem.IsConsoleApplication = false;
    PABCSystem.PABCSystem.__CONFIG__.Add("locale","ru");
    PABCSystem.PABCSystem.__CONFIG__.Add("full_locale","ru-RU");
    PABCSystem_implementation______.PABCSystem_implementation______.RunModuleInit();
    PABCExtensions_implementation______.PABCExtensions_implementation______.RunModuleInit();
    GraphABCHelper_implementation______.GraphABCHelper_implementation______.RunModuleInit();
    GraphABC_implementation______.GraphABC_implementation______.RunModuleInit();
    }
}


// initialization =======================================================
public static void InitializeState()
{
// Tables are created only when missing, so a repeat call keeps pair data but resets html, the
// strings and the file variables; i_max and start1 are untouched.
if (x1 == null) x1 = new IntArrayOneBased();
if (y1 == null) y1 = new IntArrayOneBased();
if (x2 == null) x2 = new IntArrayOneBased();
if (y2 == null) y2 = new IntArrayOneBased();
html = "";
if (simbol == null) simbol = new SymbolTable();
if (price == null) price = new PriceTable();
if (startPrice == null) startPrice = new DoubleArrayFixed273();
if (buy == null) buy = new DoubleBufferFixed273();
if (buyPrice == null) buyPrice = new DoubleVectorFixed273();
if (ind == null) ind = new StringArrayOneBased();
PABCSystem.PABCSystem.TextFileInit(ref InputFile);
PABCSystem.PABCSystem.TextFileInit(ref flog);
PABCSystem.PABCSystem.TextFileInit(ref fact);
PABCSystem.PABCSystem.TextFileInit(ref fconf);
PABCSystem.PABCSystem.TextFileInit(ref flim);
profitsumstr = "";
persprofit = "";
setBUY = "";
setSELL = "";
if (ticksize == null) ticksize = new DoubleArrayOneBased();
if (stepsize == null) stepsize = new DoubleSeriesOneBased();
}
}



public class TerminalMarkerAttribute: Attribute
{ 
}
}
namespace GraphABC 
{
    /// <summary>
    /// Bit flags with bold 1, italic 2 and underline 4; each combined member is their OR, so
    /// fsBoldItalicUnderline is 7.
    /// </summary>
    public enum FontStyleType :  int {
        
        fsNormal = 0b0000,
        
        fsBold = 0b0001,
        
        fsItalic = 0b0010,
        
        fsBoldItalic = 0b0011,
        
        fsUnderline = 0b0100,
        
        fsBoldUnderline = 0b0101,
        
        fsItalicUnderline = 0b0110,
        
        fsBoldItalicUnderline = 0b0111,
    }
    
    public enum BrushStyleType :  int {
        
        bsSolid = 0,
        
        bsClear = 1,
        
        bsHatch = 2,
        
        bsGradient = 3,
        
        bsNone = 4,
    }
}
