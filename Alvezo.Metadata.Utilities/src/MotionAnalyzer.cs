/*
 * Derives motion measures from a history of float bounding boxes: distances between the centers of
 * consecutive boxes, averaged, summed or divided by elapsed time, plus a depth-scaled variant.
 * IsObjectMoving combines the time-based speed with a stopwatch-filtered average step to decide
 * whether an object moves. History methods address history.Items by index through ElementAt.
 */
using System;
using System.Linq;
using System.Numerics;

namespace Alvezo.Metadata.Utilities;

public static class MotionAnalyzer
{
    private const float MaxCenterDistance = 0.7071f;
    private const float Epsilon = 1e-5f;

    /// <summary>
    /// Calculates the movement vector between two rectangles representing bounding boxes.
    /// </summary>
    public static Vector2 CalculateMovementVector(TRect_f prev, TRect_f current)
    {
        Vector2 prevCenter = new Vector2(prev.CenterX, prev.CenterY);
        Vector2 currentCenter = new Vector2(current.CenterX, current.CenterY);
        return currentCenter - prevCenter;
    }    

    public static float CalcObjectOffset(TRect_f prev, TRect_f current)
    {
        Vector2 movement = CalculateMovementVector(prev, current);
        return movement.Length();
    }

    public static float CalculateMotionOffset(TimedFixedSizeQueue<TRect_f> history, int itemOffset, TimeSpan maxTimeOffsetMilliseconds)
    {
        if (history.Items.Count <= itemOffset)
        {
            return 0.0f;
        }

        float motionVector = 0.0f;

        int historyCount = 0;
        // Walks the last itemOffset consecutive pairs, e.g. 10 items and itemOffset 5 visit pairs
        // (4,5) through (8,9); an itemOffset of 0 visits none and returns 0.
        for (int idx = (history.Items.Count - itemOffset) - 1; idx < history.Items.Count - 1; idx++)
        {
            TimedFixedSizeQueue<TRect_f>.DataTuple t1 = history.Items.ElementAt(idx);
            TimedFixedSizeQueue<TRect_f>.DataTuple t2 = history.Items.ElementAt(idx + 1);
            // A pair is skipped when either sample's stopwatch reports more elapsed time than the
            // limit, so only recent samples count toward the average.
            if (t1.ElapsedTimeSw.Elapsed > maxTimeOffsetMilliseconds || t2.ElapsedTimeSw.Elapsed > maxTimeOffsetMilliseconds)
            {
                continue;
            }

            motionVector += CalcObjectOffset(t2.Value, t1.Value);
            historyCount++;

            
        }
        // Divides by the pairs actually used, so skipped pairs don't dilute the average; with none
        // used the result stays 0.
        if (historyCount > 0) 
            motionVector /= historyCount;

        return motionVector;
    }

    public static float CalculateMotion(TRect_f prev, TRect_f current)
    {
        float dx = current.CenterX - prev.CenterX;
        float dy = current.CenterY - prev.CenterY;
        return MathF.Sqrt(dx * dx + dy * dy);
    }

    public static float CalculateDepthFactor(TRect_f box)
    {
        // Square root of the area times the center height, e.g. a 0.2 by 0.2 box centered at Y 0.5
        // gives 0.1.
        return MathF.Sqrt(box.Width * box.Height) * box.CenterY;
    }

    public static float CalculateAdjustedMotion(TRect_f prev, TRect_f current)
    {
        float motion = CalculateMotion(prev, current);
        float depthFactor = CalculateDepthFactor(current);
        // Epsilon keeps the division finite for a zero-size box; with a depth factor of 0.1, a
        // center step of 0.05 gives about 0.5.
        return motion / (depthFactor + Epsilon);
    }

