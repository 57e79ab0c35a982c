// Stands in for the project's generated ONVIF proxy (ServiceReference1): the EventPortType service (tev), written by hand
// with only the operations MeldaTro.Lib.Onvif calls. XmlSerializer message contracts as svcutil would make them.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace ServiceReference1;

[ServiceContract(Namespace = "http://www.onvif.org/ver10/events/wsdl", ConfigurationName = "ServiceReference1.EventPortType")]
[XmlSerializerFormat(SupportFaults = true)]
public interface EventPortType
{
    [OperationContract(Action = "http://www.onvif.org/ver10/events/wsdl/EventPortType/GetEventPropertiesRequest", ReplyAction = "*")]
    Task<GetEventPropertiesResponse> GetEventPropertiesAsync(GetEventPropertiesRequest request);

    [OperationContract(Action = "http://www.onvif.org/ver10/events/wsdl/EventPortType/CreatePullPointSubscriptionRequest", ReplyAction = "*")]
    Task<CreatePullPointSubscriptionResponse> CreatePullPointSubscriptionAsync(CreatePullPointSubscriptionRequest request);
}

public partial class EventPortTypeClient : ClientBase<EventPortType>, EventPortType
{
    public EventPortTypeClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

    public Task<GetEventPropertiesResponse> GetEventPropertiesAsync(GetEventPropertiesRequest request) => Channel.GetEventPropertiesAsync(request);

    public Task<CreatePullPointSubscriptionResponse> CreatePullPointSubscriptionAsync(CreatePullPointSubscriptionRequest request) => Channel.CreatePullPointSubscriptionAsync(request);
}

[MessageContract(WrapperName = "GetEventProperties", WrapperNamespace = "http://www.onvif.org/ver10/events/wsdl", IsWrapped = true)]
public partial class GetEventPropertiesRequest
{
}

[MessageContract(WrapperName = "GetEventPropertiesResponse", WrapperNamespace = "http://www.onvif.org/ver10/events/wsdl", IsWrapped = true)]
public partial class GetEventPropertiesResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/events/wsdl", Order = 0)] [XmlElement("TopicNamespaceLocation", Namespace = "http://www.onvif.org/ver10/events/wsdl")] public string[]? TopicNamespaceLocation;
    [MessageBodyMember(Namespace = "http://docs.oasis-open.org/wsn/b-2", Order = 1)] public bool FixedTopicSet;
    [MessageBodyMember(Namespace = "http://docs.oasis-open.org/wsn/t-1", Order = 2)] public TopicSetType? TopicSet;
    [MessageBodyMember(Namespace = "http://docs.oasis-open.org/wsn/b-2", Order = 3)] [XmlElement("TopicExpressionDialect", Namespace = "http://docs.oasis-open.org/wsn/b-2")] public string[]? TopicExpressionDialect;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/events/wsdl", Order = 4)] [XmlElement("MessageContentFilterDialect", Namespace = "http://www.onvif.org/ver10/events/wsdl")] public string[]? MessageContentFilterDialect;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/events/wsdl", Order = 5)] [XmlElement("MessageContentSchemaLocation", Namespace = "http://www.onvif.org/ver10/events/wsdl")] public string[]? MessageContentSchemaLocation;
    public GetEventPropertiesResponse() { }
    public GetEventPropertiesResponse(string[]? topicNamespaceLocation, bool fixedTopicSet, TopicSetType? topicSet, string[]? topicExpressionDialect, string[]? messageContentFilterDialect, string[]? messageContentSchemaLocation) { TopicNamespaceLocation = topicNamespaceLocation; FixedTopicSet = fixedTopicSet; TopicSet = topicSet; TopicExpressionDialect = topicExpressionDialect; MessageContentFilterDialect = messageContentFilterDialect; MessageContentSchemaLocation = messageContentSchemaLocation; }
}

[MessageContract(WrapperName = "CreatePullPointSubscription", WrapperNamespace = "http://www.onvif.org/ver10/events/wsdl", IsWrapped = true)]
public partial class CreatePullPointSubscriptionRequest
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/events/wsdl", Order = 0)] public FilterType? Filter;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/events/wsdl", Order = 1)] public string? InitialTerminationTime;
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/events/wsdl", Order = 2)] public CreatePullPointSubscriptionSubscriptionPolicy? SubscriptionPolicy;
    public CreatePullPointSubscriptionRequest() { }
    public CreatePullPointSubscriptionRequest(FilterType? filter, string? initialTerminationTime, CreatePullPointSubscriptionSubscriptionPolicy? subscriptionPolicy) { Filter = filter; InitialTerminationTime = initialTerminationTime; SubscriptionPolicy = subscriptionPolicy; }
}

[MessageContract(WrapperName = "CreatePullPointSubscriptionResponse", WrapperNamespace = "http://www.onvif.org/ver10/events/wsdl", IsWrapped = true)]
public partial class CreatePullPointSubscriptionResponse
{
    [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/events/wsdl", Order = 0)] public EndpointReferenceType? SubscriptionReference;
    [MessageBodyMember(Namespace = "http://docs.oasis-open.org/wsn/b-2", Order = 1)] public System.DateTime CurrentTime;
    [MessageBodyMember(Namespace = "http://docs.oasis-open.org/wsn/b-2", Order = 2)] public System.DateTime TerminationTime;
    public CreatePullPointSubscriptionResponse() { }
    public CreatePullPointSubscriptionResponse(EndpointReferenceType? subscriptionReference, System.DateTime currentTime, System.DateTime terminationTime) { SubscriptionReference = subscriptionReference; CurrentTime = currentTime; TerminationTime = terminationTime; }
}
