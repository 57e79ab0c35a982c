/*
 * Tracks one object's recent bounding boxes and derives its motion status, speed, direction and
 * average size from them. Update appends a box with its frame time to the history queue and then
 * calls RefreshStates, which does nothing until the queue holds historySize items. After that,
 * each refresh recomputes size, runs the MotionAnalyzer check, raises OnMotionStatusChanged on a
 * transition, and recomputes direction before storing the new status.
 */
using Microsoft.Extensions.Logging;

namespace Alvezo.Metadata.Utilities
{
    public class ObjectStatus   
    {
        public enum MotionStatus
        {
            Unknown = -1,
            Stationary = 0,
            Moving = 1
        }

        private ILogger _logger;

        public ObjectStatus(float motionThresold, float samplesGranularity_ms, int historySize, ILogger logger)
        {
            _logger = logger;
            MinDiffForMotion = motionThresold;
            // A non-positive sampling interval is replaced by 125 ms before the history queue is
            // created.
            if (samplesGranularity_ms <= 0)
            {
                samplesGranularity_ms = 125;
            }
           
            _historySize = historySize;

            _rectHistory = new(_historySize, samplesGranularity_ms, _logger);
        }

        public TrackPushState CurrentPushState { get; set; } = TrackPushState.New;
        
        public float Direction { get; set; } = 0.0f;
        public float CurrentSpeed { get; set; } = 0.0f;
        public float Size { get; set; }

        private float CalcDistance(TRect_f p1, TRect_f p2)
        {
            return MetaDataUtilFunctions.CalcEuklidianDistance2D(MetaDataUtilFunctions.CalcCenter(p1), MetaDataUtilFunctions.CalcCenter(p2));
        }

        private bool CheckStatusChanged(ref MotionStatus motionStatus, ref float currentObjectSpeed)
        {
            bool valuesChanged = false;
            int minMeasurements = _historySize / 2;
            // The time limit scales with the queue, e.g. an EntryDistance of 125 and 10 items give
            // (int)(125 × 11) = 1375 ms.
            TimeSpan timeOffsetMilliseconds = TimeSpan.FromMilliseconds((int)(_rectHistory.EntryDistance * (_rectHistory.Items.Count + 1)));
            // The return value reports that a status was evaluated, not that it differs; at half
            // the history size or below, nothing is set and false is returned.
            if (_rectHistory.Items.Count > minMeasurements)
            {
                if (MotionAnalyzer.IsObjectMoving(_rectHistory, ref currentObjectSpeed, MinDiffForMotion, timeOffsetMilliseconds))
                {
                    motionStatus =  MotionStatus.Moving;
                }
                else
                {
                    motionStatus =  MotionStatus.Stationary;
                }
                valuesChanged = true;
            }
            return valuesChanged;
        }

        // average the direction of the last 8 movements
        private float CalcDirection()
        {
            float direction = 0.0f;
            int countMeasurements = 8;
            int numEntries = 0;

            // Direction needs at least 9 samples; with fewer, the result is 0.
            if (_rectHistory.Items.Count >= (countMeasurements + 1))
            {
                float angle_deg = 0.0f;
                double length = 0.0f;
                double angle_rad = 0.0;
                double sumSin = 0.0;
                double sumCos = 0.0;
                bool anyNegative = false;
                // Uses the 8 steps between the last 9 samples. Angles are averaged as unit vectors,
                // and zero-length steps are skipped.
                for (int idx = (_rectHistory.Items.Count - (countMeasurements + 1)); idx < (_rectHistory.Items.Count - 1); idx++)
                {
                    TPoint_f centerP1 = MetaDataUtilFunctions.CalcCenter(_rectHistory.Items.ElementAt(idx).Value);
                    TPoint_f centerP2 = MetaDataUtilFunctions.CalcCenter(_rectHistory.Items.ElementAt(idx + 1).Value);
                    MetaDataUtilFunctions.CalcVector(centerP1, centerP2, out length, out angle_rad);
                    if (length > 0.0f)
                    {
                        numEntries++;
                        sumSin += Math.Sin(angle_rad);
                        sumCos += Math.Cos(angle_rad);
                        if (angle_rad < 0.0)
                        {
                            anyNegative = true;
                        }
                    }

                }

                if (numEntries > 0)
                {
                    // The summed sines and cosines give a circular mean in degrees, so steps at
                    // 350 and 10 degrees average to 0 rather than 180; a negative mean is shifted
                    // by 360 when no step angle was negative.
                    angle_deg = (float)(Math.Atan2(sumSin, sumCos) * 180.0 / Math.PI);
                    if (angle_deg < 0.0f && !anyNegative)
                    {
                        angle_deg += 360.0f;
                    }
                    direction = angle_deg;
                }
            }

            return direction;
        }

        private float CalcSize()
        {
            float size = 0.0f;
            int countMeasurements = 8;
            int numEntries = 0;

            if (_rectHistory.Items.Count >= (countMeasurements + 1))
            {
                // Averages the areas of the 8 samples before the newest one; the newest sample
                // isn't included.
                for (int idx = (_rectHistory.Items.Count - (countMeasurements + 1)); idx < (_rectHistory.Items.Count - 1); idx++)
                {
                    numEntries++;
                    TRect_f rect = _rectHistory.Items.ElementAt(idx).Value;
                    size += rect.Width * rect.Height;
                }
                if (numEntries > 0)
                {
                    size /= numEntries;
                }
            }

            return size;
        }

        public delegate void MotionStatusChangedCallback(MotionStatus oldstatus, MotionStatus newstatus);
        public event MotionStatusChangedCallback OnMotionStatusChanged;

        /// <summary>
        /// Starts as Moving, so the first evaluated Stationary result raises the event; an old
        /// status of Unknown suppresses it.
        /// </summary>
        public MotionStatus Status { get; set; } = MotionStatus.Moving;

        private float MinDiffForMotion = 1.0f;

        private TimedFixedSizeQueue<TRect_f> _rectHistory;
        int _historySize = 10;

        public void RefreshStates()
        {
            // Nothing is recomputed until the queue holds historySize items, so Size, Direction,
            // CurrentSpeed and Status keep their previous values.
            if (_rectHistory.Items.Count >= _historySize)
            {
                MotionStatus oldStatus = Status;
                Size = CalcSize();
                MotionStatus newStatus = Status;
                float currentObjectSpeed = 0.0f;
                if (CheckStatusChanged(ref newStatus, ref currentObjectSpeed))
                {
                    // Handlers run before Status is assigned, so reading Status inside them still
                    // gives the old value.
                    if (oldStatus != MotionStatus.Unknown && oldStatus != newStatus)
                    {
                        OnMotionStatusChanged?.Invoke(oldStatus, newStatus);
                    }
                    // CurrentSpeed is updated only when a status was evaluated.
                    CurrentSpeed = currentObjectSpeed;
                }

                Direction = CalcDirection();

                Status = newStatus;


            }
        }

        public void Update(TRect_f currentPosition, DateTimeOffset frameTime)
        {
            // Enqueue comes first so that the refresh sees the new box.
            _rectHistory.Enqueue(currentPosition, frameTime);
            RefreshStates();
        }
    }
}
