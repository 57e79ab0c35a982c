using Microsoft.Extensions.Logging;

namespace Alvezo.Metadata.Utilities;

/// <summary>
/// Evaluates and tracks the best shot quality for an object tracker.
/// Uses baseline + maximum tracking algorithm with EWMA statistics for adaptive thresholds.
/// </summary>
public class BestShotEvaluator
{
    /// <summary>
    /// Weights and thresholds are read from this config on every call, so changes to it take effect
    /// on the next sample.
    /// </summary>
    private readonly ObjectTrackerConfig _config;
    private readonly ILogger _logger;

    // Current best shot state
    public TObjectProperties? CurrentBestShot { get; private set; } = null;
    public float CurrentBestQuality { get; private set; } = -1.0f;

    // EWMA (Exponentially Weighted Moving Average) statistics
    private float _ema = 0.0f;
    private float _evar = 0.0f;
    private int _sampleCount = 0;

    public float EMA => _ema;
    public float EVAR => _evar;
    public int SampleCount => _sampleCount;

    // Baseline + maximum tracking
    private float _baselineQuality = -1.0f;
    private float _maxQualitySinceBaseline = -1.0f;
    private DateTimeOffset? _firstSampleTime = null;

    public BestShotEvaluator(ObjectTrackerConfig config, ILogger logger)
    {
        _config = config;
        _logger = logger;
    }

    /// <summary>
    /// Calculates a normalized quality score (0-10 scale) for the current object sample.
    /// </summary>
    public float CalculateImageQuality(TObjectProperties props)
    {
        var bbox = props.BoundingBox;

        if (_logger.IsEnabled(LogLevel.Debug))
            _logger.LogDebug($"[CalculateImageQuality] bbox=({bbox.Left:F3},{bbox.Top:F3},{bbox.Right:F3},{bbox.Bottom:F3}), probability={props.Probability:F3}");

        // Drop Invalid Boudingboxes
        {
            var failedInfo = "";
            // An invalid box scores 0 and skips all weighting, so it can never beat a real sample
            // by the improvement threshold.
            if (!IsValidBoundingBox(bbox, ref failedInfo))
            {
                _logger.LogWarning($"Track {props.OnvifId}: Invalid bounding box detected - " +
                                     $"\n L:{bbox.Left:F3} T:{bbox.Top:F3} R:{bbox.Right:F3} B:{bbox.Bottom:F3}" +
                                     $"\n Reason: {failedInfo}");
                return 0.0f;
            }
        }

        var rating = 0.0f;

        // Detection probability
        var probability = Math.Clamp(props.Probability, 0.0f, 1.0f);
        rating += probability * _config.WeightProbability;

        // Bounding box area
        var area = bbox.Width * bbox.Height;
        // Area is only rated inside (0, 1]. Square root keeps small boxes from scoring near zero,
        // so area 0.25 gives half of WeightSize.
        if (area > 0.0f && area <= 1.0f)
        {
            var sizeRating = (float)Math.Sqrt(area) * _config.WeightSize;
            rating += Math.Min(sizeRating, _config.WeightSize);
        }

        // Image centrality
        var centerX = bbox.CenterX;
        var centerY = bbox.CenterY;
        if (centerX >= 0.0f && centerX <= 1.0f &&  
            centerY >= 0.0f && centerY <= 1.0f)
        {
            var distance = (float)Math.Sqrt(Math.Pow(centerX - 0.5f, 2) + Math.Pow(centerY - 0.5f, 2));
            // Distance from the frame centre is doubled so that 0.5 or more (a corner region)
            // scores zero. A centre at (0.5, 0.5) scores the full WeightCentrality.
            var centralityRating = (1.0f - Math.Min(distance * 2.0f, 1.0f)) * _config.WeightCentrality;
            rating += centralityRating;
        }

        // Motion status
        // make sure no movement is detected 
        if (props.MotionStatus == ObjectStatus.MotionStatus.Stationary)
        {
            rating += _config.WeightMotion;
        }

        if (_logger.IsEnabled(LogLevel.Debug))
            _logger.LogDebug($"[CalculateImageQuality] RESULT quality={rating:F2} (prob={probability:F3}*{_config.WeightProbability}, area={area:F4}, center=({centerX:F3},{centerY:F3}), motion={props.MotionStatus})");

        // The maximum score is the sum of the four weights, and each missing factor simply adds
        // nothing.
        return rating;
    }

