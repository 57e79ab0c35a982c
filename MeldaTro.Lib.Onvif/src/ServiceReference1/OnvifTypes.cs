// Stands in for the data types of the project's generated ONVIF proxy (ServiceReference1), written by hand with only
// the types and members MeldaTro.Lib.Onvif uses. Unknown elements in answers are skipped by the XmlSerializer.
using System.Xml;
using System.Xml.Serialization;

namespace ServiceReference1;

internal static class Ns
{
    public const string Tt = "http://www.onvif.org/ver10/schema";
    public const string Trt = "http://www.onvif.org/ver10/media/wsdl";
    public const string Tr2 = "http://www.onvif.org/ver20/media/wsdl";
    public const string Tds = "http://www.onvif.org/ver10/device/wsdl";
    public const string Tptz = "http://www.onvif.org/ver20/ptz/wsdl";
    public const string Tev = "http://www.onvif.org/ver10/events/wsdl";
    public const string Wsnt = "http://docs.oasis-open.org/wsn/b-2";
    public const string Wstop = "http://docs.oasis-open.org/wsn/t-1";
    public const string Wsa = "http://www.w3.org/2005/08/addressing";
}

// ---- device (tds / tt)
[XmlType(Namespace = Ns.Tt)] public enum CapabilityCategory { All, Analytics, Device, Events, Imaging, Media, PTZ }

[XmlType("Capabilities", Namespace = Ns.Tt)]
public class Capabilities1
{
    public ServiceAddress? Analytics;
    public ServiceAddress? Device;
    public ServiceAddress? Events;
    public ServiceAddress? Imaging;
    public ServiceAddress? Media;
    public ServiceAddress? PTZ;
}

[XmlType(Namespace = Ns.Tt)] public class ServiceAddress { public string? XAddr; }

[XmlType(Namespace = Ns.Tds)]
public class Service
{
    public string? Namespace;
    public string? XAddr;
}

[XmlType(Namespace = Ns.Tt)] public class DNSInformation { public bool FromDHCP; }

// ---- media (trt / tr2 / tt)
[XmlType(Namespace = Ns.Tt)]
public class Profile
{
    public string? Name;
    public VideoSourceConfiguration? VideoSourceConfiguration;
    public VideoEncoderConfiguration? VideoEncoderConfiguration;
    public PTZConfiguration? PTZConfiguration;
    public MetadataConfiguration? MetadataConfiguration;
    [XmlAttribute] public string? token;
    [XmlAttribute] public bool @fixed;
}

[XmlType(Namespace = Ns.Tr2)]
public class MediaProfile
{
    public string? Name;
    public ConfigurationSet? Configurations;
    [XmlAttribute] public string? token;
    [XmlAttribute] public bool @fixed;
}

[XmlType(Namespace = Ns.Tr2)]
public class ConfigurationSet
{
    public VideoSourceConfiguration? VideoSource;
    public VideoEncoder2Configuration? VideoEncoder;
    public PTZConfiguration? PTZ;
    public MetadataConfiguration? Metadata;
}

[XmlType(Namespace = Ns.Tr2)]
public class ConfigurationRef
{
    public string? Type;
    public string? Token;
}

[XmlType(Namespace = Ns.Tt)]
public class VideoSource
{
    public float Framerate;
    public VideoResolution? Resolution;
    [XmlAttribute] public string? token;
}

[XmlType(Namespace = Ns.Tt)]
public class IntRectangle
{
    [XmlAttribute] public int x;
    [XmlAttribute] public int y;
    [XmlAttribute] public int width;
    [XmlAttribute] public int height;
}

[XmlType(Namespace = Ns.Tt)]
public class VideoSourceConfiguration
{
    public string? Name;
    public int UseCount;
    public string? SourceToken;
    public IntRectangle? Bounds;
    [XmlAttribute] public string? token;
}

[XmlType(Namespace = Ns.Tt)] public enum VideoEncoding { JPEG, MPEG4, H264 }
[XmlType(Namespace = Ns.Tt)] public enum H264Profile { Baseline, Main, Extended, High }

