/*
 * Plain value structs for points and rectangles, in double and float, with edge fields and signed
 * Width and Height derived from them. Both rectangle types can be built from ONVIF coordinates
 * (-1..1, y up), which are mapped to 0..1 with y pointing down; the float version clamps the
 * result to 0..1, the double version does not. The float rectangle can also be built from a center
 * and a size, with its edges kept inside 0..1.
 */
using System;


namespace Alvezo.Metadata.Utilities
{
    public struct TPoint_d
    {
        public TPoint_d(double x0, double y0)
        {
            X = x0;
            Y = y0;
        }
        public double X;
        public double Y;
    }

    public struct TRect_d
    {
        public TRect_d(double x0, double y0, double x1, double y1)
        {
            Left = x0;
            Top = y0;
            Right = x1;
            Bottom = y1;
        }
        public double Left;
        public double Top;
        public double Right;
        public double Bottom;

        /// <summary>
        /// Width and Height are signed, so an inverted rectangle gives negative values.
        /// </summary>
        public double Width => Right - Left;
        public double Height => Bottom - Top;

        public static TRect_d FromOnvifRect(double x0, double y0, double x1, double y1)
        {
            // Maps ONVIF -1..1 (y up) to 0..1 (y down) without clamping, e.g. (-1, 1) becomes (0,
            // 0).
            TRect_d rectangle = new(((x0 + 1.0) / 2), 1 - ((y0 + 1.0) / 2), ((x1 + 1.0) / 2), 1 - ((y1 + 1.0) / 2));
            return rectangle;
        }
    }

    public struct TPoint_f
    {
        public TPoint_f(float x0, float y0)
        {
            X = x0;
            Y = y0;
        }
        public float X;
        public float Y;
    }

    public struct TRect_f
    {
        public TRect_f(float x0, float y0, float x1, float y1)
        {
            Left = x0;
            Top = y0;
            Right = x1;
            Bottom = y1;
        }

        /// <summary>
        /// Edges are kept inside 0..1: a negative left or top stays 0, and a right or bottom past 1
        /// is clamped to 1.
        /// </summary>
        public TRect_f(System.Numerics.Vector2 center, System.Numerics.Vector2 size)
        {
            float edge = center.X - (size.X / 2);
            if (edge >= 0.0f)
            {
                Left = edge;
            }
            // Math.Min already caps the edge at 1, so for finite input the following check passes
            // and Right is always set.
            edge = Math.Min(center.X + (size.X / 2), 1.0f);
            if (edge <= 1.0f)
            {
                Right = edge;
            }
            edge = center.Y - (size.Y / 2);
            if (edge >= 0.0f)
            {
                Top = edge;
            }
            edge = Math.Min(center.Y + (size.Y / 2), 1.0f);
            if (edge <= 1.0f)
            {
                Bottom = edge;
            }
        }

        /// <summary>
        /// Same clamping as the Vector2 overload, e.g. center (0.1, 0.5) and size (0.4, 0.2) give
        /// Left 0 (edge -0.1 skipped), Right 0.3, Top 0.4, Bottom 0.6, so a clamped box is no
        /// longer centered on the given point.
        /// </summary>
        public TRect_f(TPoint_f center, TPoint_f size)
        {
            float edge = center.X - (size.X / 2);
            if (edge >= 0.0f)
            {
                Left = edge;
            }
            edge = Math.Min(center.X + (size.X / 2), 1.0f);
            if (edge <= 1.0f)
            {
                Right = edge;
            }
            edge = center.Y - (size.Y / 2);
            if (edge >= 0.0f)
            {
                Top = edge;
            }
            edge = Math.Min(center.Y + (size.Y / 2), 1.0f);
            if (edge <= 1.0f)
            {
                Bottom = edge;
            }
        }

        /// <summary>
        /// These initializers supply the 0 for any edge that a center-size constructor skips.
        /// </summary>
        public float Left = 0;
        public float Top = 0;
        public float Right = 0;
        public float Bottom = 0;

        public float Width => Right - Left;
        public float Height => Bottom - Top;

        /// <summary>
        /// E.g. Left 0.2 and Right 0.6 give Width 0.4 and CenterX 0.4.
        /// </summary>
        public float CenterX => Left + (Width / 2);
        public float CenterY => Top + (Height / 2);

        public static TRect_f FromOnvifRect(float x0, float y0, float x1, float y1)
        {
            // Clamps to 0..1 so values out of ONVIF range cannot leave the image; edges may still
            // be inverted after the y flip.
            float X0 = Math.Clamp((x0 + 1.0f) / 2, 0.0f, 1.0f);
            // The y flip turns ONVIF y 0.5 into 1 - 0.75 = 0.25, so an ONVIF top edge becomes a
            // smaller top-down value.
            float Y0 = Math.Clamp((1 - (y0 + 1.0f) / 2), 0.0f, 1.0f);
            float X1 = Math.Clamp(((x1 + 1.0f) / 2), 0.0f, 1.0f);
            float Y1 = Math.Clamp((1 - ((y1 + 1.0f) / 2)), 0.0f, 1.0f);
            TRect_f rectangle = new(X0, Y0, X1, Y1);
            return rectangle;
        }
    }
}
