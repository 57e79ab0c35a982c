using System;

namespace Alvezo.Metadata.Utilities;

public class ObjectTrackerConfig {
    /// <summary>
    /// Shared instance; init-only properties keep it from changing after construction, but the
    /// settable fields and properties can still change.
    /// </summary>
    public static readonly ObjectTrackerConfig DefaultEmpty = new ObjectTrackerConfig();

    /// <summary>
    /// Force finalization after this time and without the usual update timeout.
    /// </summary>
    public int TrackFinalizeTime_ms {get; init; } = 10000; // force-finalize objects even if not updated recently

    /// <summary>
    /// Force pushing an object to the RDS if no new image as neen received for the given track. The default is 2000ms, but should not be shorter then MotionStatus max duration.
    /// </summary>
    public int ForcePushIfNotUpdated_ms { get; init; } = 2000;

    /// <summary>
    /// Push timespan. Using 2000 would allow to recognize changes more frequently, but has to consider the gop length while
    /// pulling images from the DRM.
    /// </summary>
    public int TrackPushTime_ms { get; init; } = 1000;

    /// <summary>
    /// How many bounding box measurements are stored per track to determine ObjectStatus and other MotionStatus characteristics.
    /// Over a typical gop, 15 frames can be stored (0.5sec).
    /// A higher value increases RAM memory usage slightly. 
    /// </summary>
    public int TrackHistoryDepth { get; init; } = 15;

    /// <summary>
    /// Val indicating a specific track (id) is moving. This will used for choosing the BestShot.
    /// </summary>
    public float MotionThreshold { get; init; } = 0.015f;

    /// <summary>
    /// A public field, not an init property, so it can change after construction, including on
    /// DefaultEmpty.
    /// </summary>
    public float MinTrackDistance = 0.02f;
  
    public float ProbabilityThreshold { get; init; } = 0.3f;
    /// <summary>
    /// Number of updates to disable pushing if probability threshold is not met
    /// </summary>
    public int MinUpdateCountForNotification { get; init; } = 0;

    /// <summary>
    /// Defaults to zero, so any probability increase counts as an improvement unless set.
    /// </summary>
    public float MinProbImprovementMargin { get; init; }

    public float ProbabilityUpdateFactor { get; init; } = 0.3f;
    public float StatusSampleGranularity_ms { get; init; } = 100.0f;
    /// <summary>
    /// One hour; PushMetaDataRequired finalizes a pushed track only after this long without
    /// position updates.
    /// </summary>
    public int StandardObjectLifetime_ms { get;  init; } = 3600000;

    public float MinBestShotQualityImprovement { get; init; } = 12.0f;

    /// <summary>
    /// Minimum interval between consecutive best-shot pushes for a track.
    /// Uses adaptive logic combined with this threshold.
    /// </summary>
    public TimeSpan MinBestShotPushInterval { get; init; } = TimeSpan.FromMinutes(2);

    /// <summary>
    /// Only store best shot from track if it is newer then 4000ms. The first created track
    /// image might have very bad quality and would otherwise skew the case.
    /// </summary>
    public float ForceInitialBestShotSampleAfterSeconds { get; init; } = 4.0f;

    public float MinBoundingBoxSize { get; init; } = 0.001f;

    public float MaxBoundingBoxSize { get; init; } = 0.9f;

    public float MaxAspectRatio { get; init; } = 8.0f;
    /// <summary>
    /// Less than this ratio -> bbox is too narrow/stub
    /// </summary>
    public float MinAspectRatio { get; init; } = 0.05f;

    /// <summary>
    /// Alpha for EWMA on Size/Centrality (0..1, bigger = more reactive)
    /// </summary>
    public float EWMAAlpha { get; init; } = 0.2f;
    public int MinImageLengthForFullHash { get; init; } = 16384;  // use perceptual hash for very small images, full-size hash for bigger images 

    /// <summary>
    /// Hysteresis parameters for best-shot promotion; the down ratio 0.5 makes dropping a candidate
    /// easier than promoting one.
    /// </summary>
    public float SchmittK { get; init; } = 1.2f;
    public float SchmittDownHystRatio { get; init; } = 0.5f;
    public int MinPromotionFrames { get; init; } = 2;

    /// <summary>
    /// Score weights sum to 100 by default (40+30+20+10); changing one shifts the balance of the
    /// others.
    /// </summary>
    public float WeightProbability { get; init; } = 40;

    public float WeightSize { get; init; } = 30;
    public float WeightCentrality { get; init; } = 20;
    public float WeightMotion { get; init; } = 10;

    public int StableFramesDecayRate { get; init; } = 1;

    public bool UsePerceptualHash { get; init; } = true;

    public int LostToleranceFrames { get; init; } = 8;

    /// <summary>
    /// Enable optional image dumping.
    /// </summary>
    public bool EnableImageDumping { get; set; } = false;
    public bool DumpBestShot { get; init; } = false;
    /// <summary>
    /// The {programdata} placeholder is expected to be expanded by the reader of this path.
    /// </summary>
    public string ImageDumpPath { get; set; } = "{programdata}/Alvezo/G-Insights/dump/bestshots";
    public string ImageFileExtension { get; init; } = "h264";
    public string LogDumpPath { get; set; } = String.Empty;
    public bool EnableInvalidBBoxDumping { get; init; } = false;

    /// <summary>
    /// Path where invalid bounding boxes (size 1 or outside frame bounds) are dumped if EnableInvalidBBoxDumping is true.
    /// </summary>
    public string InvalidBBoxDumpPath { get; init; } = "{programdata}/Alvezo/G-Insights/dump/invalid-bbox";

    public bool PreferLastSeenAsBestShot { get; init; } = true;

    /// <summary>
    /// If no better candidate is found near LastUpdated within this window,
    /// skip promoting any stale candidate to avoid outdated/blurry frames.
    /// </summary>
    public float FallbackImageCaptureTime_s { get; init; } = 4.0f; // seconds

    public bool EnableVerboseImagePushDiagnostics { get; init; } = false;
    public int NotificationChannelCapacity { get; init; } = 1024;
    public int TracksToSendChannelCapacity { get; init; } = 1024;

    /// <summary>
    /// Maximum retained finalized tracks before applying FIFO purge.
    /// </summary>
    public int MaxFinalizedTrackRetention { get; init; } = 2000;

    /// <summary>
    /// Interval in milliseconds for periodic finalized track purge.
    /// </summary>
    public int FinalizedTrackPurgeInterval_ms { get; init; } = 10000; // every 10s

    /// <summary>
    /// Age in milliseconds after which a finalized track is eligible for purge.
    /// </summary>
    public int FinalizedTrackMaxAge_ms { get; init; } = 60000; // 60s

    /// <summary>
    /// Suppresses the Information log on motion status changes.
    /// </summary>
    public bool QuietMode { get; init; } = false;
}
