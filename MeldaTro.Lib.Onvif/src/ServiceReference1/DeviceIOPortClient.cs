// Stands in for the project's generated ONVIF proxy (ServiceReference1): the DeviceIOPort service (tmd), written by hand
// with only the operations MeldaTro.Lib.Onvif calls. XmlSerializer message contracts as svcutil would make them.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace ServiceReference1;

[ServiceContract(Namespace = "http://www.onvif.org/ver10/deviceIO/wsdl", ConfigurationName = "ServiceReference1.DeviceIOPort")]
[XmlSerializerFormat(SupportFaults = true)]
public interface DeviceIOPort
{
    [OperationContract(Action = "http://www.onvif.org/ver10/deviceIO/wsdl/GetDigitalInputs", ReplyAction = "*")]
    Task<GetDigitalInputsResponse> GetDigitalInputsAsync(GetDigitalInputsRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver10/deviceIO/wsdl/SetDigitalInputConfigurations", ReplyAction = "*")]
    Task<SetDigitalInputConfigurationsResponse> SetDigitalInputConfigurationsAsync(SetDigitalInputConfigurationsRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver10/deviceIO/wsdl/GetRelayOutputs", ReplyAction = "*")]
    Task<GetRelayOutputsResponse> GetRelayOutputsAsync(GetRelayOutputsRequest request);
}

public partial class DeviceIOPortClient : ClientBase<DeviceIOPort>, DeviceIOPort
{
    public DeviceIOPortClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

    Task<GetDigitalInputsResponse> DeviceIOPort.GetDigitalInputsAsync(GetDigitalInputsRequest request) => Channel.GetDigitalInputsAsync(request);

    public Task<GetDigitalInputsResponse> GetDigitalInputsAsync() => Channel.GetDigitalInputsAsync(new GetDigitalInputsRequest());

    Task<SetDigitalInputConfigurationsResponse> DeviceIOPort.SetDigitalInputConfigurationsAsync(SetDigitalInputConfigurationsRequest request) => Channel.SetDigitalInputConfigurationsAsync(request);

    public Task SetDigitalInputConfigurationsAsync(DigitalInput[]? digitalInputs) => Channel.SetDigitalInputConfigurationsAsync(new SetDigitalInputConfigurationsRequest(digitalInputs));

    Task<GetRelayOutputsResponse> DeviceIOPort.GetRelayOutputsAsync(GetRelayOutputsRequest request) => Channel.GetRelayOutputsAsync(request);

    public Task<GetRelayOutputsResponse> GetRelayOutputsAsync() => Channel.GetRelayOutputsAsync(new GetRelayOutputsRequest());
}

[MessageContract(WrapperName = "GetDigitalInputs", WrapperNamespace = "http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped = true)]
public partial class GetDigitalInputsRequest
{
}

[MessageContract(WrapperName = "GetDigitalInputsResponse", WrapperNamespace = "http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped = true)]
public partial class GetDigitalInputsResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/deviceIO/wsdl", Order = 0)] [XmlElement("DigitalInputs", Namespace = "http://www.onvif.org/ver10/deviceIO/wsdl")] public DigitalInput[]? DigitalInputs;
    public GetDigitalInputsResponse() { }
    public GetDigitalInputsResponse(DigitalInput[]? digitalInputs) { DigitalInputs = digitalInputs; }
}

[MessageContract(WrapperName = "SetDigitalInputConfigurations", WrapperNamespace = "http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped = true)]
public partial class SetDigitalInputConfigurationsRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/deviceIO/wsdl", Order = 0)] [XmlElement("DigitalInputs", Namespace = "http://www.onvif.org/ver10/deviceIO/wsdl")] public DigitalInput[]? DigitalInputs;
    public SetDigitalInputConfigurationsRequest() { }
    public SetDigitalInputConfigurationsRequest(DigitalInput[]? digitalInputs) { DigitalInputs = digitalInputs; }
}

[MessageContract(WrapperName = "SetDigitalInputConfigurationsResponse", WrapperNamespace = "http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped = true)]
public partial class SetDigitalInputConfigurationsResponse
{
}

[MessageContract(WrapperName = "GetRelayOutputs", WrapperNamespace = "http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped = true)]
public partial class GetRelayOutputsRequest
{
}

[MessageContract(WrapperName = "GetRelayOutputsResponse", WrapperNamespace = "http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped = true)]
public partial class GetRelayOutputsResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/deviceIO/wsdl", Order = 0)] [XmlElement("RelayOutputs", Namespace = "http://www.onvif.org/ver10/deviceIO/wsdl")] public RelayOutput[]? RelayOutputs;
    public GetRelayOutputsResponse() { }
    public GetRelayOutputsResponse(RelayOutput[]? relayOutputs) { RelayOutputs = relayOutputs; }
}
