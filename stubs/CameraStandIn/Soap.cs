// Part of the camera stand-in: answers the ONVIF SOAP 1.2 operations the ONVIF library calls (device, media,
// media2, PTZ, imaging, device IO, events with pull points) with one fixed camera: one video source, two profiles
// (H.264 64x48, the first with PTZ and metadata), one digital input and one relay. Unknown operations get an ActionNotSupported fault.
using System.Collections.Concurrent;
using System.Threading.Channels;
using System.Xml.Linq;

namespace CameraStandIn;

internal class Soap
{
    private const string Tt = "http://www.onvif.org/ver10/schema";
    private readonly Camera _camera;
    private readonly ConcurrentDictionary<string, Channel<string>> _pullPoints = new();
    private readonly ConcurrentDictionary<string, string> _presets = new() { ["1"] = "Preset_1" };
    private string _relayState = "closed";
    private int _nextId;

    public Soap(Camera camera) => _camera = camera;

    public void QueueInputEvent(bool state)
    {
        foreach (var queue in _pullPoints.Values)
            queue.Writer.TryWrite(Media.InputMessage(state, "Changed"));
    }

    public async Task<(int Status, string Body)> HandleAsync(string path, string request, CancellationToken token)
    {
        XElement operation;
        try { operation = XDocument.Parse(request).Root!.Elements().First(e => e.Name.LocalName == "Body").Elements().First(); }
        catch (Exception) { return (400, Envelope(Fault("s:Sender", "ter:WellFormed", "Malformed request"))); }
        var name = operation.Name.LocalName;
        var prefix = operation.Name.NamespaceName switch
        {
            "http://www.onvif.org/ver10/device/wsdl" => "tds",
            "http://www.onvif.org/ver10/media/wsdl" => "trt",
            "http://www.onvif.org/ver20/media/wsdl" => "tr2",
            "http://www.onvif.org/ver20/ptz/wsdl" => "tptz",
            "http://www.onvif.org/ver20/imaging/wsdl" => "timg",
            "http://www.onvif.org/ver10/deviceIO/wsdl" => "tmd",
            "http://www.onvif.org/ver10/events/wsdl" => "tev",
            "http://docs.oasis-open.org/wsn/b-2" => "wsnt",
            _ => "?"
        };
        _camera.Requests.Enqueue($"{prefix}:{name} {string.Concat(operation.Nodes().Select(n => n.ToString(SaveOptions.DisableFormatting)))}");
        string Value(string child) => operation.Descendants().FirstOrDefault(e => e.Name.LocalName == child)?.Value ?? "";
        var b = _camera.HttpBase;
        string? body = $"{prefix}:{name}" switch
        {
            "tds:GetCapabilities" => $"<tds:Capabilities><tt:Device><tt:XAddr>{b}/onvif/device_service</tt:XAddr></tt:Device>" +
                $"<tt:Events><tt:XAddr>{b}/onvif/event_service</tt:XAddr></tt:Events><tt:Imaging><tt:XAddr>{b}/onvif/imaging_service</tt:XAddr></tt:Imaging>" +
                $"<tt:Media><tt:XAddr>{b}/onvif/media_service</tt:XAddr></tt:Media><tt:PTZ><tt:XAddr>{b}/onvif/ptz_service</tt:XAddr></tt:PTZ></tds:Capabilities>",
            "tds:GetServices" => string.Concat(new[] { ("ver10/device", "device"), ("ver10/media", "media"), ("ver20/media", "media2"),
                ("ver20/ptz", "ptz"), ("ver20/imaging", "imaging"), ("ver10/deviceIO", "deviceio"), ("ver10/events", "event") }
                .Select(s => $"<tds:Service><tds:Namespace>http://www.onvif.org/{s.Item1}/wsdl</tds:Namespace><tds:XAddr>{b}/onvif/{s.Item2}_service</tds:XAddr>" +
                             "<tds:Version><tt:Major>2</tt:Major><tt:Minor>0</tt:Minor></tds:Version></tds:Service>")),
            "tds:GetDNS" => "<tds:DNSInformation><tt:FromDHCP>false</tt:FromDHCP></tds:DNSInformation>",
            "tds:SetRelayOutputSettings" => SetRelay(Value("IdleState")),
            "trt:GetProfiles" => $"<trt:Profiles token=\"Profile_1\" fixed=\"true\"><tt:Name>Profile_1</tt:Name>{SourceConfig("tt:VideoSourceConfiguration")}" +
                $"{EncoderConfig("tt:VideoEncoderConfiguration")}{PtzConfig("tt:PTZConfiguration")}{MetadataConfig("tt:MetadataConfiguration")}</trt:Profiles>" +
                $"<trt:Profiles token=\"Profile_2\" fixed=\"true\"><tt:Name>Profile_2</tt:Name>{SourceConfig("tt:VideoSourceConfiguration")}{EncoderConfig("tt:VideoEncoderConfiguration")}</trt:Profiles>",
            "tr2:GetProfiles" => $"<tr2:Profiles token=\"Profile_1\" fixed=\"true\"><tr2:Name>Profile_1</tr2:Name><tr2:Configurations>{SourceConfig("tr2:VideoSource")}" +
                $"{Encoder2Config("tr2:VideoEncoder")}{PtzConfig("tr2:PTZ")}{MetadataConfig("tr2:Metadata")}</tr2:Configurations></tr2:Profiles>" +
                $"<tr2:Profiles token=\"Profile_2\" fixed=\"true\"><tr2:Name>Profile_2</tr2:Name><tr2:Configurations>{SourceConfig("tr2:VideoSource")}" +
                $"{Encoder2Config("tr2:VideoEncoder")}</tr2:Configurations></tr2:Profiles>",
            "trt:GetVideoSources" => "<trt:VideoSources token=\"VideoSource_1\"><tt:Framerate>10</tt:Framerate>" +
                "<tt:Resolution><tt:Width>64</tt:Width><tt:Height>48</tt:Height></tt:Resolution></trt:VideoSources>",
            "trt:GetVideoSourceConfigurations" => SourceConfig("trt:Configurations"),
            "tr2:GetVideoSourceConfigurations" => SourceConfig("tr2:Configurations"),
            "trt:GetStreamUri" => MediaUri($"rtsp://127.0.0.1:{_camera.RtspPort}/stream1"),
            "tr2:GetStreamUri" => $"<tr2:Uri>rtsp://127.0.0.1:{_camera.RtspPort}/stream1</tr2:Uri>",
            "trt:GetSnapshotUri" => MediaUri($"{b}/snapshot.jpg"),
            "tr2:GetSnapshotUri" => $"<tr2:Uri>{b}/snapshot.jpg</tr2:Uri>",
            "trt:GetServiceCapabilities" => "<trt:Capabilities SnapshotUri=\"true\"/>",
            "tr2:GetServiceCapabilities" => "<tr2:Capabilities SnapshotUri=\"true\"/>",
            "trt:GetVideoEncoderConfigurationOptions" => "<trt:Options><tt:QualityRange><tt:Min>1</tt:Min><tt:Max>10</tt:Max></tt:QualityRange><tt:H264>" +
                "<tt:ResolutionsAvailable><tt:Width>64</tt:Width><tt:Height>48</tt:Height></tt:ResolutionsAvailable>" +
                "<tt:GovLengthRange><tt:Min>1</tt:Min><tt:Max>30</tt:Max></tt:GovLengthRange><tt:FrameRateRange><tt:Min>1</tt:Min><tt:Max>10</tt:Max></tt:FrameRateRange>" +
                "<tt:EncodingIntervalRange><tt:Min>1</tt:Min><tt:Max>1</tt:Max></tt:EncodingIntervalRange><tt:H264ProfilesSupported>Baseline</tt:H264ProfilesSupported></tt:H264></trt:Options>",
            "tr2:GetVideoEncoderConfigurationOptions" => "<tr2:Options GovLengthRange=\"1 30\" FrameRatesSupported=\"5 10\" ProfilesSupported=\"Baseline\">" +
                "<tt:Encoding>H264</tt:Encoding><tt:QualityRange><tt:Min>1</tt:Min><tt:Max>10</tt:Max></tt:QualityRange>" +
                "<tt:ResolutionsAvailable><tt:Width>64</tt:Width><tt:Height>48</tt:Height></tt:ResolutionsAvailable>" +
                "<tt:BitrateRange><tt:Min>64</tt:Min><tt:Max>4096</tt:Max></tt:BitrateRange></tr2:Options>",
            "trt:GetGuaranteedNumberOfVideoEncoderInstances" => "<trt:TotalNumber>2</trt:TotalNumber><trt:H264>2</trt:H264>",
            "tr2:GetVideoEncoderInstances" => "<tr2:Info><tr2:Codec><tr2:Encoding>H264</tr2:Encoding><tr2:Number>2</tr2:Number></tr2:Codec><tr2:Total>2</tr2:Total></tr2:Info>",
            "trt:GetVideoEncoderConfigurations" => EncoderConfig("trt:Configurations"),
            "trt:GetVideoEncoderConfiguration" => EncoderConfig("trt:Configuration"),
            "tr2:GetVideoEncoderConfigurations" => Encoder2Config("tr2:Configurations"),
            "tr2:GetMetadataConfigurations" => MetadataConfig("tr2:Configurations"),
            "trt:CreateProfile" => $"<trt:Profile token=\"Profile_{Interlocked.Increment(ref _nextId) + 2}\"><tt:Name>{Value("Name")}</tt:Name></trt:Profile>",
            "tr2:CreateProfile" => $"<tr2:Token>Profile_{Interlocked.Increment(ref _nextId) + 2}</tr2:Token>",
            "trt:DeleteProfile" or "tr2:DeleteProfile" or "trt:AddVideoEncoderConfiguration" or "trt:AddVideoSourceConfiguration"
                or "tr2:AddConfiguration" or "trt:SetVideoEncoderConfiguration" or "tr2:SetVideoEncoderConfiguration"
                or "tr2:SetMetadataConfiguration" => "",
            "tptz:GetPresets" => string.Concat(_presets.Select(p => $"<tptz:Preset token=\"{p.Value}\"><tt:Name>{p.Key}</tt:Name></tptz:Preset>")),
            "tptz:GetNodes" => "<tptz:PTZNode token=\"PTZNode_1\"><tt:Name>PTZNode_1</tt:Name><tt:MaximumNumberOfPresets>16</tt:MaximumNumberOfPresets>" +
                "<tt:HomeSupported>true</tt:HomeSupported><tt:Extension><tt:SupportedPresetTour><tt:MaximumNumberOfPresetTours>4</tt:MaximumNumberOfPresetTours>" +
                "</tt:SupportedPresetTour></tt:Extension></tptz:PTZNode>",
            "tptz:GetConfigurations" => PtzConfig("tptz:PTZConfiguration"),
            "tptz:GetConfigurationOptions" => "<tptz:PTZConfigurationOptions><tt:Spaces><tt:RelativePanTiltTranslationSpace>" +
                "<tt:URI>http://www.onvif.org/ver10/tptz/PanTiltSpaces/TranslationSpaceFov</tt:URI><tt:XRange><tt:Min>-180</tt:Min><tt:Max>180</tt:Max></tt:XRange>" +
                "<tt:YRange><tt:Min>-90</tt:Min><tt:Max>90</tt:Max></tt:YRange></tt:RelativePanTiltTranslationSpace><tt:RelativeZoomTranslationSpace>" +
                "<tt:URI>http://www.onvif.org/ver10/tptz/ZoomSpaces/TranslationSpaceFov</tt:URI><tt:XRange><tt:Min>0</tt:Min><tt:Max>32</tt:Max></tt:XRange>" +
                "</tt:RelativeZoomTranslationSpace></tt:Spaces></tptz:PTZConfigurationOptions>",
            "tptz:SetPreset" => $"<tptz:PresetToken>{_presets.GetOrAdd(Value("PresetName"), n => Value("PresetToken") is { Length: > 0 } t ? t : "Preset_" + n)}</tptz:PresetToken>",
            "tptz:CreatePresetTour" => "<tptz:PresetTourToken>Tour_1</tptz:PresetTourToken>",
            "tptz:SendAuxiliaryCommand" => "<tptz:AuxiliaryResponse>OK</tptz:AuxiliaryResponse>",
            "tptz:ContinuousMove" or "tptz:RelativeMove" or "tptz:Stop" or "tptz:GotoHomePosition" or "tptz:SetHomePosition" or "tptz:GotoPreset"
                or "tptz:RemovePreset" or "tptz:ModifyPresetTour" or "tptz:OperatePresetTour" or "tptz:RemovePresetTour" => "",
            "timg:GetImagingSettings" => "<timg:ImagingSettings><tt:Exposure><tt:Mode>AUTO</tt:Mode></tt:Exposure>" +
                "<tt:Focus><tt:AutoFocusMode>AUTO</tt:AutoFocusMode></tt:Focus><tt:IrCutFilter>AUTO</tt:IrCutFilter></timg:ImagingSettings>",
            "timg:SetImagingSettings" or "timg:Move" => "",
            "tmd:GetDigitalInputs" => "<tmd:DigitalInputs token=\"DigitalInput_1\" IdleState=\"closed\"/>",
            "tmd:SetDigitalInputConfigurations" => "",
            "tmd:GetRelayOutputs" => $"<tmd:RelayOutputs token=\"RelayOutput_1\"><tt:Properties><tt:Mode>Bistable</tt:Mode><tt:DelayTime>PT0S</tt:DelayTime>" +
                $"<tt:IdleState>{_relayState}</tt:IdleState></tt:Properties></tmd:RelayOutputs>",
            "tev:GetEventProperties" => EventProperties,
            "tev:CreatePullPointSubscription" => CreatePullPoint(),
            "tev:PullMessages" => await PullMessagesAsync(path, Value("Timeout"), token),
            "wsnt:Renew" => $"<wsnt:TerminationTime>{Time(60)}</wsnt:TerminationTime><wsnt:CurrentTime>{Time(0)}</wsnt:CurrentTime>",
            "wsnt:Unsubscribe" => Unsubscribe(path),
            _ => null
        };
        if (body == null)
            return (500, Envelope(Fault("s:Receiver", "ter:ActionNotSupported", $"{prefix}:{name} is not supported")));
        return (200, Envelope($"<{prefix}:{name}Response>{body}</{prefix}:{name}Response>"));
    }

