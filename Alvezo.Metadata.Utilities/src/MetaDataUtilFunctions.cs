/*
 * Static geometry helpers for rectangles and points in double and float form: centers,
 * center-to-center distances, intersection and overlap area, and a step vector's length and
 * direction. The rectangle distance overloads build on CalcCenter, and CalcOverlappingArea chains
 * GetIntersectionRect into CalcArea.
 */
using Microsoft.Extensions.Logging;

namespace Alvezo.Metadata.Utilities;

public static class MetaDataUtilFunctions
{
    public static void WarnIfZero(DateTimeOffset timeStamp, ILogger logger)
    {
        // Only the exact DateTimeOffset.MinValue triggers the warning; the call only logs and
        // never alters or rejects the value.
        if (timeStamp.Equals(DateTimeOffset.MinValue))
        {
            logger.LogWarning($"Timestamp is not initialized (DateTimeOffset.MinValue).");
        }
    }


    public static TPoint_d CalcCenter(TRect_d _boxRect)
    {
        TPoint_d ptCenter = new TPoint_d();
        // The midpoint is computed as start plus half the span, e.g. Top 0.2 and Bottom 0.6 give Y
        // 0.4.
        ptCenter.Y = _boxRect.Top + (_boxRect.Bottom - _boxRect.Top) / 2;
        ptCenter.X = _boxRect.Left + (_boxRect.Right - _boxRect.Left) / 2;
        return ptCenter;
    }

    public static TPoint_f CalcCenter(TRect_f _boxRect)
    {
        TPoint_f ptCenter = new TPoint_f();
        ptCenter.Y = _boxRect.Top + (_boxRect.Bottom - _boxRect.Top) / 2;
        ptCenter.X = _boxRect.Left + (_boxRect.Right - _boxRect.Left) / 2;
        return ptCenter;
    }

    public static double CalcEuklidianDistance2D(TPoint_d _p1, TPoint_d _p2)
    {
        double Xdist = _p1.X - _p2.X;
        double Ydist = _p1.Y - _p2.Y;
        return Math.Sqrt((Xdist * Xdist) + (Ydist * Ydist));
    }

    public static double CalcEuklidianDistance2D(TRect_d _r1, TRect_d _r2)
    {
        TPoint_d c1 = CalcCenter(_r1);
        TPoint_d c2 = CalcCenter(_r2);
        return CalcEuklidianDistance2D(c1, c2);
    }

    public static float CalcEuklidianDistance2D(TPoint_f _p1, TPoint_f _p2)
    {
        // Differences are widened to double before squaring, and only the final root is narrowed
        // to float.
        double Xdist = _p1.X - _p2.X;
        double Ydist = _p1.Y - _p2.Y;
        return (float)Math.Sqrt((Xdist * Xdist) + (Ydist * Ydist));
    }

    public static float CalcEuklidianDistance2D(TRect_f _r1, TRect_f _r2)
    {
        TPoint_f c1 = CalcCenter(_r1);
        TPoint_f c2 = CalcCenter(_r2);
        return CalcEuklidianDistance2D(c1, c2);
    }

    public static TRect_d GetIntersectionRect(TRect_d rect_1, TRect_d rect_2)
    {
        TRect_d intersectionRect = new TRect_d();
        // A rectangle with zero or negative width or height in either input yields the freshly
        // constructed rect unchanged.
        if (rect_1.Left >= rect_1.Right || rect_2.Left >= rect_2.Right
            || rect_1.Top >= rect_1.Bottom || rect_2.Top >= rect_2.Bottom)
        {
            return intersectionRect;
        }

        // The overlap runs from the larger near edge to the smaller far edge, e.g. (0,0)-(2,2) and
        // (1,1)-(3,3) give (1,1)-(2,2) with area 1.
        double left = Math.Max(rect_1.Left, rect_2.Left);
        double top = Math.Max(rect_1.Top, rect_2.Top);
        double right = Math.Min(rect_1.Right, rect_2.Right);
        double bottom = Math.Min(rect_1.Bottom, rect_2.Bottom);

        // Each axis is filled in only when the overlap on it is positive; otherwise that axis
        // keeps the constructor's values.
        if (right > left)
        {
            intersectionRect.Left = left;
            intersectionRect.Right = right;
        }
        if (bottom > top)
        {
            intersectionRect.Top = top;
            intersectionRect.Bottom = bottom;
        }

        return intersectionRect;
    }




    public static void CalcVector(TPoint_f p1, TPoint_f p2, out double length, out double angle_rad)
    {
        double dx = p2.X - p1.X;
        double dy = p2.Y - p1.Y;

        length = Math.Sqrt((dx * dx) + (dy * dy));
        // Atan2 yields (-π, π]; negatives are shifted by 2π so the angle lies in [0, 2π), e.g. a
        // step straight toward negative Y gives -π/2, returned as 3π/2.
        angle_rad = Math.Atan2(dy, dx);
        if (angle_rad == Double.NaN || angle_rad == Double.PositiveInfinity || angle_rad == Double.NegativeInfinity)
        {
            angle_rad = 0;
            return;
        }

        if (angle_rad < 0)
        {
            angle_rad += 2 * Math.PI;
        }
    }

    public static double CalcArea(TRect_d _boxRect)
    {
        // Abs keeps the area non-negative even when the edges are inverted.
        return Math.Abs((_boxRect.Bottom - _boxRect.Top) * (_boxRect.Right - _boxRect.Left));
    }

    public static double CalcOverlappingArea(TRect_d rect_1, TRect_d rect_2)
    {
        TRect_d intersectionRect = GetIntersectionRect(rect_1, rect_2);
        return CalcArea(intersectionRect);
    }
}
