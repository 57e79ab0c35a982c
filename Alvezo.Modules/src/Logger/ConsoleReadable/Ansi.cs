/*
 * Static properties returning ANSI SGR escape strings for console colours. The Dark names are the
 * plain foreground codes 30–37, and the unprefixed names put the bold code 1 in front of the same
 * colour. The B names set the background with codes 40–47, and BDefault (49) clears it. Default
 * resets the foreground (39) and returns to normal intensity (22), so it also undoes the bold
 * prefix.
 */
namespace Alvezo.Modules.Logger.ConsoleReadable;
/// <summary>
/// Contains Ansi escape sequences for text formatting and coloring.
/// </summary>
public static class Ansi
{
    public static string Default => "\x1B[39m\x1B[22m";

    public static string DarkBlack => "\x1B[30m";

    public static string DarkRed => "\x1B[31m";

    public static string DarkGreen => "\x1B[32m";

    public static string DarkYellow => "\x1B[33m";

    public static string DarkBlue => "\x1B[34m";

    public static string DarkMagenta => "\x1B[35m";

    public static string DarkCyan => "\x1B[36m";

    /// <summary>
    /// Code 37; AnsiEscapeCodes uses it for ConsoleColor.Gray.
    /// </summary>
    public static string DarkGray => "\x1B[37m";

    /// <summary>
    /// Bold plus code 30; the ConsoleColor mapping maps Black to DarkBlack, not to this.
    /// </summary>
    public static string Black => "\x1B[1m\x1B[30m";

    public static string Red => "\x1B[1m\x1B[31m";

    public static string Green => "\x1B[1m\x1B[32m";

    public static string Yellow => "\x1B[1m\x1B[33m";

    public static string Blue => "\x1B[1m\x1B[34m";

    public static string Magenta => "\x1B[1m\x1B[35m";

    public static string Cyan => "\x1B[1m\x1B[36m";

    public static string White => "\x1B[1m\x1B[37m";

    public static string BBlack => "\x1B[40m";

    public static string BRed => "\x1B[41m";

    public static string BGreen => "\x1B[42m";

    public static string BYellow => "\x1B[43m";

    public static string BBlue => "\x1B[44m";

    public static string BMagenta => "\x1B[45m";

    public static string BCyan => "\x1B[46m";

    public static string BGray => "\x1B[47m";

    public static string BDefault => "\x1B[49m";
}