    private string SetRelay(string idleState)
    {
        _relayState = idleState == "open" ? "open" : "closed";
        return "";
    }

    private static string Time(int seconds) => DateTime.UtcNow.AddSeconds(seconds).ToString("yyyy-MM-ddTHH:mm:ssZ");

    private static string MediaUri(string uri) =>
        $"<trt:MediaUri><tt:Uri>{uri}</tt:Uri><tt:InvalidAfterConnect>false</tt:InvalidAfterConnect><tt:InvalidAfterReboot>false</tt:InvalidAfterReboot><tt:Timeout>PT60S</tt:Timeout></trt:MediaUri>";

    private static string SourceConfig(string element) =>
        $"<{element} token=\"VSC_1\"><tt:Name>VSC_1</tt:Name><tt:UseCount>1</tt:UseCount><tt:SourceToken>VideoSource_1</tt:SourceToken>" +
        $"<tt:Bounds x=\"0\" y=\"0\" width=\"64\" height=\"48\"/></{element}>";

    private static string EncoderConfig(string element) =>
        $"<{element} token=\"VEC_1\"><tt:Name>VEC_1</tt:Name><tt:UseCount>1</tt:UseCount><tt:Encoding>H264</tt:Encoding>" +
        "<tt:Resolution><tt:Width>64</tt:Width><tt:Height>48</tt:Height></tt:Resolution><tt:Quality>5</tt:Quality>" +
        "<tt:RateControl><tt:FrameRateLimit>10</tt:FrameRateLimit><tt:EncodingInterval>1</tt:EncodingInterval><tt:BitrateLimit>512</tt:BitrateLimit></tt:RateControl>" +
        $"<tt:H264><tt:GovLength>10</tt:GovLength><tt:H264Profile>Baseline</tt:H264Profile></tt:H264><tt:SessionTimeout>PT60S</tt:SessionTimeout></{element}>";

