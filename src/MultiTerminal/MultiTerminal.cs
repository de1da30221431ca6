/*
 * Holds the program's per-pair tables as static fields, and Main runs module start-up, state setup
 * and the terminal loop in that order.
 */
using System;

namespace MultiTerminal
{
public partial class MultiTerminal
{
/// <summary>
/// Tests set and read these static fields directly between calls.
/// </summary>
public static IntArrayOneBased x1, y1, x2, y2;
public static StringArrayOneBased ind;
public static DoubleArrayOneBased ticksize;
public static DoubleSeriesOneBased stepsize;
public static DoubleArrayFixed273 startPrice;
public static DoubleBufferFixed273 buy;
public static DoubleVectorFixed273 buyPrice;
// The exchange's base address; MULTITERMINAL_API points the program at another server.
public static string ApiAddress = Environment.GetEnvironmentVariable("MULTITERMINAL_API") ?? "https://api.binance.com";

public static void Main()
{
EnsureInitialized();
InitializeState();
RunTerminal();
}
}
}