    public static float GetAdjustedMotion(TimedFixedSizeQueue<TRect_f> history, int itemCount)
    {
        if (history.Items.Count < 2)
        {
            return 0.0f;
        }

        if (history.Items.Count - 1 <= itemCount)
        {
            return 0.0f;
        }

        float adjustedMotion = 0.0f;


        int countFrames = 0;
        // Covers itemCount + 1 steps ending at the newest item, e.g. 10 items and itemCount 3
        // visit pairs (5,6) through (8,9); the guards above keep frameIdx - 1 at zero or more.
        for (int frameIdx = (history.Items.Count - itemCount) - 1; frameIdx < history.Items.Count; frameIdx++)
        {
            float speed = CalculateAdjustedMotion(history.Items.ElementAt(frameIdx - 1).Value, history.Items.ElementAt(frameIdx).Value);
            adjustedMotion += speed;
            countFrames++;
        }
        return countFrames > 0 ? adjustedMotion / countFrames : 0.0f;
    }

    public static float GetAbsoluteMotion(TimedFixedSizeQueue<TRect_f> history, int itemCount)
    {
        // As in GetAdjustedMotion, itemCount must stay below Count - 1 to keep the first index in
        // range; otherwise there is no motion to report.
        if (history.Items.Count - 1 <= itemCount)
        {
            return 0.0f;
        }
        float absoluteMotion = 0.0f;
    
        // Unlike GetAdjustedMotion, this sums the raw center distances of the same itemCount + 1
        // steps, without averaging or dividing by time.
        for (int frameIdx = (history.Items.Count - itemCount) - 1; frameIdx < history.Items.Count; frameIdx++)
        {
            float pixelMovementPerSecond = CalculateMotion(history.Items.ElementAt(frameIdx - 1).Value, history.Items.ElementAt(frameIdx).Value);
            absoluteMotion += pixelMovementPerSecond;
        }

        return absoluteMotion;
    }

    public static float CalcSpeedPercentPerSecond(TimedFixedSizeQueue<TRect_f> history)
    {
        if (history.Items.Count < 2)
        {
            return 0.0f;
        }

        long tsFirst = history.Items.First().TimeStamp.ToUnixTimeMilliseconds();
        long tsLast = history.Items.Last().TimeStamp.ToUnixTimeMilliseconds();

        float timeinSecs = 0;
        float pixelChange = 0.0f;

        for (int frameIdx = 1; frameIdx < history.Items.Count; frameIdx++)
        {
            TimedFixedSizeQueue<TRect_f>.DataTuple frame = history.Items.ElementAt(frameIdx - 1);
            TimedFixedSizeQueue<TRect_f>.DataTuple next = history.Items.ElementAt(frameIdx);
            float pixel = CalculateMotion(frame.Value, next.Value);
            pixelChange += pixel;
        }

        // The path length over all steps is divided by the first-to-last span in seconds, and a
        // span of zero or less falls back to one second, e.g. steps of 0.02 and 0.03 over 500 ms
        // give 0.1 per second.
        long timeDiffms = tsLast - tsFirst;
        if (timeDiffms > 0)
        {
            timeinSecs = timeDiffms / 1000.0f;
        }
        else
        {
            timeinSecs = 1.0f;
        }

        return pixelChange / timeinSecs;
    }

    public static bool IsObjectMoving(TimedFixedSizeQueue<TRect_f> history, ref float currentSpeed, float threshold, TimeSpan maxTimeOffsetMilliseconds)
    {
        float speed = CalcSpeedPercentPerSecond(history);
        // Checks the last Count / 2 steps, so 9 items check the last 4.
        float motionOffset = CalculateMotionOffset(history, history.Items.Count / 2, maxTimeOffsetMilliseconds);
        currentSpeed = speed;

        // Written as !(speed > threshold), so a NaN speed counts as not moving; currentSpeed is
        // already set before this exit.
        if (!(speed > threshold))
        {
            return false;
        }

        if (speed > threshold * 2)
        {
            return true;
        }

        // Between one and two times the threshold, motion is confirmed only by a recent average
        // step above a tenth of it, e.g. a threshold of 0.1 needs more than 0.01.
        if (motionOffset > threshold * 0.1f)
        {
            return true;
        }

        return false;
    }
}