    private static string Encoder2Config(string element) =>
        $"<{element} token=\"VEC_1\" GovLength=\"10\" Profile=\"Baseline\"><tt:Name>VEC_1</tt:Name><tt:UseCount>1</tt:UseCount><tt:Encoding>H264</tt:Encoding>" +
        "<tt:Resolution><tt:Width>64</tt:Width><tt:Height>48</tt:Height></tt:Resolution>" +
        $"<tt:RateControl ConstantBitRate=\"false\"><tt:FrameRateLimit>10</tt:FrameRateLimit><tt:BitrateLimit>512</tt:BitrateLimit></tt:RateControl><tt:Quality>5</tt:Quality></{element}>";

    private static string PtzConfig(string element) =>
        $"<{element} token=\"PTZC_1\"><tt:Name>PTZC_1</tt:Name><tt:UseCount>1</tt:UseCount><tt:NodeToken>PTZNode_1</tt:NodeToken>" +
        "<tt:DefaultContinuousPanTiltVelocitySpace>http://www.onvif.org/ver10/tptz/PanTiltSpaces/VelocityGenericSpace</tt:DefaultContinuousPanTiltVelocitySpace>" +
        $"<tt:DefaultContinuousZoomVelocitySpace>http://www.onvif.org/ver10/tptz/ZoomSpaces/VelocityGenericSpace</tt:DefaultContinuousZoomVelocitySpace></{element}>";

