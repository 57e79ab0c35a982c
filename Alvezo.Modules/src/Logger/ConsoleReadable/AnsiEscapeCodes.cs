/*
 * Translates ConsoleColor values into Ansi escape strings, so a formatter can colour text written
 * to a plain TextWriter. Foreground covers the dark and the bright colours, but background covers
 * only the eight dark ones. Any value with no mapping falls back to the default reset string. This
 * includes ConsoleColor.DarkGray for the foreground, every bright colour for the background, and
 * out-of-range values such as (ConsoleColor)(-1).
 */
namespace Alvezo.Modules.Logger.ConsoleReadable;

using System;

/// <summary>
/// Contains Ansi escape sequences for text formatting and coloring.
/// </summary>
public static class AnsiEscapeCodes
{
    /// <summary>
    /// Same sequence as Ansi.Default, resetting colour and bold together.
    /// </summary>
    public static string DefaultForegroundColor => "\x1B[39m\x1B[22m";

    /// <summary>
    /// Example: ConsoleColor.Red gives Ansi.Red, which has the bold prefix, while DarkRed gives the
    /// plain code 31.
    /// </summary>
    public static string GetForegroundAnsiCode(ConsoleColor color) => color switch
    {
        ConsoleColor.Black => Ansi.DarkBlack,
        ConsoleColor.DarkRed => Ansi.DarkRed,
        ConsoleColor.DarkGreen => Ansi.DarkGreen,
        ConsoleColor.DarkYellow => Ansi.DarkYellow,
        ConsoleColor.DarkBlue => Ansi.DarkBlue,
        ConsoleColor.DarkMagenta => Ansi.DarkMagenta,
        ConsoleColor.DarkCyan => Ansi.DarkCyan,
        ConsoleColor.Gray => Ansi.DarkGray,
        ConsoleColor.Red => Ansi.Red,
        ConsoleColor.Green => Ansi.Green,
        ConsoleColor.Yellow => Ansi.Yellow,
        ConsoleColor.Blue => Ansi.Blue,
        ConsoleColor.Magenta => Ansi.Magenta,
        ConsoleColor.Cyan => Ansi.Cyan,
        ConsoleColor.White => Ansi.White,
        _ => DefaultForegroundColor // default foreground color
    };

    public static string DefaultBackgroundColor => "\x1B[49m";

    /// <summary>
    /// Example: ConsoleColor.Red is not listed, so it yields the default background, meaning no
    /// background colour.
    /// </summary>
    public static string GetBackgroundAnsiCode(ConsoleColor color) => color switch
    {
        ConsoleColor.Black => Ansi.BBlack,
        ConsoleColor.DarkRed => Ansi.BRed,
        ConsoleColor.DarkGreen => Ansi.BGreen,
        ConsoleColor.DarkYellow => Ansi.BYellow,
        ConsoleColor.DarkBlue => Ansi.BBlue,
        ConsoleColor.DarkMagenta => Ansi.BMagenta,
        ConsoleColor.DarkCyan => Ansi.BCyan,
        ConsoleColor.Gray => Ansi.BGray,
        _ => DefaultBackgroundColor
    };
}
