/*
 * Static ANSI SGR codes that switch text attributes on and off. ResetAll clears every attribute
 * and colour, while each specific reset undoes one attribute. ResetBold and ResetDim share code
 * 22, so either one ends both bold and dim.
 */
namespace Alvezo.Modules.Logger.ConsoleReadable;
/// <summary>
/// Contains Ansi escape sequences for text formatting and coloring.
/// </summary>
public static class AnsiFmt
{
    public static string Bold => "\x1B[1m";

    public static string Dim => "\x1B[2m";

    public static string Italic => "\x1B[3m";

    public static string Underline => "\x1B[4m";

    public static string Blink => "\x1B[5m";

    public static string BlinkFast => "\x1B[6m";

    public static string Reverse => "\x1B[7m";

    public static string Hidden => "\x1B[8m";

    public static string Strikethrough => "\x1B[9m";

    public static string ResetAll => "\x1B[0m";

    public static string ResetBold => "\x1B[22m";

    public static string ResetDim => "\x1B[22m";

    public static string ResetItalic => "\x1B[23m";

    public static string ResetUnderline => "\x1B[24m";

    public static string ResetBlink => "\x1B[25m";

    public static string ResetReverse => "\x1B[27m";

    public static string ResetHidden => "\x1B[28m";

    public static string ResetStrikethrough => "\x1B[29m";
}
