/*
 * Maps console colours to ANSI escape sequences so debug log text can be coloured in a terminal.
 * The bright colours add a bold code before the matching dark-colour code, and `Reset` clears
 * both.
 */
using System;

namespace Alvezo.Metadata.Utilities;

public class DbgClr {

    /// <summary>
    /// Any colour not listed, such as DarkGray, maps to an empty string, so the text stays
    /// uncoloured instead of failing.
    /// </summary>
    public static string Ansi(ConsoleColor color) =>
        color switch {
            ConsoleColor.Black => "\x1b[30m",
            ConsoleColor.DarkRed => "\x1b[31m",
            ConsoleColor.DarkGreen => "\x1b[32m",
            ConsoleColor.DarkYellow => "\x1b[33m",
            ConsoleColor.DarkBlue => "\x1b[34m",
            ConsoleColor.DarkMagenta => "\x1b[35m",
            ConsoleColor.DarkCyan => "\x1b[36m",
            ConsoleColor.Gray => "\x1b[37m",
            ConsoleColor.Red => "\x1b[1m\x1b[31m",
            ConsoleColor.Green => "\x1b[1m\x1b[32m",
            ConsoleColor.Yellow => "\x1b[1m\x1b[33m",
            ConsoleColor.Blue => "\x1b[1m\x1b[34m",
            ConsoleColor.Magenta => "\x1b[1m\x1b[35m",
            ConsoleColor.Cyan => "\x1b[1m\x1b[36m",
            ConsoleColor.White => "\x1b[1m\x1b[37m",
            _ => ""
        };
    /// <summary>
    /// Append this after coloured text; otherwise the colour and bold stay active for all later
    /// terminal output.
    /// </summary>
    public static string Reset => "\x1b[0m";
    public static string Cyan => Ansi(ConsoleColor.Cyan);
    public static string Yellow => Ansi(ConsoleColor.Yellow);
    public static string Green => Ansi(ConsoleColor.Green);



}