    /// <summary>
    /// Validates a bounding box for sanity and quality.
    /// </summary>
    public bool IsValidBoundingBox(TRect_f bbox, ref string failinfo)
    {
        bool success = true;
        // The failure reasons accumulate, so one box can report several problems at once.
        failinfo = "";

        if (float.IsNaN(bbox.Left) || float.IsNaN(bbox.Top) || float.IsNaN(bbox.Right) || float.IsNaN(bbox.Bottom))
        {
            success = false;
            failinfo += "NaN value in bbox ";
        }

        if (bbox.Right <= bbox.Left) { success = false; failinfo += "Right < Left "; }
        if (bbox.Bottom <= bbox.Top) { success = false; failinfo += "Bottom < Top "; }
        if (bbox.Left < -0.01f || bbox.Top < -0.01f || bbox.Right > 1.01f || bbox.Bottom > 1.01f)
        {
            success = false;
            failinfo += " Box out of valid Range ";
        }

        var w = bbox.Right - bbox.Left;
        var h = bbox.Bottom - bbox.Top;
        if (w < _config.MinBoundingBoxSize || w > _config.MaxBoundingBoxSize)
        {
            success = false;
            failinfo += " Box exceeds allowed horizontal box size range Width: " + w.ToString();
        }
        if (h < _config.MinBoundingBoxSize || h > _config.MaxBoundingBoxSize)
        {
            success = false;
            failinfo += " Box exceeds allowed vertical box size range. Height " + h.ToString();
        }

        // This must follow the width and height checks. If h is zero or negative the ratio is
        // infinite or negative, and the range test here rejects it anyway.
        var ar = w / h;
        if (ar <= _config.MinAspectRatio || ar >= _config.MaxAspectRatio)
        {
            success = false;
            failinfo += " Box aspect ratio invalid ";
        }

        return success;
    }

    /// <summary>
    /// Updates the best shot if the new sample exceeds the current baseline by the threshold.
    /// </summary>
    public bool TryUpdateBestShot(TObjectProperties props)
    {
        var q = CalculateImageQuality(props);
        // The EWMA is updated for every sample, including invalid ones scored 0 and the first
        // sample that only sets the baseline.
        UpdateEwma(q);

        // First sample - establish baseline
        if (_baselineQuality < 0.0f)
        {
            // The first sample only sets the baseline and is never promoted itself. A best shot
            // appears only after a later sample improves on it or the timeout fires.
            _baselineQuality = q;
            _maxQualitySinceBaseline = q;
            _firstSampleTime = props.CreatedTime;
            return false;
        }

        // Check if improvement exceeds threshold
        if ((q - _baselineQuality) >= _config.MinBestShotQualityImprovement)
        {
            Promote(props, q);
            return true;
        }

        // Track maximum since baseline
        if (q > _maxQualitySinceBaseline)
        {
            _maxQualitySinceBaseline = q;
        }

        // Time-based fallback - force initial sample after timeout
        if (_config.ForceInitialBestShotSampleAfterSeconds >= 0.0f)
        {
            // The fallback applies only until the first promotion. Once a best shot exists, only
            // threshold improvements replace it.
            if ((CurrentBestShot == null) && _firstSampleTime != null)
            {
                var elapsed = (props.LastUpdated - _firstSampleTime.Value).TotalSeconds;
                if (elapsed >= _config.ForceInitialBestShotSampleAfterSeconds)
                {
                    // This promotes the current sample's properties together with its own
                    // quality.
                    Promote(props, q);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Promotes the current sample to the new best shot.
    /// </summary>
    private void Promote(TObjectProperties props, float quality)
    {
        CurrentBestShot = props;
        CurrentBestQuality = quality;
        _baselineQuality = quality;
        _maxQualitySinceBaseline = quality;

        if (_logger.IsEnabled(LogLevel.Debug))
            _logger.LogDebug($"[BestShot] New best shot promoted (q={quality:F2})");
    }

    /// <summary>
    /// Updates the EWMA mean and variance statistics.
    /// </summary>
    private void UpdateEwma(float q)
    {
        var alpha = _config.EWMAAlpha;

        // The post-increment means the first call sees 0 and seeds the mean with q, with zero
        // variance.
        if (_sampleCount++ == 0)
        {
            _ema = q;
            _evar = 0.0f;
            return;
        }

        var prevEma = _ema;
        _ema = alpha * q + (1.0f - alpha) * _ema;

        var diff = q - prevEma;
        // Incremental exponentially weighted variance: with alpha 0.1, previous variance 0 and
        // diff 2, the result is 0.9 × (0 + 0.1 × 4) = 0.36.
        _evar = (1.0f - alpha) * (_evar + alpha * diff * diff);
    }

    /// <summary>
    /// Returns the adaptive upward threshold for triggering best shot promotion.
    /// Formula: τ_up = MinBestShotQualityImprovement + K * sqrt(σ_Q²)
    /// where K = SchmittK (sigma multiplier)
    /// </summary>
    public float GetAdaptiveUpThreshold()
    {
        var fallback = _config.MinBestShotQualityImprovement;

        // Fewer than three samples give an unreliable variance, so only the fixed margin is
        // returned.
        if (_sampleCount < 3)
        {
            return fallback;
        }

        var sigma = (float)Math.Sqrt(Math.Max(_evar, 0.0f));
        return fallback + _config.SchmittK * sigma;
    }

    /// <summary>
    /// Sanitizes a string for use as a filename by replacing invalid characters.
    /// </summary>
    private static string SanitizeForFilename(string input)
    {
        var invalidChars = Path.GetInvalidFileNameChars();
        return new string(input.Select(c => invalidChars.Contains(c) ? '_' : c).ToArray());
    }
}
