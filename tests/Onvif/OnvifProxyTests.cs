using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using CameraStandIn;
using ServiceReference1;

namespace BackEnd.Tests.Onvif;

public class OnvifProxyTests
{
    // SOAP 1.2 with WS-Addressing 1.0 and Digest, as the ONVIF library's CustomHttpBinding sets it.
    private static readonly Binding Binding = new CustomBinding(
        new TextMessageEncodingBindingElement(MessageVersion.Soap12WSAddressing10, System.Text.Encoding.UTF8),
        new HttpTransportBindingElement { AuthenticationScheme = AuthenticationSchemes.Digest });

    private static TClient Create<TClient>(Func<Binding, EndpointAddress, TClient> create, string address, string password)
        where TClient : ICommunicationObject
    {
        var client = create(Binding, new EndpointAddress(address));
        var credentials = (System.ServiceModel.Description.ClientCredentials)client.GetType().GetProperty("ClientCredentials")!.GetValue(client)!;
        credentials.HttpDigest.ClientCredential = new NetworkCredential("admin", password);
        return client;
    }

    [Fact]
    public async Task ClientsTalkToTheCameraStandIn()
    {
        await using var camera = new Camera("admin", "secret");
        await camera.StartAsync();
        var device = Create((b, a) => new DeviceClient(b, a), $"{camera.HttpBase}/onvif/device_service", "secret");
        var capabilities = (await device.GetCapabilitiesAsync([CapabilityCategory.All])).Capabilities!;
        Assert.Equal($"{camera.HttpBase}/onvif/ptz_service", capabilities.PTZ!.XAddr);

        var media2 = Create((b, a) => new Media2Client(b, a), $"{camera.HttpBase}/onvif/media2_service", "secret");
        var profile = (await media2.GetProfilesAsync(null, ["All"])).Profiles![0];
        Assert.Equal("VideoSource_1", profile.Configurations!.VideoSource!.SourceToken);
        Assert.StartsWith("rtsp://127.0.0.1:", (await media2.GetStreamUriAsync("RTSP", profile.token)).Uri);

        var ptz = Create((b, a) => new PTZClient(b, a), capabilities.PTZ.XAddr!, "secret");
        await ptz.ContinuousMoveAsync(profile.token, new PTZSpeed { PanTilt = new Vector2D { x = 0.5f, y = -0.25f } }, null);
        Assert.Contains(camera.Requests, r => r.StartsWith("tptz:ContinuousMove") && r.Contains("x=\"0.5\" y=\"-0.25\""));

        var events = Create((b, a) => new EventPortTypeClient(b, a), $"{camera.HttpBase}/onvif/event_service", "secret");
        var subscription = await events.CreatePullPointSubscriptionAsync(new CreatePullPointSubscriptionRequest { Filter = new FilterType() });
        var pullPoint = Create((b, a) => new PullPointSubscriptionClient(b, a), subscription.SubscriptionReference!.Address!.Value!, "secret");
        await pullPoint.PullMessagesAsync(new PullMessagesRequest("PT1S", 2, null));
        camera.RaiseDigitalInput(true);
        var message = (await pullPoint.PullMessagesAsync(new PullMessagesRequest("PT1S", 2, null))).NotificationMessage![0].Message!;
        Assert.Equal("Changed", message.GetAttribute("PropertyOperation"));
        Assert.Equal(2, message.GetElementsByTagName("tt:SimpleItem").Count);

        var wrong = Create((b, a) => new DeviceClient(b, a), $"{camera.HttpBase}/onvif/device_service", "nope");
        await Assert.ThrowsAsync<MessageSecurityException>(() => wrong.GetDNSAsync());
    }
}
