/*
 * Reduces colours to a small set of named categories. Free-text colour names are normalised
 * through a lookup table. Numeric colours are matched to the nearest reference colour. RGB input,
 * and YCbCr input after conversion to RGB, is matched by the weighted LCh delta E from
 * ColorDeltECalculator; MapYCbCrToColorCategory matches by plain squared distance in YCbCr space
 * instead. The conversion helpers use full-range BT.601 coefficients and clamp every channel to
 * 0..255.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Microsoft.Extensions.Logging;

namespace Alvezo.Metadata.Utilities;

public class YCbCrColorMapper
{
    /// <summary>
    /// Reference set for MapRgbToColorCategory; each name is a possible result, and table order
    /// decides ties, with the later entry winning.
    /// </summary>
    public readonly static (string, Vector3)[] ReferenceColorsRGB =
    [
        ("black", new Vector3( 0f, 0f, 0f)),
        ("white", new Vector3( 255f, 255f, 255f)),
        ("gray", new Vector3( 128f, 128f, 128f)),
        ("red", new Vector3( 255f, 0f, 0f)),
        ("brown", new Vector3( 165f, 42f, 42f)),
        ("green", new Vector3( 0f, 255f, 0f)),
        ("blue", new Vector3( 0f, 0f, 255f)),
        ("purple", new Vector3( 255f, 0f, 255f)),
        ("orange", new Vector3( 255f, 165f, 0f)),
        ("yellow", new Vector3( 255f, 255f, 0f)),
        ("pink", new Vector3( 255f, 192f, 203f))
    ];

    /// <summary>
    /// Reference set for MapYCbCrToColorCategory, with the same names in the same order as the RGB
    /// table and components stored as Y, Cb, Cr; here ties go to the earlier entry.
    /// </summary>
    public readonly static (string, Vector3)[] ReferenceColorsYCbCr =
    [
        ("black", new Vector3( 16f, 128f, 128f)),
        ("white", new Vector3( 235f, 128f, 128f)),
        ("gray", new Vector3( 128f, 128f, 128f)),
        ("red", new Vector3( 76f, 85f, 255f)),
        ("brown", new Vector3( 70f, 109f, 166f)),
        ("green", new Vector3( 145f, 54f, 34f)),
        ("blue", new Vector3( 41f, 240f, 110f)),
        ("purple", new Vector3( 41f, 212f, 175f)),
        ("orange", new Vector3( 145f, 44f, 203f)),
        ("yellow", new Vector3( 210f, 16f, 146f)),
        ("pink", new Vector3( 191f, 106f, 171f))
    ];

    public const string ColorUndefined = "undefined";

    const int LuminanceLowest = 10;
    const int LuminanceHighest = 245;// 0 .. 255
    const int NeutralLuminance = 128;
    const int NeutralChroma = 128;
    const int NeutralThreshold = 15;

    /// <summary>
    /// Keys are compared case-insensitively. Some values here, such as lightblue, lightgreen and
    /// undefined, are not names in the reference tables, so this map and the nearest-colour
    /// matchers can return different category sets.
    /// </summary>
    public readonly static IReadOnlyDictionary<string, string> _colorMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        // Black
        ["black"] = "black",
        ["dark_black"] = "black",
        ["blk"] = "black",
        
        // White
        ["white"] = "white",
        ["wht"] = "white",
        
        // Gray variants
        ["gray"] = "gray",
        ["grey"] = "gray",
        ["silver"] = "gray",
        ["light_gray"] = "gray",
        ["dark_gray"] = "gray",
        
        // Red variants
        ["red"] = "red",
        ["dark_red"] = "red",
        ["light_red"] = "red",
        
        // Green variants
        ["green"] = "green",
        ["dark_green"] = "green",
        ["light_green"] = "green",
        
        // Blue variants
        ["blue"] = "blue",
        ["dark_blue"] = "blue",
        
        // Yellow
        ["yellow"] = "yellow",
        
        // Brown variants
        ["brown"] = "brown",
        ["beige"] = "brown",
        ["khaki"] = "brown",
        
        // Orange
        ["orange"] = "orange",
        
        // Purple variants
        ["purple"] = "purple",
        ["violet"] = "purple",
        
        // Pink
        ["pink"] = "pink",
        ["magenta"] = "pink",
        
        // Cyan/Aqua (light blue)
        ["cyan"] = "lightblue",
        ["turquoise"] = "lightblue",
        ["aqua"] = "lightblue",
        
        // Lime (neon green)
        ["lime"] = "lightgreen",
        ["neon_green"] = "lightgreen",

        // Other / Undefined
        ["other"] = "undefined",
        ["unknown"] = "undefined",
        ["undefined"] = "undefined",
        [""] = "undefined"
    };

    // Maps a color string to a standardized color category
    // Returns false if no mapping exists
    public static bool MapColorString(string? colorString, out string? outColorString, ILogger logger)
    {
        // The boolean return indicates if the assignment of the color
        // was successfull( if mapping exists )
        // outColorString out parameter can be undefined regardless of the 
        // success ( mapping exists )

        if (string.IsNullOrEmpty(colorString) == true)
        {
            // Null or empty input counts as a successful mapping to undefined, whereas an unknown
            // name returns false with an empty output string.
            outColorString = ColorUndefined;
            return true; // empty inputString considered not an error, no mapping necessary
        }

        bool success = false;
        outColorString = string.Empty;

        // Input is trimmed before lookup, so " Grey " maps to gray, and a whitespace-only string
        // trims to the empty key and also maps to undefined.
        if (_colorMap.TryGetValue(colorString.Trim().ToLowerInvariant(), out var mappedColor))
        {
            outColorString = mappedColor;
            success = true;
        }

        return success;
    }

    // Maps a color in the given color space to closest standard color category
    // YCbCr input is converted to RGB before matching
    public static string MapToColorCategory((int, int, int) color, TColorSpace colorSpace, ILogger logger)
    {
        switch (colorSpace)
        {
            case TColorSpace.YCbCr:
                {
                    // Each converted channel is rounded, so matching always happens against the
                    // RGB references; for example (128,128,128) converts to (128,128,128) and is
                    // compared as mid gray.
                    var rgb = YCbCrToRgb(new Vector3(color.Item1, color.Item2, color.Item3));
                    return MapRgbToColorCategory((int)Math.Round(rgb.X), (int)Math.Round(rgb.Y), (int)Math.Round(rgb.Z), logger);
                }
            case TColorSpace.RGB:
                {
                    return MapRgbToColorCategory(color.Item1, color.Item2, color.Item3, logger);
                }
            default:
                {
                    // Any other colour space is logged and reported as undefined rather than
                    // throwing.
                    logger.LogWarning("YCbCrColorMapper.MapToColorCategory() - Unsupported color space {colorSpace}", colorSpace);
                    return ColorUndefined;
                }
        }
    }

    // Maps RGB color to closest standard color category
    // Uses delta E in CIELCh space for perceptually better matching of the values
    public static string MapRgbToColorCategory(int r, int g, int b, ILogger logger)
    {
        // Starting at double.MaxValue lets the first reference pass the <= test, and later entries
        // at an equal distance then replace it.
        double delta = double.MaxValue;
        string colorMax = string.Empty;

        foreach (var colorRef in ReferenceColorsRGB)
        {
            // The stored float components are truncated back to int before the LCh distance is
            // computed.
            double deltaColor = ColorDeltECalculator.CalculateDeltaE_LCH(r, g, b, (int)colorRef.Item2.X, (int)colorRef.Item2.Y, (int)colorRef.Item2.Z);
            if (deltaColor <= delta)
            {
                colorMax = colorRef.Item1;
                delta = deltaColor;
            }
        }

        return colorMax;
    }

    // Maps YCbCr color to closest standard color category
    // Uses simple distance calculation for perceptually better matching
    public static string MapYCbCrToColorCategory(int y, int cb, int cr, ILogger logger)
    {
        if (!ValidateInput(y, cb, cr))
            return ColorUndefined;

        Vector3 inputVector = new Vector3(y, cb, cr);

        // OrderBy is stable, so among equally distant references the first in table order is
        // returned; squared distance skips the square root without changing the ranking.
        return ReferenceColorsYCbCr
            .OrderBy(colorRef => Vector3.DistanceSquared(inputVector, colorRef.Item2))
            .First().Item1;
    }

    static bool IsNeutralGray(int y, int cb, int cr)
    {
        // True only when all three channels lie strictly within 15 of 128, e.g. (140,120,135)
        // passes while (143,128,128) does not.
        return Math.Abs(y - NeutralLuminance) < NeutralThreshold
            && Math.Abs(cb - NeutralChroma) < NeutralThreshold
            && Math.Abs(cr - NeutralChroma) < NeutralThreshold;
    }

    static bool ValidateInput(int y, int cb, int cr)
    {
        return true;
    }

    public static Vector3 RgbToYCbCr(Vector3 rgb)
    {
        float r = rgb.X;
        float g = rgb.Y;
        float b = rgb.Z;

        // Math.Round uses banker's rounding by default. Pure red (255,0,0) gives
        // Y=round(76.245)=76, Cb=round(84.97)=85 and Cr=round(255.5)=256, which the clamp below
        // cuts to 255.
        int y = (int)Math.Round(0.299 * r + 0.587 * g + 0.114 * b);
        int cb = (int)Math.Round(-0.168736 * r - 0.331264 * g + 0.5 * b + 128);
        int cr = (int)Math.Round(0.5 * r - 0.418688 * g - 0.081312 * b + 128);

        y = Math.Clamp(y, 0, 255);
        cb = Math.Clamp(cb, 0, 255);
        cr = Math.Clamp(cr, 0, 255);

        return new Vector3(y, cb, cr);
    }

    public static Vector3 YCbCrToRgb(Vector3 ycbcr)
    {
        float y = ycbcr.X;
        float cb = ycbcr.Y;
        float cr = ycbcr.Z;

        // This is the inverse of RgbToYCbCr, but channels outside 0..255 are clamped, so
        // out-of-gamut YCbCr triples lose information and a round trip need not give back the
        // input.
        int r = (int)Math.Round(y + 1.402 * (cr - 128));
        int g = (int)Math.Round(y - 0.344136 * (cb - 128) - 0.714136 * (cr - 128));
        int b = (int)Math.Round(y + 1.772 * (cb - 128));

        r = Math.Clamp(r, 0, 255);
        g = Math.Clamp(g, 0, 255);
        b = Math.Clamp(b, 0, 255);

        return new Vector3(r, g, b);
    }

};
