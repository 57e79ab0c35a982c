// Stands in for the project's generated ONVIF proxy (ServiceReference1): the PTZ service (tptz), written by hand
// with only the operations MeldaTro.Lib.Onvif calls. XmlSerializer message contracts as svcutil would make them.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace ServiceReference1;

[ServiceContract(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", ConfigurationName = "ServiceReference1.PTZ")]
[XmlSerializerFormat(SupportFaults = true)]
public interface PTZ
{
    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/GetPresets", ReplyAction = "*")]
    Task<GetPresetsResponse> GetPresetsAsync(GetPresetsRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/GetNodes", ReplyAction = "*")]
    Task<GetNodesResponse> GetNodesAsync(GetNodesRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/GetConfigurations", ReplyAction = "*")]
    Task<GetConfigurationsResponse> GetConfigurationsAsync(GetConfigurationsRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/GetConfigurationOptions", ReplyAction = "*")]
    Task<GetConfigurationOptionsResponse> GetConfigurationOptionsAsync(GetConfigurationOptionsRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/ContinuousMove", ReplyAction = "*")]
    Task<ContinuousMoveResponse> ContinuousMoveAsync(ContinuousMoveRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/RelativeMove", ReplyAction = "*")]
    Task<RelativeMoveResponse> RelativeMoveAsync(RelativeMoveRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/Stop", ReplyAction = "*")]
    Task<StopResponse> StopAsync(StopRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/GotoHomePosition", ReplyAction = "*")]
    Task<GotoHomePositionResponse> GotoHomePositionAsync(GotoHomePositionRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/SetHomePosition", ReplyAction = "*")]
    Task<SetHomePositionResponse> SetHomePositionAsync(SetHomePositionRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/SendAuxiliaryCommand", ReplyAction = "*")]
    Task<SendAuxiliaryCommandResponse> SendAuxiliaryCommandAsync(SendAuxiliaryCommandRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/GotoPreset", ReplyAction = "*")]
    Task<GotoPresetResponse> GotoPresetAsync(GotoPresetRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/SetPreset", ReplyAction = "*")]
    Task<SetPresetResponse> SetPresetAsync(SetPresetRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/RemovePreset", ReplyAction = "*")]
    Task<RemovePresetResponse> RemovePresetAsync(RemovePresetRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/CreatePresetTour", ReplyAction = "*")]
    Task<CreatePresetTourResponse> CreatePresetTourAsync(CreatePresetTourRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/ModifyPresetTour", ReplyAction = "*")]
    Task<ModifyPresetTourResponse> ModifyPresetTourAsync(ModifyPresetTourRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/OperatePresetTour", ReplyAction = "*")]
    Task<OperatePresetTourResponse> OperatePresetTourAsync(OperatePresetTourRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/ptz/wsdl/RemovePresetTour", ReplyAction = "*")]
    Task<RemovePresetTourResponse> RemovePresetTourAsync(RemovePresetTourRequest request);
}

public partial class PTZClient : ClientBase<PTZ>, PTZ
{
    public PTZClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

    Task<GetPresetsResponse> PTZ.GetPresetsAsync(GetPresetsRequest request) => Channel.GetPresetsAsync(request);

    public Task<GetPresetsResponse> GetPresetsAsync(string? profileToken) => Channel.GetPresetsAsync(new GetPresetsRequest(profileToken));

    Task<GetNodesResponse> PTZ.GetNodesAsync(GetNodesRequest request) => Channel.GetNodesAsync(request);

    public Task<GetNodesResponse> GetNodesAsync() => Channel.GetNodesAsync(new GetNodesRequest());

    Task<GetConfigurationsResponse> PTZ.GetConfigurationsAsync(GetConfigurationsRequest request) => Channel.GetConfigurationsAsync(request);

    public Task<GetConfigurationsResponse> GetConfigurationsAsync() => Channel.GetConfigurationsAsync(new GetConfigurationsRequest());

    Task<GetConfigurationOptionsResponse> PTZ.GetConfigurationOptionsAsync(GetConfigurationOptionsRequest request) => Channel.GetConfigurationOptionsAsync(request);

    public async Task<PTZConfigurationOptions?> GetConfigurationOptionsAsync(string? configurationToken) => (await Channel.GetConfigurationOptionsAsync(new GetConfigurationOptionsRequest(configurationToken))).PTZConfigurationOptions;

    Task<ContinuousMoveResponse> PTZ.ContinuousMoveAsync(ContinuousMoveRequest request) => Channel.ContinuousMoveAsync(request);

    public Task ContinuousMoveAsync(string? profileToken, PTZSpeed? velocity, string? timeout) => Channel.ContinuousMoveAsync(new ContinuousMoveRequest(profileToken, velocity, timeout));

    Task<RelativeMoveResponse> PTZ.RelativeMoveAsync(RelativeMoveRequest request) => Channel.RelativeMoveAsync(request);

    public Task RelativeMoveAsync(string? profileToken, PTZVector? translation, PTZSpeed? speed) => Channel.RelativeMoveAsync(new RelativeMoveRequest(profileToken, translation, speed));

    Task<StopResponse> PTZ.StopAsync(StopRequest request) => Channel.StopAsync(request);

    public Task StopAsync(string? profileToken, bool panTilt, bool zoom) => Channel.StopAsync(new StopRequest(profileToken, panTilt, zoom));

    Task<GotoHomePositionResponse> PTZ.GotoHomePositionAsync(GotoHomePositionRequest request) => Channel.GotoHomePositionAsync(request);

    public Task GotoHomePositionAsync(string? profileToken, PTZSpeed? speed) => Channel.GotoHomePositionAsync(new GotoHomePositionRequest(profileToken, speed));

    Task<SetHomePositionResponse> PTZ.SetHomePositionAsync(SetHomePositionRequest request) => Channel.SetHomePositionAsync(request);

    public Task SetHomePositionAsync(string? profileToken) => Channel.SetHomePositionAsync(new SetHomePositionRequest(profileToken));

    Task<SendAuxiliaryCommandResponse> PTZ.SendAuxiliaryCommandAsync(SendAuxiliaryCommandRequest request) => Channel.SendAuxiliaryCommandAsync(request);

    public async Task<string?> SendAuxiliaryCommandAsync(string? profileToken, string? auxiliaryData) => (await Channel.SendAuxiliaryCommandAsync(new SendAuxiliaryCommandRequest(profileToken, auxiliaryData))).AuxiliaryResponse;

    Task<GotoPresetResponse> PTZ.GotoPresetAsync(GotoPresetRequest request) => Channel.GotoPresetAsync(request);

    public Task GotoPresetAsync(string? profileToken, string? presetToken, PTZSpeed? speed) => Channel.GotoPresetAsync(new GotoPresetRequest(profileToken, presetToken, speed));

    public Task<SetPresetResponse> SetPresetAsync(SetPresetRequest request) => Channel.SetPresetAsync(request);

    Task<RemovePresetResponse> PTZ.RemovePresetAsync(RemovePresetRequest request) => Channel.RemovePresetAsync(request);

    public Task RemovePresetAsync(string? profileToken, string? presetToken) => Channel.RemovePresetAsync(new RemovePresetRequest(profileToken, presetToken));

    Task<CreatePresetTourResponse> PTZ.CreatePresetTourAsync(CreatePresetTourRequest request) => Channel.CreatePresetTourAsync(request);

    public async Task<string?> CreatePresetTourAsync(string? profileToken) => (await Channel.CreatePresetTourAsync(new CreatePresetTourRequest(profileToken))).PresetTourToken;

    Task<ModifyPresetTourResponse> PTZ.ModifyPresetTourAsync(ModifyPresetTourRequest request) => Channel.ModifyPresetTourAsync(request);

    public Task ModifyPresetTourAsync(string? profileToken, PresetTour? presetTour) => Channel.ModifyPresetTourAsync(new ModifyPresetTourRequest(profileToken, presetTour));

    Task<OperatePresetTourResponse> PTZ.OperatePresetTourAsync(OperatePresetTourRequest request) => Channel.OperatePresetTourAsync(request);

    public Task OperatePresetTourAsync(string? profileToken, string? presetTourToken, PTZPresetTourOperation? operation) => Channel.OperatePresetTourAsync(new OperatePresetTourRequest(profileToken, presetTourToken, operation));

    Task<RemovePresetTourResponse> PTZ.RemovePresetTourAsync(RemovePresetTourRequest request) => Channel.RemovePresetTourAsync(request);

    public Task RemovePresetTourAsync(string? profileToken, string? presetTourToken) => Channel.RemovePresetTourAsync(new RemovePresetTourRequest(profileToken, presetTourToken));
}

[MessageContract(WrapperName = "GetPresets", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class GetPresetsRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? ProfileToken;
    public GetPresetsRequest() { }
    public GetPresetsRequest(string? profileToken) { ProfileToken = profileToken; }
}

[MessageContract(WrapperName = "GetPresetsResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class GetPresetsResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] [XmlElement("Preset", Namespace = "http://www.onvif.org/ver20/ptz/wsdl")] public PTZPreset[]? Preset;
    public GetPresetsResponse() { }
    public GetPresetsResponse(PTZPreset[]? preset) { Preset = preset; }
}

[MessageContract(WrapperName = "GetNodes", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class GetNodesRequest
{
}

[MessageContract(WrapperName = "GetNodesResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class GetNodesResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] [XmlElement("PTZNode", Namespace = "http://www.onvif.org/ver20/ptz/wsdl")] public PTZNode[]? PTZNode;
    public GetNodesResponse() { }
    public GetNodesResponse(PTZNode[]? pTZNode) { PTZNode = pTZNode; }
}

[MessageContract(WrapperName = "GetConfigurations", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class GetConfigurationsRequest
{
}

[MessageContract(WrapperName = "GetConfigurationsResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class GetConfigurationsResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] [XmlElement("PTZConfiguration", Namespace = "http://www.onvif.org/ver20/ptz/wsdl")] public PTZConfiguration[]? PTZConfiguration;
    public GetConfigurationsResponse() { }
    public GetConfigurationsResponse(PTZConfiguration[]? pTZConfiguration) { PTZConfiguration = pTZConfiguration; }
}

[MessageContract(WrapperName = "GetConfigurationOptions", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class GetConfigurationOptionsRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? ConfigurationToken;
    public GetConfigurationOptionsRequest() { }
    public GetConfigurationOptionsRequest(string? configurationToken) { ConfigurationToken = configurationToken; }
}

[MessageContract(WrapperName = "GetConfigurationOptionsResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class GetConfigurationOptionsResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public PTZConfigurationOptions? PTZConfigurationOptions;
    public GetConfigurationOptionsResponse() { }
    public GetConfigurationOptionsResponse(PTZConfigurationOptions? pTZConfigurationOptions) { PTZConfigurationOptions = pTZConfigurationOptions; }
}

[MessageContract(WrapperName = "ContinuousMove", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class ContinuousMoveRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? ProfileToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 1)] public PTZSpeed? Velocity;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 2)] public string? Timeout;
    public ContinuousMoveRequest() { }
    public ContinuousMoveRequest(string? profileToken, PTZSpeed? velocity, string? timeout) { ProfileToken = profileToken; Velocity = velocity; Timeout = timeout; }
}

[MessageContract(WrapperName = "ContinuousMoveResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class ContinuousMoveResponse
{
}

[MessageContract(WrapperName = "RelativeMove", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class RelativeMoveRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? ProfileToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 1)] public PTZVector? Translation;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 2)] public PTZSpeed? Speed;
    public RelativeMoveRequest() { }
    public RelativeMoveRequest(string? profileToken, PTZVector? translation, PTZSpeed? speed) { ProfileToken = profileToken; Translation = translation; Speed = speed; }
}

[MessageContract(WrapperName = "RelativeMoveResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class RelativeMoveResponse
{
}

[MessageContract(WrapperName = "Stop", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class StopRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? ProfileToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 1)] public bool PanTilt;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 2)] public bool Zoom;
    public StopRequest() { }
    public StopRequest(string? profileToken, bool panTilt, bool zoom) { ProfileToken = profileToken; PanTilt = panTilt; Zoom = zoom; }
}

[MessageContract(WrapperName = "StopResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class StopResponse
{
}

[MessageContract(WrapperName = "GotoHomePosition", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class GotoHomePositionRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? ProfileToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 1)] public PTZSpeed? Speed;
    public GotoHomePositionRequest() { }
    public GotoHomePositionRequest(string? profileToken, PTZSpeed? speed) { ProfileToken = profileToken; Speed = speed; }
}

[MessageContract(WrapperName = "GotoHomePositionResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class GotoHomePositionResponse
{
}

[MessageContract(WrapperName = "SetHomePosition", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class SetHomePositionRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? ProfileToken;
    public SetHomePositionRequest() { }
    public SetHomePositionRequest(string? profileToken) { ProfileToken = profileToken; }
}

[MessageContract(WrapperName = "SetHomePositionResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class SetHomePositionResponse
{
}

[MessageContract(WrapperName = "SendAuxiliaryCommand", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class SendAuxiliaryCommandRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? ProfileToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 1)] public string? AuxiliaryData;
    public SendAuxiliaryCommandRequest() { }
    public SendAuxiliaryCommandRequest(string? profileToken, string? auxiliaryData) { ProfileToken = profileToken; AuxiliaryData = auxiliaryData; }
}

[MessageContract(WrapperName = "SendAuxiliaryCommandResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class SendAuxiliaryCommandResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? AuxiliaryResponse;
    public SendAuxiliaryCommandResponse() { }
    public SendAuxiliaryCommandResponse(string? auxiliaryResponse) { AuxiliaryResponse = auxiliaryResponse; }
}

[MessageContract(WrapperName = "GotoPreset", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class GotoPresetRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? ProfileToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 1)] public string? PresetToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 2)] public PTZSpeed? Speed;
    public GotoPresetRequest() { }
    public GotoPresetRequest(string? profileToken, string? presetToken, PTZSpeed? speed) { ProfileToken = profileToken; PresetToken = presetToken; Speed = speed; }
}

[MessageContract(WrapperName = "GotoPresetResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class GotoPresetResponse
{
}

[MessageContract(WrapperName = "SetPreset", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class SetPresetRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? ProfileToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 1)] public string? PresetName;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 2)] public string? PresetToken;
    public SetPresetRequest() { }
    public SetPresetRequest(string? profileToken, string? presetName, string? presetToken) { ProfileToken = profileToken; PresetName = presetName; PresetToken = presetToken; }
}

[MessageContract(WrapperName = "SetPresetResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class SetPresetResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? PresetToken;
    public SetPresetResponse() { }
    public SetPresetResponse(string? presetToken) { PresetToken = presetToken; }
}

[MessageContract(WrapperName = "RemovePreset", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class RemovePresetRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? ProfileToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 1)] public string? PresetToken;
    public RemovePresetRequest() { }
    public RemovePresetRequest(string? profileToken, string? presetToken) { ProfileToken = profileToken; PresetToken = presetToken; }
}

[MessageContract(WrapperName = "RemovePresetResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class RemovePresetResponse
{
}

[MessageContract(WrapperName = "CreatePresetTour", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class CreatePresetTourRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? ProfileToken;
    public CreatePresetTourRequest() { }
    public CreatePresetTourRequest(string? profileToken) { ProfileToken = profileToken; }
}

[MessageContract(WrapperName = "CreatePresetTourResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class CreatePresetTourResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? PresetTourToken;
    public CreatePresetTourResponse() { }
    public CreatePresetTourResponse(string? presetTourToken) { PresetTourToken = presetTourToken; }
}

[MessageContract(WrapperName = "ModifyPresetTour", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class ModifyPresetTourRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? ProfileToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 1)] public PresetTour? PresetTour;
    public ModifyPresetTourRequest() { }
    public ModifyPresetTourRequest(string? profileToken, PresetTour? presetTour) { ProfileToken = profileToken; PresetTour = presetTour; }
}

[MessageContract(WrapperName = "ModifyPresetTourResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class ModifyPresetTourResponse
{
}

[MessageContract(WrapperName = "OperatePresetTour", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class OperatePresetTourRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? ProfileToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 1)] public string? PresetTourToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 2)] public PTZPresetTourOperation? Operation;
    public OperatePresetTourRequest() { }
    public OperatePresetTourRequest(string? profileToken, string? presetTourToken, PTZPresetTourOperation? operation) { ProfileToken = profileToken; PresetTourToken = presetTourToken; Operation = operation; }
}

[MessageContract(WrapperName = "OperatePresetTourResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class OperatePresetTourResponse
{
}

[MessageContract(WrapperName = "RemovePresetTour", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class RemovePresetTourRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 0)] public string? ProfileToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/ptz/wsdl", Order = 1)] public string? PresetTourToken;
    public RemovePresetTourRequest() { }
    public RemovePresetTourRequest(string? profileToken, string? presetTourToken) { ProfileToken = profileToken; PresetTourToken = presetTourToken; }
}

[MessageContract(WrapperName = "RemovePresetTourResponse", WrapperNamespace = "http://www.onvif.org/ver20/ptz/wsdl", IsWrapped = true)]
public partial class RemovePresetTourResponse
{
}