    private static string MetadataConfig(string element) =>
        $"<{element} token=\"MDC_1\"><tt:Name>MDC_1</tt:Name><tt:UseCount>1</tt:UseCount><tt:Events/><tt:Analytics>true</tt:Analytics></{element}>";

    private const string MessageDescription =
        "<tt:MessageDescription IsProperty=\"true\"><tt:Source><tt:SimpleItemDescription Name=\"{0}\" Type=\"tt:ReferenceToken\"/></tt:Source>" +
        "<tt:Data><tt:SimpleItemDescription Name=\"LogicalState\" Type=\"xs:boolean\"/></tt:Data></tt:MessageDescription>";

    private static readonly string EventProperties =
        "<tev:TopicNamespaceLocation>http://www.onvif.org/onvif/ver10/topics/topicns.xml</tev:TopicNamespaceLocation><wsnt:FixedTopicSet>true</wsnt:FixedTopicSet>" +
        "<wstop:TopicSet><tns1:Device><Trigger>" +
        $"<DigitalInput wstop:topic=\"true\">{string.Format(MessageDescription, "InputToken")}</DigitalInput>" +
        $"<Relay wstop:topic=\"true\">{string.Format(MessageDescription, "RelayToken")}</Relay>" +
        "</Trigger></tns1:Device></wstop:TopicSet>" +
        "<wsnt:TopicExpressionDialect>http://www.onvif.org/ver10/tev/topicExpression/ConcreteSet</wsnt:TopicExpressionDialect>" +
        "<tev:MessageContentFilterDialect>http://www.onvif.org/ver10/tev/messageContentFilter/ItemFilter</tev:MessageContentFilterDialect>" +
        "<tev:MessageContentSchemaLocation>http://www.onvif.org/onvif/ver10/schema/onvif.xsd</tev:MessageContentSchemaLocation>";