[XmlType(Namespace = Ns.Tt)]
public class VideoResolution
{
    public int Width;
    public int Height;
}

[XmlType(Namespace = Ns.Tt)]
public class VideoResolution2
{
    public int Width;
    public int Height;
}

[XmlType(Namespace = Ns.Tt)]
public class VideoRateControl
{
    public int FrameRateLimit;
    public int EncodingInterval;
    public int BitrateLimit;
}

[XmlType(Namespace = Ns.Tt)]
public class VideoRateControl2
{
    public float FrameRateLimit;
    public int BitrateLimit;
    [XmlAttribute] public bool ConstantBitRate;
    [XmlIgnore] public bool ConstantBitRateSpecified = true;
}

[XmlType(Namespace = Ns.Tt)]
public class H264Configuration
{
    public int GovLength;
    public H264Profile H264Profile;
}

[XmlType(Namespace = Ns.Tt)]
public class MulticastConfiguration
{
    public IPAddress? Address;
    public int Port;
    public int TTL;
    public bool AutoStart;
}

[XmlType(Namespace = Ns.Tt)]
public class IPAddress
{
    public string? Type;
    public string? IPv4Address;
}

[XmlType(Namespace = Ns.Tt)]
public class VideoEncoderConfiguration
{
    public string? Name;
    public int UseCount;
    public VideoEncoding Encoding;
    public VideoResolution? Resolution;
    public float Quality;
    public VideoRateControl? RateControl;
    public H264Configuration? H264;
    public MulticastConfiguration? Multicast;
    [XmlElement(DataType = "duration")] public string? SessionTimeout;
    [XmlAttribute] public string? token;
}

[XmlType(Namespace = Ns.Tt)]
public class VideoEncoder2Configuration
{
    public string? Name;
    public int UseCount;
    public string? Encoding;
    public VideoResolution2? Resolution;
    public VideoRateControl2? RateControl;
    public MulticastConfiguration? Multicast;
    public float Quality;
    [XmlAttribute] public string? token;
    [XmlAttribute] public int GovLength;
    [XmlIgnore] public bool GovLengthSpecified;
    [XmlAttribute] public string? Profile;
}

[XmlType(Namespace = Ns.Tt)]
public class IntRange
{
    public int Min;
    public int Max;
}

[XmlType(Namespace = Ns.Tt)]
public class FloatRange
{
    public float Min;
    public float Max;
}

[XmlType(Namespace = Ns.Tt)]
public class H264Options
{
    [XmlElement("ResolutionsAvailable")] public VideoResolution[]? ResolutionsAvailable;
    public IntRange? GovLengthRange;
    public IntRange? FrameRateRange;
    public IntRange? EncodingIntervalRange;
}

[XmlType(Namespace = Ns.Tt)]
public class VideoEncoderConfigurationOptions
{
    public IntRange? QualityRange;
    public H264Options? H264;
}

[XmlType(Namespace = Ns.Tt)]
public class VideoEncoder2ConfigurationOptions
{
    public string? Encoding;
    public FloatRange? QualityRange;
    [XmlElement("ResolutionsAvailable")] public VideoResolution2[]? ResolutionsAvailable;
    public IntRange? BitrateRange;
    [XmlAttribute] public int[]? GovLengthRange;
    [XmlAttribute] public float[]? FrameRatesSupported;
    [XmlAttribute] public string[]? ProfilesSupported;
}

[XmlType(Namespace = Ns.Tt)] public enum StreamType { [XmlEnum("RTP-Unicast")] RTPUnicast, [XmlEnum("RTP-Multicast")] RTPMulticast }
[XmlType(Namespace = Ns.Tt)] public enum TransportProtocol { UDP, TCP, RTSP, HTTP }

[XmlType(Namespace = Ns.Tt)]
public class Transport
{
    public TransportProtocol Protocol;
}

[XmlType(Namespace = Ns.Tt)]
public class StreamSetup
{
    public StreamType Stream;
    public Transport? Transport;
}

