namespace Alvezo.Metadata.Utilities;

using System;

public class ColorDeltECalculator
{
    public static (double L, double a, double b) RgbToLab(int red, int green, int blue)
    {
        // Normalize RGB values to [0, 1]
        double r = red / 255.0;
        double g = green / 255.0;
        double b = blue / 255.0;

        // Apply gamma correction (inverse sRGB companding)
        r = r > 0.04045 ? Math.Pow((r + 0.055) / 1.055, 2.4) : r / 12.92;
        g = g > 0.04045 ? Math.Pow((g + 0.055) / 1.055, 2.4) : g / 12.92;
        b = b > 0.04045 ? Math.Pow((b + 0.055) / 1.055, 2.4) : b / 12.92;

        // Convert to XYZ using D65 white point
        double x = r * 0.4124 + g * 0.3576 + b * 0.1805;
        double y = r * 0.2126 + g * 0.7152 + b * 0.0722;
        double z = r * 0.0193 + g * 0.1192 + b * 0.9505;

        // Normalize to D65 white point
        x /= 0.95047;
        y /= 1.00000;
        z /= 1.08883;

        // Convert to Lab
        double epsilon = 6.0 / 29.0;
        // Below (6/29)³ the cube root is replaced by a linear segment, so very dark values keep a
        // finite slope.
        Func<double, double> f = (t) =>
            t > epsilon * epsilon * epsilon ? Math.Pow(t, 1.0 / 3.0) : (t / (3.0 * epsilon * epsilon) + 4.0 / 29.0);

        double fy = f(y);
        double L = 116.0 * fy - 16.0;
        double a = 500.0 * (f(x) - fy);
        double bb = 200.0 * (fy - f(z));

        return (L, a, bb);
    }

    public static double CalculateDeltaE(int r1, int g1, int b1, int r2, int g2, int b2)
    {
        var (L1, a1, b1Val) = RgbToLab(r1, g1, b1);
        var (L2, a2, b2Val) = RgbToLab(r2, g2, b2);

        double deltaL = L2 - L1;
        double deltaA = a2 - a1;
        double deltaB = b2Val - b1Val;

        // Weighted deltaE
        double wL = 0.5;
        double wA = 2.0;
        double wB = 2.0;

        return Math.Sqrt(wL * deltaL * deltaL + wA * deltaA * deltaA + wB * deltaB * deltaB);
    }

    public static (double L, double C, double H) LabToLch(double l, double a, double b)
    {
        double c = Math.Sqrt(a * a + b * b);
        double h = Math.Atan2(b, a) * 180.0 / Math.PI;
        // Atan2 returns -180..180. This folds the hue to 0..360.
        if (h < 0) h += 360;
        return (l, c, h);
    }

    //deltaE over LCH
    public static double CalculateDeltaE_LCH(int r1, int g1, int b1, int r2, int g2, int b2)
    {
        var lab1 = RgbToLab(r1, g1, b1);
        var lab2 = RgbToLab(r2, g2, b2);

        var lch1 = LabToLch(lab1.L, lab1.a, lab1.b);
        var lch2 = LabToLch(lab2.L, lab2.a, lab2.b);

        double deltaL = lch2.L - lch1.L;
        double deltaC = lch2.C - lch1.C;

        double deltaH = Math.Abs(lch2.H - lch1.H);
        // Hue wraps around, so 350° and 10° are 20° apart, not 340°.
        if (deltaH > 180) deltaH = 360 - deltaH;
        deltaH = 2.0 * Math.Sqrt(lch1.C * lch2.C) * Math.Sin(deltaH * Math.PI / 360.0);

        double wL = 0.6;
        double wC = 0.6;
        // The hue difference is scaled by chroma into Lab units, so near-neutral colours carry little
        // hue weight. A 10° hue gap at chroma 50 alone gives about 13.8.
        double wH = 2.5;  // hue high priority

        return Math.Sqrt(wL * deltaL * deltaL + wC * deltaC * deltaC + wH * deltaH * deltaH);
    }
}
