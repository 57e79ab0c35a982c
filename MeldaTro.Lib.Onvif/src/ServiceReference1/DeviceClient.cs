// Stands in for the project's generated ONVIF proxy (ServiceReference1): the Device service (tds), written by hand
// with only the operations MeldaTro.Lib.Onvif calls. XmlSerializer message contracts as svcutil would make them.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace ServiceReference1;

[ServiceContract(Namespace = "http://www.onvif.org/ver10/device/wsdl", ConfigurationName = "ServiceReference1.Device")]
[XmlSerializerFormat(SupportFaults = true)]
public interface Device
{
    [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/GetCapabilities", ReplyAction = "*")]
    Task<GetCapabilitiesResponse> GetCapabilitiesAsync(GetCapabilitiesRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/GetServices", ReplyAction = "*")]
    Task<GetServicesResponse> GetServicesAsync(GetServicesRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/GetDNS", ReplyAction = "*")]
    Task<GetDNSResponse> GetDNSAsync(GetDNSRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/SetRelayOutputSettings", ReplyAction = "*")]
    Task<SetRelayOutputSettingsResponse> SetRelayOutputSettingsAsync(SetRelayOutputSettingsRequest request);
}

public partial class DeviceClient : ClientBase<Device>, Device
{
    public DeviceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

    Task<GetCapabilitiesResponse> Device.GetCapabilitiesAsync(GetCapabilitiesRequest request) => Channel.GetCapabilitiesAsync(request);

    public Task<GetCapabilitiesResponse> GetCapabilitiesAsync(CapabilityCategory[]? category) => Channel.GetCapabilitiesAsync(new GetCapabilitiesRequest(category));

    Task<GetServicesResponse> Device.GetServicesAsync(GetServicesRequest request) => Channel.GetServicesAsync(request);

    public Task<GetServicesResponse> GetServicesAsync(bool includeCapability) => Channel.GetServicesAsync(new GetServicesRequest(includeCapability));

    Task<GetDNSResponse> Device.GetDNSAsync(GetDNSRequest request) => Channel.GetDNSAsync(request);

    public async Task<DNSInformation?> GetDNSAsync() => (await Channel.GetDNSAsync(new GetDNSRequest())).DNSInformation;

    Task<SetRelayOutputSettingsResponse> Device.SetRelayOutputSettingsAsync(SetRelayOutputSettingsRequest request) => Channel.SetRelayOutputSettingsAsync(request);

    public Task SetRelayOutputSettingsAsync(string? relayOutputToken, RelayOutputSettings? properties) => Channel.SetRelayOutputSettingsAsync(new SetRelayOutputSettingsRequest(relayOutputToken, properties));
}

[MessageContract(WrapperName = "GetCapabilities", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
public partial class GetCapabilitiesRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/device/wsdl", Order = 0)] [XmlElement("Category", Namespace = "http://www.onvif.org/ver10/device/wsdl")] public CapabilityCategory[]? Category;
    public GetCapabilitiesRequest() { }
    public GetCapabilitiesRequest(CapabilityCategory[]? category) { Category = category; }
}

[MessageContract(WrapperName = "GetCapabilitiesResponse", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
public partial class GetCapabilitiesResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/device/wsdl", Order = 0)] public Capabilities1? Capabilities;
    public GetCapabilitiesResponse() { }
    public GetCapabilitiesResponse(Capabilities1? capabilities) { Capabilities = capabilities; }
}

[MessageContract(WrapperName = "GetServices", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
public partial class GetServicesRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/device/wsdl", Order = 0)] public bool IncludeCapability;
    public GetServicesRequest() { }
    public GetServicesRequest(bool includeCapability) { IncludeCapability = includeCapability; }
}

[MessageContract(WrapperName = "GetServicesResponse", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
public partial class GetServicesResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/device/wsdl", Order = 0)] [XmlElement("Service", Namespace = "http://www.onvif.org/ver10/device/wsdl")] public Service[]? Service;
    public GetServicesResponse() { }
    public GetServicesResponse(Service[]? service) { Service = service; }
}

[MessageContract(WrapperName = "GetDNS", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
public partial class GetDNSRequest
{
}

[MessageContract(WrapperName = "GetDNSResponse", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
public partial class GetDNSResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/device/wsdl", Order = 0)] public DNSInformation? DNSInformation;
    public GetDNSResponse() { }
    public GetDNSResponse(DNSInformation? dNSInformation) { DNSInformation = dNSInformation; }
}

[MessageContract(WrapperName = "SetRelayOutputSettings", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
public partial class SetRelayOutputSettingsRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/device/wsdl", Order = 0)] public string? RelayOutputToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/device/wsdl", Order = 1)] public RelayOutputSettings? Properties;
    public SetRelayOutputSettingsRequest() { }
    public SetRelayOutputSettingsRequest(string? relayOutputToken, RelayOutputSettings? properties) { RelayOutputToken = relayOutputToken; Properties = properties; }
}

[MessageContract(WrapperName = "SetRelayOutputSettingsResponse", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
public partial class SetRelayOutputSettingsResponse
{
}
