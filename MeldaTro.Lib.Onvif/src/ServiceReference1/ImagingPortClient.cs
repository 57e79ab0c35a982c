// Stands in for the project's generated ONVIF proxy (ServiceReference1): the ImagingPort service (timg), written by hand
// with only the operations MeldaTro.Lib.Onvif calls. XmlSerializer message contracts as svcutil would make them.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace ServiceReference1;

[ServiceContract(Namespace = "http://www.onvif.org/ver20/imaging/wsdl", ConfigurationName = "ServiceReference1.ImagingPort")]
[XmlSerializerFormat(SupportFaults = true)]
public interface ImagingPort
{
    [OperationContract(Action = "http://www.onvif.org/ver20/imaging/wsdl/GetImagingSettings", ReplyAction = "*")]
    Task<GetImagingSettingsResponse> GetImagingSettingsAsync(GetImagingSettingsRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/imaging/wsdl/SetImagingSettings", ReplyAction = "*")]
    Task<SetImagingSettingsResponse> SetImagingSettingsAsync(SetImagingSettingsRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/imaging/wsdl/Move", ReplyAction = "*")]
    Task<MoveResponse> MoveAsync(MoveRequest request);
}

public partial class ImagingPortClient : ClientBase<ImagingPort>, ImagingPort
{
    public ImagingPortClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

    Task<GetImagingSettingsResponse> ImagingPort.GetImagingSettingsAsync(GetImagingSettingsRequest request) => Channel.GetImagingSettingsAsync(request);

    public async Task<ImagingSettings20?> GetImagingSettingsAsync(string? videoSourceToken) => (await Channel.GetImagingSettingsAsync(new GetImagingSettingsRequest(videoSourceToken))).ImagingSettings;

    Task<SetImagingSettingsResponse> ImagingPort.SetImagingSettingsAsync(SetImagingSettingsRequest request) => Channel.SetImagingSettingsAsync(request);

    public Task SetImagingSettingsAsync(string? videoSourceToken, ImagingSettings20? imagingSettings, bool forcePersistence) => Channel.SetImagingSettingsAsync(new SetImagingSettingsRequest(videoSourceToken, imagingSettings, forcePersistence));

    Task<MoveResponse> ImagingPort.MoveAsync(MoveRequest request) => Channel.MoveAsync(request);

    public Task MoveAsync(string? videoSourceToken, FocusMove? focus) => Channel.MoveAsync(new MoveRequest(videoSourceToken, focus));
}

[MessageContract(WrapperName = "GetImagingSettings", WrapperNamespace = "http://www.onvif.org/ver20/imaging/wsdl", IsWrapped = true)]
public partial class GetImagingSettingsRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/imaging/wsdl", Order = 0)] public string? VideoSourceToken;
    public GetImagingSettingsRequest() { }
    public GetImagingSettingsRequest(string? videoSourceToken) { VideoSourceToken = videoSourceToken; }
}

[MessageContract(WrapperName = "GetImagingSettingsResponse", WrapperNamespace = "http://www.onvif.org/ver20/imaging/wsdl", IsWrapped = true)]
public partial class GetImagingSettingsResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/imaging/wsdl", Order = 0)] public ImagingSettings20? ImagingSettings;
    public GetImagingSettingsResponse() { }
    public GetImagingSettingsResponse(ImagingSettings20? imagingSettings) { ImagingSettings = imagingSettings; }
}

[MessageContract(WrapperName = "SetImagingSettings", WrapperNamespace = "http://www.onvif.org/ver20/imaging/wsdl", IsWrapped = true)]
public partial class SetImagingSettingsRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/imaging/wsdl", Order = 0)] public string? VideoSourceToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/imaging/wsdl", Order = 1)] public ImagingSettings20? ImagingSettings;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/imaging/wsdl", Order = 2)] public bool ForcePersistence;
    public SetImagingSettingsRequest() { }
    public SetImagingSettingsRequest(string? videoSourceToken, ImagingSettings20? imagingSettings, bool forcePersistence) { VideoSourceToken = videoSourceToken; ImagingSettings = imagingSettings; ForcePersistence = forcePersistence; }
}

[MessageContract(WrapperName = "SetImagingSettingsResponse", WrapperNamespace = "http://www.onvif.org/ver20/imaging/wsdl", IsWrapped = true)]
public partial class SetImagingSettingsResponse
{
}

[MessageContract(WrapperName = "Move", WrapperNamespace = "http://www.onvif.org/ver20/imaging/wsdl", IsWrapped = true)]
public partial class MoveRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/imaging/wsdl", Order = 0)] public string? VideoSourceToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/imaging/wsdl", Order = 1)] public FocusMove? Focus;
    public MoveRequest() { }
    public MoveRequest(string? videoSourceToken, FocusMove? focus) { VideoSourceToken = videoSourceToken; Focus = focus; }
}

[MessageContract(WrapperName = "MoveResponse", WrapperNamespace = "http://www.onvif.org/ver20/imaging/wsdl", IsWrapped = true)]
public partial class MoveResponse
{
}
