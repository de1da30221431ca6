namespace GraphABC
{
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;
using Impl = GraphABC_implementation______.GraphABC_implementation______;

public delegate void MouseDownHandler(int x, int y, int mousebutton);
public delegate void PanelHideCallback();
public delegate void PanelHideKeyCallback();

/// <summary>
/// The graphics window. It runs on a thread of its own; drawing goes into the buffer, and the
/// window repaints the part drawn from it.
/// </summary>
public static class GraphABC
{
    /// <summary>Called with button 1 for the left mouse button and 2 for the right.</summary>
    public static MouseDownHandler OnMouseDown;

    public static Form MainForm()
    {
        return Impl._MainForm;
    }

    public static GraphABCWindow Window()
    {
        return Impl._Window;
    }

    /// <summary>
    /// Starts the window's thread and returns once the window is built. The thread serves the
    /// caller's, so it does not keep the process alive on its own.
    /// </summary>
    public static void InitGraphABC()
    {
        Impl.MainFormThread = new Thread(Impl.InitForm0);
        Impl.MainFormThread.SetApartmentState(ApartmentState.STA);
        Impl.MainFormThread.IsBackground = true;
        Impl.MainFormThread.Start();
        // The window changes that follow are run on the window's thread, which needs its handle.
        while (!Impl.StartIsComplete || !MainForm().IsHandleCreated) Thread.Sleep(10);
    }

    public static int ScreenWidth()
    {
        return Screen.PrimaryScreen.Bounds.Width;
    }

    public static int ScreenHeight()
    {
        return Screen.PrimaryScreen.Bounds.Height;
    }

    public static int TextHeight(string s)
    {
        using (Font font = Impl._Font.NETFont())
            lock (Impl.graphControl) return (int)Math.Ceiling(Impl.bufferGraphics.MeasureString(s, font).Height);
    }

    /// <summary>Runs a change of the window on the window's thread.</summary>
    private static void OnWindowThread(MethodInvoker change)
    {
        MainForm().Invoke(change);
    }

    public static void SetWindowSize(int w, int h)
    {
        OnWindowThread(() => Impl.ChangeFormClientSize(w, h));
    }

    public static void SetWindowPos(int l, int t)
    {
        OnWindowThread(() => Impl.ChangeFormPos(l, t));
    }

    public static void SetWindowIsFixedSize(bool b)
    {
        OnWindowThread(() =>
        {
            Impl.SetMaximizeBoxInternal(!b);
            Impl.SetBorderStyleInternal(b ? FormBorderStyle.FixedSingle : FormBorderStyle.Sizable);
        });
    }

    public static void SetWindowCaption(string s)
    {
        OnWindowThread(() => Impl.ChangeFormTitle(s));
    }

    /// <summary>Draws into the buffer, kept apart from a repaint, and has the window show it.</summary>
    private static void Draw(Action<Graphics> draw)
    {
        lock (Impl.graphControl) draw(Impl.bufferGraphics);
        Impl.graphControl.Invalidate();
    }

    public static void ClearWindow(Color c)
    {
        using (var brush = new SolidBrush(c))
            Draw(g => g.FillRectangle(brush, 0, 0, Impl.bufferBitmap.Width, Impl.bufferBitmap.Height));
    }

    public static void SetPenColor(Color c)
    {
        Impl._Pen.NETPen.Color = c;
    }

    public static void SetBrushColor(Color c)
    {
        Impl._Brush.NETBrush.Color = c;
    }

    public static void SetFontSize(int size)
    {
        Impl._Font.Size = size;
    }

    public static void SetFontStyle(FontStyleType fs)
    {
        // FontStyleType has the bits of System.Drawing.FontStyle: bold 1, italic 2, underline 4.
        Impl._Font.Style = (FontStyle)fs;
    }

    public static void SetFontColor(Color c)
    {
        GraphABCHelper.GraphABCHelper._CurrentTextBrush.Color = c;
    }

    public static Color RGB(int r, int g, int b)
    {
        return Color.FromArgb(r, g, b);
    }

    public static void MoveTo(int x, int y)
    {
        Impl.x_coord = x;
        Impl.y_coord = y;
    }

    /// <summary>Draws a line in colour c from the current point, which then moves to (x, y).</summary>
    public static void LineTo(int x, int y, Color c)
    {
        int x0 = Impl.x_coord, y0 = Impl.y_coord;
        Pen pen = GraphABCHelper.GraphABCHelper._ColorLinePen;
        Draw(g =>
        {
            pen.Color = c;
            g.DrawLine(pen, x0, y0, x, y);
        });
        MoveTo(x, y);
    }

    /// <summary>The outline of the rectangle from (x1, y1) to (x2, y2) with corners w by h.</summary>
    private static GraphicsPath RoundRectPath(int x1, int y1, int x2, int y2, int w, int h)
    {
        var path = new GraphicsPath();
        path.AddArc(x1, y1, w, h, 180, 90);
        path.AddArc(x2 - w, y1, w, h, 270, 90);
        path.AddArc(x2 - w, y2 - h, w, h, 0, 90);
        path.AddArc(x1, y2 - h, w, h, 90, 90);
        path.CloseFigure();
        return path;
    }

    /// <summary>Fills the rounded rectangle with the brush and outlines it with the pen.</summary>
    public static void RoundRect(int x1, int y1, int x2, int y2, int w, int h)
    {
        using (GraphicsPath path = RoundRectPath(x1, y1, x2, y2, w, h))
            Draw(g =>
            {
                g.FillPath(Impl._Brush.NETBrush, path);
                g.DrawPath(Impl._Pen.NETPen, path);
            });
    }

    public static void DrawRoundRect(int x1, int y1, int x2, int y2, int w, int h)
    {
        using (GraphicsPath path = RoundRectPath(x1, y1, x2, y2, w, h))
            Draw(g => g.DrawPath(Impl._Pen.NETPen, path));
    }

    /// <summary>Writes s in the current font and colour on a background of the brush's colour.</summary>
    public static void TextOut(int x, int y, string s)
    {
        using (Font font = Impl._Font.NETFont())
            Draw(g =>
            {
                SizeF size = g.MeasureString(s, font);
                g.FillRectangle(Impl._Brush.NETBrush, x, y, size.Width, size.Height);
                g.DrawString(s, font, GraphABCHelper.GraphABCHelper._CurrentTextBrush, x, y);
            });
    }
}

public class GraphABCWindow
{
    /// <summary>The height of the drawing area.</summary>
    public int Height
    {
        get { return Impl.graphControl.Height; }
    }
}

public class GraphABCPen
{
    public Pen NETPen = new Pen(Color.Black);
}

public class GraphABCBrush
{
    public SolidBrush NETBrush = new SolidBrush(Color.White);
}

public class GraphABCFont
{
    public float Size = 10;
    public FontStyle Style = FontStyle.Regular;

    public Font NETFont()
    {
        return new Font("Arial", Size, Style);
    }
}

/// <summary>
/// The drawing surface: it shows the buffer, reports mouse presses to GraphABC.OnMouseDown, and
/// ends the program when its window closes.
/// </summary>
public class ABCControl : Control
{
    public ABCControl(int w, int h)
    {
        Size = new Size(w, h);
        Dock = DockStyle.Fill;
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        lock (this) e.Graphics.DrawImage(Impl.bufferBitmap, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        MouseDownHandler handler = GraphABC.OnMouseDown;
        int button = e.Button == MouseButtons.Left ? 1 : e.Button == MouseButtons.Right ? 2 : 0;
        if (handler != null && button != 0) handler(e.X, e.Y, button);
    }

    /// <summary>The program's own thread never ends, so closing the window ends the process.</summary>
    public void OnClosing(object sender, FormClosingEventArgs e)
    {
        Environment.Exit(0);
    }
}
}

namespace GraphABCHelper
{
using System.Drawing;

public static class GraphABCHelper
{
    public static SolidBrush _CurrentTextBrush;
    public static Pen _ColorLinePen;
}
}

namespace GraphABCHelper_implementation______
{
public class GraphABCHelper_implementation______
{
    /// <summary>The module's initialiser: InitForm sets the helper's brush and pen.</summary>
    public static void RunModuleInit()
    {
    }
}
}
