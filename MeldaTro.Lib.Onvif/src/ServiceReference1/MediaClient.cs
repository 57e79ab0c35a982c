// Stands in for the project's generated ONVIF proxy (ServiceReference1): the Media service (trt), written by hand
// with only the operations MeldaTro.Lib.Onvif calls. XmlSerializer message contracts as svcutil would make them.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace ServiceReference1;

[ServiceContract(Namespace = "http://www.onvif.org/ver10/media/wsdl", ConfigurationName = "ServiceReference1.Media")]
[XmlSerializerFormat(SupportFaults = true)]
public interface Media
{
    [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetProfiles", ReplyAction = "*")]
    Task<GetProfilesResponse1> GetProfilesAsync(GetProfilesRequest1 request);

    [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoSources", ReplyAction = "*")]
    Task<GetVideoSourcesResponse> GetVideoSourcesAsync(GetVideoSourcesRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetStreamUri", ReplyAction = "*")]
    Task<GetStreamUriResponse1> GetStreamUriAsync(GetStreamUriRequest1 request);

    [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetServiceCapabilities", ReplyAction = "*")]
    Task<GetServiceCapabilitiesResponse1> GetServiceCapabilitiesAsync(GetServiceCapabilitiesRequest1 request);

    [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetSnapshotUri", ReplyAction = "*")]
    Task<GetSnapshotUriResponse1> GetSnapshotUriAsync(GetSnapshotUriRequest1 request);

    [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurationOptions", ReplyAction = "*")]
    Task<GetVideoEncoderConfigurationOptionsResponse1> GetVideoEncoderConfigurationOptionsAsync(GetVideoEncoderConfigurationOptionsRequest1 request);

    [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetGuaranteedNumberOfVideoEncoderInstances", ReplyAction = "*")]
    Task<GetGuaranteedNumberOfVideoEncoderInstancesResponse> GetGuaranteedNumberOfVideoEncoderInstancesAsync(GetGuaranteedNumberOfVideoEncoderInstancesRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/CreateProfile", ReplyAction = "*")]
    Task<CreateProfileResponse1> CreateProfileAsync(CreateProfileRequest1 request);

    [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/DeleteProfile", ReplyAction = "*")]
    Task<DeleteProfileResponse1> DeleteProfileAsync(DeleteProfileRequest1 request);

    [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurations", ReplyAction = "*")]
    Task<GetVideoEncoderConfigurationsResponse1> GetVideoEncoderConfigurationsAsync(GetVideoEncoderConfigurationsRequest1 request);

    [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/AddVideoEncoderConfiguration", ReplyAction = "*")]
    Task<AddVideoEncoderConfigurationResponse> AddVideoEncoderConfigurationAsync(AddVideoEncoderConfigurationRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/SetVideoEncoderConfiguration", ReplyAction = "*")]
    Task<SetVideoEncoderConfigurationResponse1> SetVideoEncoderConfigurationAsync(SetVideoEncoderConfigurationRequest1 request);

    [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfiguration", ReplyAction = "*")]
    Task<GetVideoEncoderConfigurationResponse> GetVideoEncoderConfigurationAsync(GetVideoEncoderConfigurationRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfigurations", ReplyAction = "*")]
    Task<GetVideoSourceConfigurationsResponse1> GetVideoSourceConfigurationsAsync(GetVideoSourceConfigurationsRequest1 request);

    [OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/AddVideoSourceConfiguration", ReplyAction = "*")]
    Task<AddVideoSourceConfigurationResponse> AddVideoSourceConfigurationAsync(AddVideoSourceConfigurationRequest request);
}

public partial class MediaClient : ClientBase<Media>, Media
{
    public MediaClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

    Task<GetProfilesResponse1> Media.GetProfilesAsync(GetProfilesRequest1 request) => Channel.GetProfilesAsync(request);

    public Task<GetProfilesResponse1> GetProfilesAsync() => Channel.GetProfilesAsync(new GetProfilesRequest1());

    Task<GetVideoSourcesResponse> Media.GetVideoSourcesAsync(GetVideoSourcesRequest request) => Channel.GetVideoSourcesAsync(request);

    public Task<GetVideoSourcesResponse> GetVideoSourcesAsync() => Channel.GetVideoSourcesAsync(new GetVideoSourcesRequest());

    Task<GetStreamUriResponse1> Media.GetStreamUriAsync(GetStreamUriRequest1 request) => Channel.GetStreamUriAsync(request);

    public async Task<MediaUri?> GetStreamUriAsync(StreamSetup? streamSetup, string? profileToken) => (await Channel.GetStreamUriAsync(new GetStreamUriRequest1(streamSetup, profileToken))).MediaUri;

    Task<GetServiceCapabilitiesResponse1> Media.GetServiceCapabilitiesAsync(GetServiceCapabilitiesRequest1 request) => Channel.GetServiceCapabilitiesAsync(request);

    public async Task<MediaServiceCapabilities?> GetServiceCapabilitiesAsync() => (await Channel.GetServiceCapabilitiesAsync(new GetServiceCapabilitiesRequest1())).Capabilities;

    Task<GetSnapshotUriResponse1> Media.GetSnapshotUriAsync(GetSnapshotUriRequest1 request) => Channel.GetSnapshotUriAsync(request);

    public async Task<MediaUri?> GetSnapshotUriAsync(string? profileToken) => (await Channel.GetSnapshotUriAsync(new GetSnapshotUriRequest1(profileToken))).MediaUri;

    Task<GetVideoEncoderConfigurationOptionsResponse1> Media.GetVideoEncoderConfigurationOptionsAsync(GetVideoEncoderConfigurationOptionsRequest1 request) => Channel.GetVideoEncoderConfigurationOptionsAsync(request);

    public async Task<VideoEncoderConfigurationOptions?> GetVideoEncoderConfigurationOptionsAsync(string? configurationToken, string? profileToken) => (await Channel.GetVideoEncoderConfigurationOptionsAsync(new GetVideoEncoderConfigurationOptionsRequest1(configurationToken, profileToken))).Options;

    public Task<GetGuaranteedNumberOfVideoEncoderInstancesResponse> GetGuaranteedNumberOfVideoEncoderInstancesAsync(GetGuaranteedNumberOfVideoEncoderInstancesRequest request) => Channel.GetGuaranteedNumberOfVideoEncoderInstancesAsync(request);

    Task<CreateProfileResponse1> Media.CreateProfileAsync(CreateProfileRequest1 request) => Channel.CreateProfileAsync(request);

    public async Task<Profile?> CreateProfileAsync(string? name, string? token) => (await Channel.CreateProfileAsync(new CreateProfileRequest1(name, token))).Profile;

    Task<DeleteProfileResponse1> Media.DeleteProfileAsync(DeleteProfileRequest1 request) => Channel.DeleteProfileAsync(request);

    public Task DeleteProfileAsync(string? profileToken) => Channel.DeleteProfileAsync(new DeleteProfileRequest1(profileToken));

    Task<GetVideoEncoderConfigurationsResponse1> Media.GetVideoEncoderConfigurationsAsync(GetVideoEncoderConfigurationsRequest1 request) => Channel.GetVideoEncoderConfigurationsAsync(request);

    public Task<GetVideoEncoderConfigurationsResponse1> GetVideoEncoderConfigurationsAsync() => Channel.GetVideoEncoderConfigurationsAsync(new GetVideoEncoderConfigurationsRequest1());

    Task<AddVideoEncoderConfigurationResponse> Media.AddVideoEncoderConfigurationAsync(AddVideoEncoderConfigurationRequest request) => Channel.AddVideoEncoderConfigurationAsync(request);

    public Task AddVideoEncoderConfigurationAsync(string? profileToken, string? configurationToken) => Channel.AddVideoEncoderConfigurationAsync(new AddVideoEncoderConfigurationRequest(profileToken, configurationToken));

    Task<SetVideoEncoderConfigurationResponse1> Media.SetVideoEncoderConfigurationAsync(SetVideoEncoderConfigurationRequest1 request) => Channel.SetVideoEncoderConfigurationAsync(request);

    public Task SetVideoEncoderConfigurationAsync(VideoEncoderConfiguration? configuration, bool forcePersistence) => Channel.SetVideoEncoderConfigurationAsync(new SetVideoEncoderConfigurationRequest1(configuration, forcePersistence));

    Task<GetVideoEncoderConfigurationResponse> Media.GetVideoEncoderConfigurationAsync(GetVideoEncoderConfigurationRequest request) => Channel.GetVideoEncoderConfigurationAsync(request);

    public async Task<VideoEncoderConfiguration?> GetVideoEncoderConfigurationAsync(string? configurationToken) => (await Channel.GetVideoEncoderConfigurationAsync(new GetVideoEncoderConfigurationRequest(configurationToken))).Configuration;

    Task<GetVideoSourceConfigurationsResponse1> Media.GetVideoSourceConfigurationsAsync(GetVideoSourceConfigurationsRequest1 request) => Channel.GetVideoSourceConfigurationsAsync(request);

    public Task<GetVideoSourceConfigurationsResponse1> GetVideoSourceConfigurationsAsync() => Channel.GetVideoSourceConfigurationsAsync(new GetVideoSourceConfigurationsRequest1());

    Task<AddVideoSourceConfigurationResponse> Media.AddVideoSourceConfigurationAsync(AddVideoSourceConfigurationRequest request) => Channel.AddVideoSourceConfigurationAsync(request);

    public Task AddVideoSourceConfigurationAsync(string? profileToken, string? configurationToken) => Channel.AddVideoSourceConfigurationAsync(new AddVideoSourceConfigurationRequest(profileToken, configurationToken));
}

[MessageContract(WrapperName = "GetProfiles", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetProfilesRequest1
{
}

[MessageContract(WrapperName = "GetProfilesResponse", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetProfilesResponse1
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] [XmlElement("Profiles", Namespace = "http://www.onvif.org/ver10/media/wsdl")] public Profile[]? Profiles;
    public GetProfilesResponse1() { }
    public GetProfilesResponse1(Profile[]? profiles) { Profiles = profiles; }
}

[MessageContract(WrapperName = "GetVideoSources", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetVideoSourcesRequest
{
}

[MessageContract(WrapperName = "GetVideoSourcesResponse", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetVideoSourcesResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] [XmlElement("VideoSources", Namespace = "http://www.onvif.org/ver10/media/wsdl")] public VideoSource[]? VideoSources;
    public GetVideoSourcesResponse() { }
    public GetVideoSourcesResponse(VideoSource[]? videoSources) { VideoSources = videoSources; }
}

[MessageContract(WrapperName = "GetStreamUri", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetStreamUriRequest1
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public StreamSetup? StreamSetup;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 1)] public string? ProfileToken;
    public GetStreamUriRequest1() { }
    public GetStreamUriRequest1(StreamSetup? streamSetup, string? profileToken) { StreamSetup = streamSetup; ProfileToken = profileToken; }
}

[MessageContract(WrapperName = "GetStreamUriResponse", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetStreamUriResponse1
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public MediaUri? MediaUri;
    public GetStreamUriResponse1() { }
    public GetStreamUriResponse1(MediaUri? mediaUri) { MediaUri = mediaUri; }
}

[MessageContract(WrapperName = "GetServiceCapabilities", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetServiceCapabilitiesRequest1
{
}

[MessageContract(WrapperName = "GetServiceCapabilitiesResponse", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetServiceCapabilitiesResponse1
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public MediaServiceCapabilities? Capabilities;
    public GetServiceCapabilitiesResponse1() { }
    public GetServiceCapabilitiesResponse1(MediaServiceCapabilities? capabilities) { Capabilities = capabilities; }
}

[MessageContract(WrapperName = "GetSnapshotUri", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetSnapshotUriRequest1
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public string? ProfileToken;
    public GetSnapshotUriRequest1() { }
    public GetSnapshotUriRequest1(string? profileToken) { ProfileToken = profileToken; }
}

[MessageContract(WrapperName = "GetSnapshotUriResponse", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetSnapshotUriResponse1
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public MediaUri? MediaUri;
    public GetSnapshotUriResponse1() { }
    public GetSnapshotUriResponse1(MediaUri? mediaUri) { MediaUri = mediaUri; }
}

[MessageContract(WrapperName = "GetVideoEncoderConfigurationOptions", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetVideoEncoderConfigurationOptionsRequest1
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public string? ConfigurationToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 1)] public string? ProfileToken;
    public GetVideoEncoderConfigurationOptionsRequest1() { }
    public GetVideoEncoderConfigurationOptionsRequest1(string? configurationToken, string? profileToken) { ConfigurationToken = configurationToken; ProfileToken = profileToken; }
}

[MessageContract(WrapperName = "GetVideoEncoderConfigurationOptionsResponse", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetVideoEncoderConfigurationOptionsResponse1
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public VideoEncoderConfigurationOptions? Options;
    public GetVideoEncoderConfigurationOptionsResponse1() { }
    public GetVideoEncoderConfigurationOptionsResponse1(VideoEncoderConfigurationOptions? options) { Options = options; }
}

[MessageContract(WrapperName = "GetGuaranteedNumberOfVideoEncoderInstances", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetGuaranteedNumberOfVideoEncoderInstancesRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public string? ConfigurationToken;
    public GetGuaranteedNumberOfVideoEncoderInstancesRequest() { }
    public GetGuaranteedNumberOfVideoEncoderInstancesRequest(string? configurationToken) { ConfigurationToken = configurationToken; }
}

[MessageContract(WrapperName = "GetGuaranteedNumberOfVideoEncoderInstancesResponse", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetGuaranteedNumberOfVideoEncoderInstancesResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public int TotalNumber;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 1)] public int JPEG;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 2)] public int H264;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 3)] public int MPEG4;
    public GetGuaranteedNumberOfVideoEncoderInstancesResponse() { }
    public GetGuaranteedNumberOfVideoEncoderInstancesResponse(int totalNumber, int jPEG, int h264, int mPEG4) { TotalNumber = totalNumber; JPEG = jPEG; H264 = h264; MPEG4 = mPEG4; }
}

[MessageContract(WrapperName = "CreateProfile", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class CreateProfileRequest1
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public string? Name;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 1)] public string? Token;
    public CreateProfileRequest1() { }
    public CreateProfileRequest1(string? name, string? token) { Name = name; Token = token; }
}

[MessageContract(WrapperName = "CreateProfileResponse", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class CreateProfileResponse1
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public Profile? Profile;
    public CreateProfileResponse1() { }
    public CreateProfileResponse1(Profile? profile) { Profile = profile; }
}

[MessageContract(WrapperName = "DeleteProfile", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class DeleteProfileRequest1
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public string? ProfileToken;
    public DeleteProfileRequest1() { }
    public DeleteProfileRequest1(string? profileToken) { ProfileToken = profileToken; }
}

[MessageContract(WrapperName = "DeleteProfileResponse", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class DeleteProfileResponse1
{
}

[MessageContract(WrapperName = "GetVideoEncoderConfigurations", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetVideoEncoderConfigurationsRequest1
{
}

[MessageContract(WrapperName = "GetVideoEncoderConfigurationsResponse", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetVideoEncoderConfigurationsResponse1
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] [XmlElement("Configurations", Namespace = "http://www.onvif.org/ver10/media/wsdl")] public VideoEncoderConfiguration[]? Configurations;
    public GetVideoEncoderConfigurationsResponse1() { }
    public GetVideoEncoderConfigurationsResponse1(VideoEncoderConfiguration[]? configurations) { Configurations = configurations; }
}

[MessageContract(WrapperName = "AddVideoEncoderConfiguration", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class AddVideoEncoderConfigurationRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public string? ProfileToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 1)] public string? ConfigurationToken;
    public AddVideoEncoderConfigurationRequest() { }
    public AddVideoEncoderConfigurationRequest(string? profileToken, string? configurationToken) { ProfileToken = profileToken; ConfigurationToken = configurationToken; }
}

[MessageContract(WrapperName = "AddVideoEncoderConfigurationResponse", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class AddVideoEncoderConfigurationResponse
{
}

[MessageContract(WrapperName = "SetVideoEncoderConfiguration", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class SetVideoEncoderConfigurationRequest1
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public VideoEncoderConfiguration? Configuration;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 1)] public bool ForcePersistence;
    public SetVideoEncoderConfigurationRequest1() { }
    public SetVideoEncoderConfigurationRequest1(VideoEncoderConfiguration? configuration, bool forcePersistence) { Configuration = configuration; ForcePersistence = forcePersistence; }
}

[MessageContract(WrapperName = "SetVideoEncoderConfigurationResponse", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class SetVideoEncoderConfigurationResponse1
{
}

[MessageContract(WrapperName = "GetVideoEncoderConfiguration", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetVideoEncoderConfigurationRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public string? ConfigurationToken;
    public GetVideoEncoderConfigurationRequest() { }
    public GetVideoEncoderConfigurationRequest(string? configurationToken) { ConfigurationToken = configurationToken; }
}

[MessageContract(WrapperName = "GetVideoEncoderConfigurationResponse", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetVideoEncoderConfigurationResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public VideoEncoderConfiguration? Configuration;
    public GetVideoEncoderConfigurationResponse() { }
    public GetVideoEncoderConfigurationResponse(VideoEncoderConfiguration? configuration) { Configuration = configuration; }
}

[MessageContract(WrapperName = "GetVideoSourceConfigurations", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetVideoSourceConfigurationsRequest1
{
}

[MessageContract(WrapperName = "GetVideoSourceConfigurationsResponse", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class GetVideoSourceConfigurationsResponse1
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] [XmlElement("Configurations", Namespace = "http://www.onvif.org/ver10/media/wsdl")] public VideoSourceConfiguration[]? Configurations;
    public GetVideoSourceConfigurationsResponse1() { }
    public GetVideoSourceConfigurationsResponse1(VideoSourceConfiguration[]? configurations) { Configurations = configurations; }
}

[MessageContract(WrapperName = "AddVideoSourceConfiguration", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class AddVideoSourceConfigurationRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)] public string? ProfileToken;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 1)] public string? ConfigurationToken;
    public AddVideoSourceConfigurationRequest() { }
    public AddVideoSourceConfigurationRequest(string? profileToken, string? configurationToken) { ProfileToken = profileToken; ConfigurationToken = configurationToken; }
}

[MessageContract(WrapperName = "AddVideoSourceConfigurationResponse", WrapperNamespace = "http://www.onvif.org/ver10/media/wsdl", IsWrapped = true)]
public partial class AddVideoSourceConfigurationResponse
{
}