    private string CreatePullPoint()
    {
        var id = Interlocked.Increment(ref _nextId).ToString();
        var queue = Channel.CreateUnbounded<string>();
        queue.Writer.TryWrite(Media.InputMessage(_camera.InputState, "Initialized"));
        _pullPoints[id] = queue;
        return $"<tev:SubscriptionReference><wsa:Address>{_camera.HttpBase}/onvif/subscription/{id}</wsa:Address></tev:SubscriptionReference>" +
               $"<wsnt:CurrentTime>{Time(0)}</wsnt:CurrentTime><wsnt:TerminationTime>{Time(60)}</wsnt:TerminationTime>";
    }

    private string Unsubscribe(string path)
    {
        _pullPoints.TryRemove(path.Split('/').Last(), out _);
        return "";
    }

    /// <summary>Waits up to the asked timeout (at most 2 s) for input events of that pull point.</summary>
    private async Task<string?> PullMessagesAsync(string path, string timeout, CancellationToken token)
    {
        if (!_pullPoints.TryGetValue(path.Split('/').Last(), out var queue))
            return null;
        var messages = new List<string>();
        using var wait = CancellationTokenSource.CreateLinkedTokenSource(token);
        wait.CancelAfter(TimeSpan.FromSeconds(Math.Min(2, System.Xml.XmlConvert.ToTimeSpan(timeout is { Length: > 0 } ? timeout : "PT1S").TotalSeconds)));
        try
        {
            if (await queue.Reader.WaitToReadAsync(wait.Token))
                while (queue.Reader.TryRead(out var message)) messages.Add(message);
        }
        catch (OperationCanceledException) { }
        return $"<tev:CurrentTime>{Time(0)}</tev:CurrentTime><tev:TerminationTime>{Time(60)}</tev:TerminationTime>" +
               string.Concat(messages.Select(m => "<wsnt:NotificationMessage><wsnt:Topic Dialect=\"http://www.onvif.org/ver10/tev/topicExpression/ConcreteSet\">" +
                                                  $"tns1:Device/Trigger/DigitalInput</wsnt:Topic><wsnt:Message>{m}</wsnt:Message></wsnt:NotificationMessage>"));
    }