[XmlType(Namespace = Ns.Tt)]
public class MediaUri
{
    [XmlElement(DataType = "anyURI")] public string? Uri;
    public bool InvalidAfterConnect;
    public bool InvalidAfterReboot;
    [XmlElement(DataType = "duration")] public string? Timeout;
}

[XmlType("Capabilities", Namespace = Ns.Trt)]
public class MediaServiceCapabilities
{
    [XmlAttribute] public bool SnapshotUri;
}

[XmlType("Capabilities2", Namespace = Ns.Tr2)]
public class Media2ServiceCapabilities
{
    [XmlAttribute] public bool SnapshotUri;
}

[XmlType(Namespace = Ns.Tr2)]
public class EncoderInstanceInfo
{
    public int Total;
}

[XmlType(Namespace = Ns.Tt)]
public class EventSubscription
{
    public FilterType? Filter;
}

[XmlType(Namespace = Ns.Tt)]
public class MetadataConfiguration
{
    public string? Name;
    public int UseCount;
    public EventSubscription? Events;
    public bool Analytics;
    [XmlIgnore] public bool AnalyticsSpecified = true;
    [XmlAttribute] public string? token;
}

// ---- device IO (tmd / tt)
[XmlType(Namespace = Ns.Tt)] public enum DigitalIdleState { closed, open }
[XmlType(Namespace = Ns.Tt)] public enum RelayIdleState { closed, open }
[XmlType(Namespace = Ns.Tt)] public enum RelayMode { Monostable, Bistable }

[XmlType(Namespace = Ns.Tt)]
public class DigitalInput
{
    [XmlAttribute] public string? token;
    [XmlAttribute] public DigitalIdleState IdleState;
    [XmlIgnore] public bool IdleStateSpecified = true;
}

[XmlType(Namespace = Ns.Tt)]
public class RelayOutputSettings
{
    public RelayMode Mode;
    [XmlElement(DataType = "duration")] public string? DelayTime;
    public RelayIdleState IdleState;
}

[XmlType(Namespace = Ns.Tt)]
public class RelayOutput
{
    public RelayOutputSettings? Properties;
    [XmlAttribute] public string? token;
}

// ---- PTZ (tptz / tt)
[XmlType(Namespace = Ns.Tt)]
public class Vector2D
{
    [XmlAttribute] public float x;
    [XmlAttribute] public float y;
    [XmlAttribute(DataType = "anyURI")] public string? space;
}

[XmlType(Namespace = Ns.Tt)]
public class Vector1D
{
    [XmlAttribute] public float x;
    [XmlAttribute(DataType = "anyURI")] public string? space;
}

[XmlType(Namespace = Ns.Tt)]
public class PTZSpeed
{
    public Vector2D? PanTilt;
    public Vector1D? Zoom;
}

[XmlType(Namespace = Ns.Tt)]
public class PTZVector
{
    public Vector2D? PanTilt;
    public Vector1D? Zoom;
}

[XmlType(Namespace = Ns.Tt)]
public class PTZPreset
{
    public string? Name;
    public PTZVector? PTZPosition;
    [XmlAttribute] public string? token;
}

[XmlType(Namespace = Ns.Tt)]
public class PTZPresetTourSupported
{
    public int MaximumNumberOfPresetTours;
}

[XmlType(Namespace = Ns.Tt)]
public class PTZNodeExtension
{
    public PTZPresetTourSupported? SupportedPresetTour;
}

[XmlType(Namespace = Ns.Tt)]
public class PTZNode
{
    public string? Name;
    public int MaximumNumberOfPresets;
    public bool HomeSupported;
    public PTZNodeExtension? Extension;
    [XmlAttribute] public string? token;
}

[XmlType(Namespace = Ns.Tt)]
public class PTZConfiguration
{
    public string? Name;
    public int UseCount;
    public string? NodeToken;
    [XmlElement(DataType = "anyURI")] public string? DefaultContinuousPanTiltVelocitySpace;
    [XmlElement(DataType = "anyURI")] public string? DefaultContinuousZoomVelocitySpace;
    [XmlAttribute] public string? token;
}

