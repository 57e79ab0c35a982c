namespace Alvezo.Streaming.Media.Video;

/// <summary>
/// Specifies the types of video frames used in the protocol.
/// </summary>
public enum FrameType : ushort
{
    /// <summary>Unknown frame type.</summary>
    Unknown = 0,
    
    /// <summary>Settings frame containing camera configuration.</summary>
    Settings = 1,

    /// <summary>I-frame (keyframe) type value.</summary>
    I = 3,
    
    /// <summary>P-frame (predicted frame) type value.</summary>
    P = 4,
}