    private static string Fault(string code, string subcode, string reason) =>
        $"<s:Fault><s:Code><s:Value>{code}</s:Value><s:Subcode><s:Value>{subcode}</s:Value></s:Subcode></s:Code>" +
        $"<s:Reason><s:Text xml:lang=\"en\">{reason}</s:Text></s:Reason></s:Fault>";

    private static string Envelope(string body) =>
        "<?xml version=\"1.0\" encoding=\"UTF-8\"?><s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" " +
        $"xmlns:tt=\"{Tt}\" xmlns:tds=\"http://www.onvif.org/ver10/device/wsdl\" xmlns:trt=\"http://www.onvif.org/ver10/media/wsdl\" " +
        "xmlns:tr2=\"http://www.onvif.org/ver20/media/wsdl\" xmlns:tptz=\"http://www.onvif.org/ver20/ptz/wsdl\" " +
        "xmlns:timg=\"http://www.onvif.org/ver20/imaging/wsdl\" xmlns:tmd=\"http://www.onvif.org/ver10/deviceIO/wsdl\" " +
        "xmlns:tev=\"http://www.onvif.org/ver10/events/wsdl\" xmlns:wsnt=\"http://docs.oasis-open.org/wsn/b-2\" " +
        "xmlns:wstop=\"http://docs.oasis-open.org/wsn/t-1\" xmlns:wsa=\"http://www.w3.org/2005/08/addressing\" " +
        "xmlns:tns1=\"http://www.onvif.org/ver10/topics\" xmlns:ter=\"http://www.onvif.org/ver10/error\" " +
        $"xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><s:Body>{body}</s:Body></s:Envelope>";
}