[XmlType(Namespace = Ns.Tt)]
public class Space2DDescription
{
    [XmlElement(DataType = "anyURI")] public string? URI;
    public FloatRange? XRange;
    public FloatRange? YRange;
}

[XmlType(Namespace = Ns.Tt)]
public class Space1DDescription
{
    [XmlElement(DataType = "anyURI")] public string? URI;
    public FloatRange? XRange;
}

[XmlType(Namespace = Ns.Tt)]
public class PTZSpaces
{
    [XmlElement("RelativePanTiltTranslationSpace")] public Space2DDescription[]? RelativePanTiltTranslationSpace;
    [XmlElement("RelativeZoomTranslationSpace")] public Space1DDescription[]? RelativeZoomTranslationSpace;
}

[XmlType(Namespace = Ns.Tt)]
public class PTZConfigurationOptions
{
    public PTZSpaces? Spaces;
}

[XmlType(Namespace = Ns.Tt)] public enum PTZPresetTourOperation { Start, Stop, Pause, Extended }

[XmlType(Namespace = Ns.Tt)]
public class PresetTour
{
    public string? Name;
    public bool AutoStart;
    [XmlAttribute] public string? token;
}

// ---- imaging (timg / tt)
[XmlType(Namespace = Ns.Tt)] public enum IrCutFilterMode { ON, OFF, AUTO }
[XmlType(Namespace = Ns.Tt)] public enum ExposureMode { AUTO, MANUAL }
[XmlType(Namespace = Ns.Tt)] public enum AutoFocusMode { AUTO, MANUAL }

[XmlType(Namespace = Ns.Tt)]
public class Exposure20
{
    public ExposureMode Mode;
    public float Iris;
    [XmlIgnore] public bool IrisSpecified;
}

[XmlType(Namespace = Ns.Tt)]
public class FocusConfiguration20
{
    public AutoFocusMode AutoFocusMode;
}

[XmlType(Namespace = Ns.Tt)]
public class ImagingSettings20
{
    public Exposure20? Exposure;
    public FocusConfiguration20? Focus;
    public IrCutFilterMode IrCutFilter;
    [XmlIgnore] public bool IrCutFilterSpecified;
}

[XmlType(Namespace = Ns.Tt)]
public class ContinuousFocus
{
    public float Speed;
}

[XmlType(Namespace = Ns.Tt)]
public class FocusMove
{
    public ContinuousFocus? Continuous;
}

// ---- events (tev / wsnt / wstop / wsa)
[XmlType(Namespace = Ns.Wsnt)]
public class FilterType
{
    [XmlAnyElement] public XmlElement[]? Any;
}

[XmlType(Namespace = Ns.Tev)]
public class CreatePullPointSubscriptionSubscriptionPolicy
{
    [XmlAnyElement] public XmlElement[]? Any;
}

[XmlType(Namespace = Ns.Wstop)]
public class TopicSetType
{
    [XmlAnyElement] public XmlElement[]? Any;
}

[XmlType(Namespace = Ns.Wsa)]
public class AttributedURIType
{
    [XmlText] public string? Value;
}

[XmlType(Namespace = Ns.Wsa)]
public class EndpointReferenceType
{
    public AttributedURIType? Address;
}

[XmlType(Namespace = Ns.Wsnt)]
public class TopicExpressionType
{
    [XmlAttribute(DataType = "anyURI")] public string? Dialect;
    [XmlText] public string? Value;
}

[XmlType(Namespace = Ns.Wsnt)]
public class NotificationMessageHolderTypeMessage
{
    [XmlAnyElement] public XmlElement? Any;
}

[XmlType(Namespace = Ns.Wsnt)]
public class NotificationMessageHolderType
{
    public EndpointReferenceType? SubscriptionReference;
    public TopicExpressionType? Topic;
    public EndpointReferenceType? ProducerReference;
    [XmlElement("Message")] public NotificationMessageHolderTypeMessage? MessageHolder;
    /// <summary>The tt:Message element the notification carries.</summary>
    [XmlIgnore] public XmlElement? Message => MessageHolder?.Any;
}
