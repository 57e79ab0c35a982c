// Stands in for the project's generated ONVIF proxy (ServiceReference1): the Media2 service (tr2), written by hand
// with only the operations MeldaTro.Lib.Onvif calls. XmlSerializer message contracts as svcutil would make them.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace ServiceReference1;

[ServiceContract(Namespace = "http://www.onvif.org/ver20/media/wsdl", ConfigurationName = "ServiceReference1.Media2")]
[XmlSerializerFormat(SupportFaults = true)]
public interface Media2
{
    [OperationContract(Action = "http://www.onvif.org/ver20/media/wsdl/GetProfiles", ReplyAction = "*")]
    Task<GetProfilesResponse> GetProfilesAsync(GetProfilesRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/media/wsdl/GetStreamUri", ReplyAction = "*")]
    Task<GetStreamUriResponse> GetStreamUriAsync(GetStreamUriRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/media/wsdl/CreateProfile", ReplyAction = "*")]
    Task<CreateProfileResponse> CreateProfileAsync(CreateProfileRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/media/wsdl/GetVideoEncoderConfigurationOptions", ReplyAction = "*")]
    Task<GetVideoEncoderConfigurationOptionsResponse> GetVideoEncoderConfigurationOptionsAsync(GetVideoEncoderConfigurationOptionsRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/media/wsdl/GetVideoEncoderConfigurations", ReplyAction = "*")]
    Task<GetVideoEncoderConfigurationsResponse> GetVideoEncoderConfigurationsAsync(GetVideoEncoderConfigurationsRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/media/wsdl/SetVideoEncoderConfiguration", ReplyAction = "*")]
    Task<SetVideoEncoderConfigurationResponse> SetVideoEncoderConfigurationAsync(SetVideoEncoderConfigurationRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/media/wsdl/AddConfiguration", ReplyAction = "*")]
    Task<AddConfigurationResponse> AddConfigurationAsync(AddConfigurationRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/media/wsdl/DeleteProfile", ReplyAction = "*")]
    Task<DeleteProfileResponse> DeleteProfileAsync(DeleteProfileRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/media/wsdl/GetVideoSourceConfigurations", ReplyAction = "*")]
    Task<GetVideoSourceConfigurationsResponse> GetVideoSourceConfigurationsAsync(GetVideoSourceConfigurationsRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/media/wsdl/GetMetadataConfigurations", ReplyAction = "*")]
    Task<GetMetadataConfigurationsResponse> GetMetadataConfigurationsAsync(GetMetadataConfigurationsRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/media/wsdl/SetMetadataConfiguration", ReplyAction = "*")]
    Task<SetMetadataConfigurationResponse> SetMetadataConfigurationAsync(SetMetadataConfigurationRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/media/wsdl/GetServiceCapabilities", ReplyAction = "*")]
    Task<GetServiceCapabilitiesResponse> GetServiceCapabilitiesAsync(GetServiceCapabilitiesRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/media/wsdl/GetSnapshotUri", ReplyAction = "*")]
    Task<GetSnapshotUriResponse> GetSnapshotUriAsync(GetSnapshotUriRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver20/media/wsdl/GetVideoEncoderInstances", ReplyAction = "*")]
    Task<GetVideoEncoderInstancesResponse> GetVideoEncoderInstancesAsync(GetVideoEncoderInstancesRequest request);
}

public partial class Media2Client : ClientBase<Media2>, Media2
{
    public Media2Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

    Task<GetProfilesResponse> Media2.GetProfilesAsync(GetProfilesRequest request) => Channel.GetProfilesAsync(request);

    public Task<GetProfilesResponse> GetProfilesAsync(string? token, string[]? type) => Channel.GetProfilesAsync(new GetProfilesRequest(token, type));

    Task<GetStreamUriResponse> Media2.GetStreamUriAsync(GetStreamUriRequest request) => Channel.GetStreamUriAsync(request);

    public Task<GetStreamUriResponse> GetStreamUriAsync(string? protocol, string? profileToken) => Channel.GetStreamUriAsync(new GetStreamUriRequest(protocol, profileToken));

    Task<CreateProfileResponse> Media2.CreateProfileAsync(CreateProfileRequest request) => Channel.CreateProfileAsync(request);

    public Task<CreateProfileResponse> CreateProfileAsync(string? name, ConfigurationRef[]? configuration) => Channel.CreateProfileAsync(new CreateProfileRequest(name, configuration));

    Task<GetVideoEncoderConfigurationOptionsResponse> Media2.GetVideoEncoderConfigurationOptionsAsync(GetVideoEncoderConfigurationOptionsRequest request) => Channel.GetVideoEncoderConfigurationOptionsAsync(request);

    public Task<GetVideoEncoderConfigurationOptionsResponse> GetVideoEncoderConfigurationOptionsAsync(string? configurationToken, string? profileToken) => Channel.GetVideoEncoderConfigurationOptionsAsync(new GetVideoEncoderConfigurationOptionsRequest(configurationToken, profileToken));

    Task<GetVideoEncoderConfigurationsResponse> Media2.GetVideoEncoderConfigurationsAsync(GetVideoEncoderConfigurationsRequest request) => Channel.GetVideoEncoderConfigurationsAsync(request);

    public Task<GetVideoEncoderConfigurationsResponse> GetVideoEncoderConfigurationsAsync(string? configurationToken, string? profileToken) => Channel.GetVideoEncoderConfigurationsAsync(new GetVideoEncoderConfigurationsRequest(configurationToken, profileToken));

    Task<SetVideoEncoderConfigurationResponse> Media2.SetVideoEncoderConfigurationAsync(SetVideoEncoderConfigurationRequest request) => Channel.SetVideoEncoderConfigurationAsync(request);

    public Task SetVideoEncoderConfigurationAsync(VideoEncoder2Configuration? configuration) => Channel.SetVideoEncoderConfigurationAsync(new SetVideoEncoderConfigurationRequest(configuration));

    Task<AddConfigurationResponse> Media2.AddConfigurationAsync(AddConfigurationRequest request) => Channel.AddConfigurationAsync(request);

    public Task AddConfigurationAsync(string? profileToken, string? name, ConfigurationRef[]? configuration) => Channel.AddConfigurationAsync(new AddConfigurationRequest(profileToken, name, configuration));

    Task<DeleteProfileResponse> Media2.DeleteProfileAsync(DeleteProfileRequest request) => Channel.DeleteProfileAsync(request);

    public Task DeleteProfileAsync(string? token) => Channel.DeleteProfileAsync(new DeleteProfileRequest(token));

    Task<GetVideoSourceConfigurationsResponse> Media2.GetVideoSourceConfigurationsAsync(GetVideoSourceConfigurationsRequest request) => Channel.GetVideoSourceConfigurationsAsync(request);

    public Task<GetVideoSourceConfigurationsResponse> GetVideoSourceConfigurationsAsync(string? configurationToken, string? profileToken) => Channel.GetVideoSourceConfigurationsAsync(new GetVideoSourceConfigurationsRequest(configurationToken, profileToken));

    Task<GetMetadataConfigurationsResponse> Media2.GetMetadataConfigurationsAsync(GetMetadataConfigurationsRequest request) => Channel.GetMetadataConfigurationsAsync(request);

    public Task<GetMetadataConfigurationsResponse> GetMetadataConfigurationsAsync(string? configurationToken, string? profileToken) => Channel.GetMetadataConfigurationsAsync(new GetMetadataConfigurationsRequest(configurationToken, profileToken));

    Task<SetMetadataConfigurationResponse> Media2.SetMetadataConfigurationAsync(SetMetadataConfigurationRequest request) => Channel.SetMetadataConfigurationAsync(request);

    public Task SetMetadataConfigurationAsync(MetadataConfiguration? configuration) => Channel.SetMetadataConfigurationAsync(new SetMetadataConfigurationRequest(configuration));

    Task<GetServiceCapabilitiesResponse> Media2.GetServiceCapabilitiesAsync(GetServiceCapabilitiesRequest request) => Channel.GetServiceCapabilitiesAsync(request);

    public async Task<Media2ServiceCapabilities?> GetServiceCapabilitiesAsync() => (await Channel.GetServiceCapabilitiesAsync(new GetServiceCapabilitiesRequest())).Capabilities;

    Task<GetSnapshotUriResponse> Media2.GetSnapshotUriAsync(GetSnapshotUriRequest request) => Channel.GetSnapshotUriAsync(request);

    public Task<GetSnapshotUriResponse> GetSnapshotUriAsync(string? profileToken) => Channel.GetSnapshotUriAsync(new GetSnapshotUriRequest(profileToken));

    Task<GetVideoEncoderInstancesResponse> Media2.GetVideoEncoderInstancesAsync(GetVideoEncoderInstancesRequest request) => Channel.GetVideoEncoderInstancesAsync(request);

    public async Task<EncoderInstanceInfo?> GetVideoEncoderInstancesAsync(string? configurationToken) => (await Channel.GetVideoEncoderInstancesAsync(new GetVideoEncoderInstancesRequest(configurationToken))).Info;
}

[MessageContract(WrapperName = "GetProfiles", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetProfilesRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public string? Token;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 1)] [XmlElement("Type", Namespace = "http://www.onvif.org/ver20/media/wsdl")] public string[]? Type;
    public GetProfilesRequest() { }
    public GetProfilesRequest(string? token, string[]? type) { Token = token; Type = type; }
}

[MessageContract(WrapperName = "GetProfilesResponse", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetProfilesResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] [XmlElement("Profiles", Namespace = "http://www.onvif.org/ver20/media/wsdl")] public MediaProfile[]? Profiles;
    public GetProfilesResponse() { }
    public GetProfilesResponse(MediaProfile[]? profiles) { Profiles = profiles; }
}

[MessageContract(WrapperName = "GetStreamUri", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetStreamUriRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public string? Protocol;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 1)] public string? ProfileToken;
    public GetStreamUriRequest() { }
    public GetStreamUriRequest(string? protocol, string? profileToken) { Protocol = protocol; ProfileToken = profileToken; }
}

[MessageContract(WrapperName = "GetStreamUriResponse", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetStreamUriResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public string? Uri;
    public GetStreamUriResponse() { }
    public GetStreamUriResponse(string? uri) { Uri = uri; }
}

[MessageContract(WrapperName = "CreateProfile", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class CreateProfileRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public string? Name;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 1)] [XmlElement("Configuration", Namespace = "http://www.onvif.org/ver20/media/wsdl")] public ConfigurationRef[]? Configuration;
    public CreateProfileRequest() { }
    public CreateProfileRequest(string? name, ConfigurationRef[]? configuration) { Name = name; Configuration = configuration; }
}

[MessageContract(WrapperName = "CreateProfileResponse", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class CreateProfileResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public string? Token;
    public CreateProfileResponse() { }
    public CreateProfileResponse(string? token) { Token = token; }
}

[MessageContract(WrapperName = "GetVideoEncoderConfigurationOptions", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetVideoEncoderConfigurationOptionsRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public string? ConfigurationToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 1)] public string? ProfileToken;
    public GetVideoEncoderConfigurationOptionsRequest() { }
    public GetVideoEncoderConfigurationOptionsRequest(string? configurationToken, string? profileToken) { ConfigurationToken = configurationToken; ProfileToken = profileToken; }
}

[MessageContract(WrapperName = "GetVideoEncoderConfigurationOptionsResponse", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetVideoEncoderConfigurationOptionsResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] [XmlElement("Options", Namespace = "http://www.onvif.org/ver20/media/wsdl")] public VideoEncoder2ConfigurationOptions[]? Options;
    public GetVideoEncoderConfigurationOptionsResponse() { }
    public GetVideoEncoderConfigurationOptionsResponse(VideoEncoder2ConfigurationOptions[]? options) { Options = options; }
}

[MessageContract(WrapperName = "GetVideoEncoderConfigurations", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetVideoEncoderConfigurationsRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public string? ConfigurationToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 1)] public string? ProfileToken;
    public GetVideoEncoderConfigurationsRequest() { }
    public GetVideoEncoderConfigurationsRequest(string? configurationToken, string? profileToken) { ConfigurationToken = configurationToken; ProfileToken = profileToken; }
}

[MessageContract(WrapperName = "GetVideoEncoderConfigurationsResponse", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetVideoEncoderConfigurationsResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] [XmlElement("Configurations", Namespace = "http://www.onvif.org/ver20/media/wsdl")] public VideoEncoder2Configuration[]? Configurations;
    public GetVideoEncoderConfigurationsResponse() { }
    public GetVideoEncoderConfigurationsResponse(VideoEncoder2Configuration[]? configurations) { Configurations = configurations; }
}

[MessageContract(WrapperName = "SetVideoEncoderConfiguration", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class SetVideoEncoderConfigurationRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public VideoEncoder2Configuration? Configuration;
    public SetVideoEncoderConfigurationRequest() { }
    public SetVideoEncoderConfigurationRequest(VideoEncoder2Configuration? configuration) { Configuration = configuration; }
}

[MessageContract(WrapperName = "SetVideoEncoderConfigurationResponse", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class SetVideoEncoderConfigurationResponse
{
}

[MessageContract(WrapperName = "AddConfiguration", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class AddConfigurationRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public string? ProfileToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 1)] public string? Name;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 2)] [XmlElement("Configuration", Namespace = "http://www.onvif.org/ver20/media/wsdl")] public ConfigurationRef[]? Configuration;
    public AddConfigurationRequest() { }
    public AddConfigurationRequest(string? profileToken, string? name, ConfigurationRef[]? configuration) { ProfileToken = profileToken; Name = name; Configuration = configuration; }
}

[MessageContract(WrapperName = "AddConfigurationResponse", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class AddConfigurationResponse
{
}

[MessageContract(WrapperName = "DeleteProfile", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class DeleteProfileRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public string? Token;
    public DeleteProfileRequest() { }
    public DeleteProfileRequest(string? token) { Token = token; }
}

[MessageContract(WrapperName = "DeleteProfileResponse", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class DeleteProfileResponse
{
}

[MessageContract(WrapperName = "GetVideoSourceConfigurations", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetVideoSourceConfigurationsRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public string? ConfigurationToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 1)] public string? ProfileToken;
    public GetVideoSourceConfigurationsRequest() { }
    public GetVideoSourceConfigurationsRequest(string? configurationToken, string? profileToken) { ConfigurationToken = configurationToken; ProfileToken = profileToken; }
}

[MessageContract(WrapperName = "GetVideoSourceConfigurationsResponse", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetVideoSourceConfigurationsResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] [XmlElement("Configurations", Namespace = "http://www.onvif.org/ver20/media/wsdl")] public VideoSourceConfiguration[]? Configurations;
    public GetVideoSourceConfigurationsResponse() { }
    public GetVideoSourceConfigurationsResponse(VideoSourceConfiguration[]? configurations) { Configurations = configurations; }
}

[MessageContract(WrapperName = "GetMetadataConfigurations", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetMetadataConfigurationsRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public string? ConfigurationToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 1)] public string? ProfileToken;
    public GetMetadataConfigurationsRequest() { }
    public GetMetadataConfigurationsRequest(string? configurationToken, string? profileToken) { ConfigurationToken = configurationToken; ProfileToken = profileToken; }
}

[MessageContract(WrapperName = "GetMetadataConfigurationsResponse", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetMetadataConfigurationsResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] [XmlElement("Configurations", Namespace = "http://www.onvif.org/ver20/media/wsdl")] public MetadataConfiguration[]? Configurations;
    public GetMetadataConfigurationsResponse() { }
    public GetMetadataConfigurationsResponse(MetadataConfiguration[]? configurations) { Configurations = configurations; }
}

[MessageContract(WrapperName = "SetMetadataConfiguration", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class SetMetadataConfigurationRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public MetadataConfiguration? Configuration;
    public SetMetadataConfigurationRequest() { }
    public SetMetadataConfigurationRequest(MetadataConfiguration? configuration) { Configuration = configuration; }
}

[MessageContract(WrapperName = "SetMetadataConfigurationResponse", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class SetMetadataConfigurationResponse
{
}

[MessageContract(WrapperName = "GetServiceCapabilities", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetServiceCapabilitiesRequest
{
}

[MessageContract(WrapperName = "GetServiceCapabilitiesResponse", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetServiceCapabilitiesResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public Media2ServiceCapabilities? Capabilities;
    public GetServiceCapabilitiesResponse() { }
    public GetServiceCapabilitiesResponse(Media2ServiceCapabilities? capabilities) { Capabilities = capabilities; }
}

[MessageContract(WrapperName = "GetSnapshotUri", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetSnapshotUriRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public string? ProfileToken;
    public GetSnapshotUriRequest() { }
    public GetSnapshotUriRequest(string? profileToken) { ProfileToken = profileToken; }
}

[MessageContract(WrapperName = "GetSnapshotUriResponse", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetSnapshotUriResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public string? Uri;
    public GetSnapshotUriResponse() { }
    public GetSnapshotUriResponse(string? uri) { Uri = uri; }
}

[MessageContract(WrapperName = "GetVideoEncoderInstances", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetVideoEncoderInstancesRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public string? ConfigurationToken;
    public GetVideoEncoderInstancesRequest() { }
    public GetVideoEncoderInstancesRequest(string? configurationToken) { ConfigurationToken = configurationToken; }
}

[MessageContract(WrapperName = "GetVideoEncoderInstancesResponse", WrapperNamespace = "http://www.onvif.org/ver20/media/wsdl", IsWrapped = true)]
public partial class GetVideoEncoderInstancesResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver20/media/wsdl", Order = 0)] public EncoderInstanceInfo? Info;
    public GetVideoEncoderInstancesResponse() { }
    public GetVideoEncoderInstancesResponse(EncoderInstanceInfo? info) { Info = info; }
}
