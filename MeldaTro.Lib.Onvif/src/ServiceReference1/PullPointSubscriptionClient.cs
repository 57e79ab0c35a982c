// Stands in for the project's generated ONVIF proxy (ServiceReference1): the PullPointSubscription service (tev), written by hand
// with only the operations MeldaTro.Lib.Onvif calls. XmlSerializer message contracts as svcutil would make them.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace ServiceReference1;

[ServiceContract(Namespace = "http://www.onvif.org/ver10/events/wsdl", ConfigurationName = "ServiceReference1.PullPointSubscription")]
[XmlSerializerFormat(SupportFaults = true)]
public interface PullPointSubscription
{
    [OperationContract(Action = "http://www.onvif.org/ver10/events/wsdl/PullPointSubscription/PullMessagesRequest", ReplyAction = "*")]
    Task<PullMessagesResponse> PullMessagesAsync(PullMessagesRequest request);
}

public partial class PullPointSubscriptionClient : ClientBase<PullPointSubscription>, PullPointSubscription
{
    public PullPointSubscriptionClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

    public Task<PullMessagesResponse> PullMessagesAsync(PullMessagesRequest request) => Channel.PullMessagesAsync(request);
}

[MessageContract(WrapperName = "PullMessages", WrapperNamespace = "http://www.onvif.org/ver10/events/wsdl", IsWrapped = true)]
public partial class PullMessagesRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/events/wsdl", Order = 0)] public string? Timeout;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/events/wsdl", Order = 1)] public int MessageLimit;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/events/wsdl", Order = 2)] [XmlAnyElement] public System.Xml.XmlElement[]? Any;
    public PullMessagesRequest() { }
    public PullMessagesRequest(string? timeout, int messageLimit, System.Xml.XmlElement[]? any) { Timeout = timeout; MessageLimit = messageLimit; Any = any; }
}

[MessageContract(WrapperName = "PullMessagesResponse", WrapperNamespace = "http://www.onvif.org/ver10/events/wsdl", IsWrapped = true)]
public partial class PullMessagesResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/events/wsdl", Order = 0)] public System.DateTime CurrentTime;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/events/wsdl", Order = 1)] public System.DateTime TerminationTime;
    [MessageBodyMember(Namespace = "http://docs.oasis-open.org/wsn/b-2", Order = 2)] [XmlElement("NotificationMessage", Namespace = "http://docs.oasis-open.org/wsn/b-2")] public NotificationMessageHolderType[]? NotificationMessage;
    public PullMessagesResponse() { }
    public PullMessagesResponse(System.DateTime currentTime, System.DateTime terminationTime, NotificationMessageHolderType[]? notificationMessage) { CurrentTime = currentTime; TerminationTime = terminationTime; NotificationMessage = notificationMessage; }
}
