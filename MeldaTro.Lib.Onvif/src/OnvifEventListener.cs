/*
 * Watches an ONVIF device for digital input and relay state changes through a WS-BaseNotification
 * pull point and reports each change through Callback. Start runs Run on the thread pool: it reads
 * the device's event topic set, stops unless a Device/Trigger/DigitalInput topic exists,
 * subscribes with a filter on that topic, then loops pulling messages. It renews the subscription
 * before expiry or after repeated failures. SimpleItems in each notification become a device id
 * and a level, and device ids are mapped to sequential local indexes in order of their first
 * initialized report. Cancel and Dispose stop the loop through a shared cancellation token.
 */
using Alvezo.Metadata;
using Microsoft.Extensions.Logging;
using ServiceReference1;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using DateTime = System.DateTime;

namespace MeldaTro.Lib.Onvif
{
    public class OnvifEventListener : IDisposable
    {
        /// <summary>
        /// _inputsMapper maps a device-side input id to a zero-based local index, and _countInputs
        /// is the next index to hand out. Entries come only from notifications marked Initialized;
        /// for example, tokens ending in 3 and then 7 map 3→0 and 7→1.
        /// </summary>
        private int _countInputs;
        private Dictionary<int, int> _inputsMapper = new();

        /// <summary>
        /// Same scheme for relay outputs, keyed by the id parsed from RelayToken.
        /// </summary>
        private int _countOutputs;
        private Dictionary<int, int> _outputsMapper = new();

        private readonly OnvifRuntimeData _runtimeData;
        private readonly MeldaTro.Sdk.BaseConnectionSettings _connectionSettings;
        private readonly OnvifIoModule _onvifIoModule;
        /// <summary>
        /// Shared by Run and Cancel; cancelling it ends the pull loop at its next check or delay.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        private bool _disposed;

        /// <summary>
        /// Awaited once per parsed notification, one at a time inside the pull loop; when null,
        /// notifications are still parsed and logged but not reported.
        /// </summary>
        public Func<OnvifDigitalInputEvent, Task> Callback { get; set; }

        private Microsoft.Extensions.Logging.ILogger Logger => _onvifIoModule.GetLogger();
        
        public enum OnvifDigitalEventType
        {
            /// <summary>
            /// The input is a standard GxxxSetDigitalInput.
            /// </summary>
            DigitalInput,
            /// <summary>
            /// The event was dispatched by a relay and the input is a relay with state on/off.
            /// </summary>
            RelayOutput
        }

        /// <summary>
        /// Index is the device-side id and LocalIndex its mapped sequential index, or the device id
        /// again when unmapped. Level is 1 or 0 for inputs and the parsed RelayLogicalState for
        /// relays.
        /// </summary>
        public struct OnvifDigitalInputEvent
        {
            public int Index;
            public int LocalIndex;
            public int Level;
            public OnvifDigitalEventType EventType;
        }

        public OnvifEventListener(OnvifRuntimeData runtimeData, MeldaTro.Sdk.BaseConnectionSettings connectionSettings, OnvifIoModule onvifIoModule)
        {
            _runtimeData = runtimeData;
            _connectionSettings = connectionSettings;
            _onvifIoModule = onvifIoModule;
            _cancellationTokenSource = new();
        }

        /// <summary>
        /// Joins every digit in the text and parses the result, so "DigitalInput_3" gives 3 and
        /// "In2_5" gives 25. Text without digits gives 0, and more digits than fit in Int32 throw
        /// OverflowException.
        /// </summary>
        public static int RemoveNonDigitsAndConvert(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                throw new ArgumentException("Input cannot be null or empty.", nameof(input));
            }

            // Remove all non-digit characters using a regular expression
            string digitsOnly = Regex.Replace(input, @"\D", "");

            // Check if the result is empty (no digits were found)
            if (string.IsNullOrEmpty(digitsOnly))
            {
                return 0;
            }

            // Parse the extracted digits into an integer
            if (int.TryParse(digitsOnly, out int result))
            {
                return result;
            }
            else
            {
                throw new OverflowException("The digits extracted from the input exceed the range of the Int32 type.");
            }
        }

        private async Task Run()
        {
            PullMessagesResponse resp = default;
            Exception err = default;

            var cancellationToken = _cancellationTokenSource.Token;

            // Port and scheme follow UseHTTPS, and the event client is addressed at the device
            // service path.
            uint port = _connectionSettings.UseHTTPS ? _connectionSettings.HTTPSPort : _connectionSettings.Port;
            string protocol = _connectionSettings.UseHTTPS ? "https" : "http";
            var serviceEndpoint = new EndpointAddress($"{protocol}://{_connectionSettings.Host}:{port}/onvif/device_service");
            var client = _runtimeData.Helper.CreateClientFromEndpoint<EventPortTypeClient>(serviceEndpoint);

            // An exception from this call is not caught and ends Run.
            var eventProperties = await client.GetEventPropertiesAsync(new GetEventPropertiesRequest());

            // Look for the device topic element
            XmlElement deviceTopic = eventProperties.TopicSet.Any.OfType<XmlElement>()
                .FirstOrDefault(x => x.NamespaceURI == "http://www.onvif.org/ver10/topics" && x.LocalName == "Device");

            // Generic query without hardcoded characteristic tags
            // Selects any element named DigitalInput under a Trigger element
            string xpathQuery = ".//*[local-name()='Trigger']/*[local-name()='DigitalInput']";
            
            // Stays false unless the XPath finds at least one Trigger/DigitalInput element under
            // the Device topic; an error during the lookup also leaves it false, and Run then
            // returns without subscribing.
            bool hasDigitalInput = false;

            if (deviceTopic != null)
            {
                try
                {
                    // Create and populate the namespace manager using the actual document's NameTable
                    XmlNamespaceManager nsManager =
                        new XmlNamespaceManager(deviceTopic.OwnerDocument.NameTable);

                    // These are the standard namespaces in the XML structure. It's good practice to keep them.
                    nsManager.AddNamespace("tns1", "http://www.onvif.org/ver10/topics");
                    nsManager.AddNamespace("tt", "http://www.onvif.org/ver10/schema");

                    // Execute the generic XPath query
                    // 'deviceTopic' is your XmlElement corresponding to "tns1:Device"
                    XmlNodeList tempDigitalInputNodes = deviceTopic.SelectNodes(xpathQuery, nsManager);
                    
                    // A generic device will have at least one node structure matching the XPath query
                    if (tempDigitalInputNodes != null && tempDigitalInputNodes.Count > 0)
                    {
                        hasDigitalInput = true;
                    }
                }
                catch (XPathException xpEx)
                {
                    Logger?.LogError(xpEx, "IO: Failed to execute generic XPath query for Digital Input topics. Query: {XPathQuery}", xpathQuery);
                    hasDigitalInput = false;
                }
                catch (Exception ex)
                {
                    Logger?.LogError(ex, "IO: An unexpected error occurred while checking for Digital Input topics.");
                    hasDigitalInput = false;
                }
            }
            else
            {
                Logger?.LogWarning("IO: Could not find the 'tns1:Device' topic element in GetEventProperties response.");
            }

            if (!hasDigitalInput)
            {
                Logger?.LogInformation("IO: No supported Digital Input event topics were found on this device using generic detection.");
                return;
            }

            //log to info that we have supported Digital Input event topics
            Logger?.LogInformation("IO: Supported Digital Input event topics are available (detected generically). On device: [{dev}]", serviceEndpoint);

            // Builds a wsnt:TopicExpression in the ConcreteSet dialect; the //. suffix selects
            // DigitalInput together with all of its child topics.
            FilterType filter = new FilterType();

            XmlDocument xmlDocument = new XmlDocument();
            var element = xmlDocument.CreateElement(
                "wsnt", "TopicExpression",
                "http://docs.oasis-open.org/wsn/t-1");
            element.SetAttribute("Dialect", "http://www.onvif.org/ver10/tev/topicExpression/ConcreteSet");
            element.InnerText = "tns1:Device/Trigger/DigitalInput//.";
            filter.Any = new XmlElement[] { element };

            CreatePullPointSubscriptionRequest request = new()
            {
                Filter = filter
            };

            // A failure here is rethrown by CreatePullPointSubscription and ends Run.
            CreatePullPointSubscriptionResponse pullPointSubscription = await CreatePullPointSubscription(client, request);

            // Difference between the device clock and the local clock, so device times can be
            // compared with local time. Example: the device reports 10:00:30 while it is 10:00:00
            // locally, so the offset is +30 s, and a termination time of 10:01:30 becomes 10:01:00
            // local.
            TimeSpan subscriptionTimeOffset = (DateTimeOffset)pullPointSubscription.CurrentTime - DateTimeOffset.UtcNow;

            // Pulls go to the subscription's own address returned by the device, not to the event
            // service.
            var pullPointSubscriptionClient = _runtimeData.Helper.CreateClientFromEndpoint<PullPointSubscriptionClient>(new EndpointAddress(pullPointSubscription.SubscriptionReference.Address.Value));

            // Counts consecutive failed pulls; reset on success and after each renewal.
            int faults = 0;

            // Each pass renews the subscription if it is near expiry, pulls, then either handles a
            // failure or dispatches the messages, and pauses 100 ms. A null TerminationTime makes
            // the lifted expiry comparison false, so renewal then happens only through the fault
            // path.
            while (!cancellationToken.IsCancellationRequested)
            {
                // renew 10 seconds ahead of time so we have a fresh subscription once we pull messages
                if ((DateTimeOffset?)(pullPointSubscription.TerminationTime - subscriptionTimeOffset) < DateTimeOffset.UtcNow.AddSeconds(10))
                {
                    Logger?.LogDebug("IO: Renewing expired pull point subscription.");

                    try
                    {
                        // A faulted client cannot be closed gracefully, so it is aborted; a
                        // failing Close also falls back to Abort.
                        if (pullPointSubscriptionClient.State == CommunicationState.Faulted)
                        {
                            pullPointSubscriptionClient.Abort();
                        }
                        else
                        {
                            pullPointSubscriptionClient.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        Logger?.LogWarning(e, "IO: Exception during old PullPoint client cleanup.");
                        pullPointSubscriptionClient.Abort();
                    }

                    // Renewal creates a new subscription instead of extending the old one, so the
                    // clock offset and the client are rebuilt for its address.
                    pullPointSubscription = await CreatePullPointSubscription(client, request);
                    subscriptionTimeOffset = (DateTimeOffset)pullPointSubscription.CurrentTime - DateTimeOffset.UtcNow;

                    Logger?.LogDebug(
                        "IO: Recreating PullPoint client for new subscription address: {Address}",
                        pullPointSubscription.SubscriptionReference.Address.Value);

                    pullPointSubscriptionClient = _runtimeData.Helper.CreateClientFromEndpoint<PullPointSubscriptionClient>(
                        new EndpointAddress(pullPointSubscription.SubscriptionReference.Address.Value));

                    faults = 0;
                }

                // PT5S is an ISO 8601 duration of five seconds used as the pull timeout, with at
                // most 2 messages per reply.
                var pullMessagesRequest = new PullMessagesRequest("PT5S", 2, null);
                err = null;
                try
                {
                    resp = await pullPointSubscriptionClient.PullMessagesAsync(pullMessagesRequest);
                }
                catch (Exception e)
                {
                    err = e;
                }

                if (err != null)
                {
                    Logger?.LogTrace(err.ToString());

                    // Example: two failures while the client is not faulted each wait 10 s, and
                    // the third recreates the subscription at once; a faulted client triggers
                    // recreation on the first failure.
                    faults++;

                    // If the service connection is faulted OR we hit 3+ consecutive faults, renew the subscription.
                    if (pullPointSubscriptionClient.State == CommunicationState.Faulted || faults >= 3)
                    {
                        Logger?.LogWarning("Pull point subscription appears faulted or fault threshold exceeded. Renewing connection.");
                        try
                        {
                            pullPointSubscriptionClient.Abort();
                        }
                        catch (Exception e)
                        {
                            Logger?.LogWarning(e, "Error during pull point client abort.");
                        }

                        pullPointSubscription = await CreatePullPointSubscription(client, request);
                        subscriptionTimeOffset = (DateTimeOffset)pullPointSubscription.CurrentTime - DateTimeOffset.UtcNow;
                        pullPointSubscriptionClient = _runtimeData.Helper.CreateClientFromEndpoint<PullPointSubscriptionClient>(new EndpointAddress(pullPointSubscription.SubscriptionReference.Address.Value));
                        // Reset counter after renewal, allowing subsequent retries without immediate abort
                        faults = 0;
                    }
                    else
                    {
                        // Backoff a bit before the next attempt
                        await Task.Delay(10000, cancellationToken);
                    }
                    // Skips message handling for this pass, since resp holds no fresh result after
                    // a failure.
                    continue;
                }

                err = null;
                faults = 0;

                foreach (var notification in resp.NotificationMessage)
                {
                    XmlNodeList items = notification.Message.GetElementsByTagName("SimpleItem", "http://www.onvif.org/ver10/schema");
                    // GetAttribute returns an empty string when the attribute is missing, so such
                    // messages count as not initialized; only initialized messages, which carry
                    // the device's starting state, add entries to the mappers.
                    bool initialized = notification.Message.GetAttribute("PropertyOperation").ToLowerInvariant().Equals("initialized");

                    // -1 marks a value absent from this message; the completeness check after the
                    // item loop relies on it.
                    int inputId = -1;
                    int inputLevel = -1;

                    int outputId = -1;
                    int outputLevel = -1;

                    foreach (XmlNode item in items)
                    {
                        if (item.Attributes?["Name"] == null)
                        {
                            Logger?.LogDebug($"IO: SimpleItem {item} does not have a Name attribute.");
                            continue;
                        }
                        string name = item.Attributes["Name"].Value;

                        if (item.Attributes?["Value"] == null)
                        {
                            Logger?.LogDebug($"IO: SimpleItem {item} does not have a Value attribute.");
                            continue;
                        }
                        string value = item.Attributes["Value"].Value;

                        // Input messages carry InputToken or Index with LogicalState or Level, and
                        // relay messages carry RelayToken with RelayLogicalState. A later item of
                        // the same kind overwrites an earlier one.
                        switch (name)
                        {
                            case "InputToken":
                                inputId = RemoveNonDigitsAndConvert(value);
                                if (initialized && !_inputsMapper.Keys.Contains(inputId))
                                {
                                    _inputsMapper[inputId] = _countInputs;
                                    _countInputs++;
                                }
                                break;

                            case "LogicalState":
                                // Any text other than true, ignoring case, counts as level 0.
                                inputLevel = string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
                                break;

                            case "Index":
                                // int.Parse throws on non-numeric text, and nothing inside Run
                                // catches it.
                                inputId = int.Parse(value);
                                if (initialized && !_inputsMapper.Keys.Contains(inputId))
                                {
                                    _inputsMapper[inputId] = _countInputs;
                                    _countInputs++;
                                }
                                break;

                            case "Level":
                                inputLevel = int.Parse(value);
                                break;

                            case "RelayToken":
                                int tempOutputId = 0;
                                // The catch is reached when RemoveNonDigitsAndConvert throws, that
                                // is for an empty value or digits beyond the Int32 range; the
                                // fallback then parses the text after the last '-'. If neither
                                // succeeds, outputId stays -1.
                                try
                                {
                                    tempOutputId = RemoveNonDigitsAndConvert(value);
                                    outputId = tempOutputId;
                                }
                                catch
                                {
                                    Logger?.LogDebug("Cannot convert value to index - using fallback: value = " + value);
                                    //Fallback: some relay values are 'Relay-xx' where xx is the index
                                    if (value.StartsWith("Relay-"))
                                    {
                                        outputId = int.Parse(value.Split('-').Last());
                                    }
                                }

                                if (initialized && !_outputsMapper.Keys.Contains(outputId))
                                {
                                    _outputsMapper[tempOutputId] = _countOutputs;
                                    _countOutputs++;
                                }

                                break;

                            case "RelayLogicalState":
                                outputLevel = int.Parse(value);
                                break;

                            default:
                                Logger?.LogDebug($"IO: Unknown SimpleItem in notification: {item} ({name}={value})");
                                break;
                        }
                    }

                    // Skips the message unless it yields a complete input pair or a complete relay
                    // pair. Example: InputToken plus LogicalState give inputId ≥ 0 and level 0 or
                    // 1, so the message passes.
                    if ((inputId < 0 || inputLevel < 0) && (outputId < 0 || outputLevel < 0))
                    {
                        Logger?.LogDebug($"IO: Digital input could not be properly parsed. ({notification})");
                        continue;
                    }

                    if (this.Callback != null)
                    {
                        // Any relay value found makes this a relay event, even if input items were
                        // also present.
                        if (outputId > -1 || outputLevel > -1)
                        {
                            var contains = _outputsMapper.Keys.Contains(outputId);
                            if (!contains)
                            {
                                Logger?.LogDebug($"IO: Relay token {outputId} not found in mapper.");
                            }

                            // Unmapped ids, such as ones seen before any Initialized message, are
                            // reported with the device id as their local index.
                            var localIndex = contains ? _outputsMapper[outputId] : outputId;
                            await this.Callback.Invoke(new OnvifDigitalInputEvent
                            {
                                Index = outputId,
                                Level = outputLevel,
                                EventType = OnvifDigitalEventType.RelayOutput,
                                LocalIndex = localIndex
                            });
                        }
                        else
                        {
                            var contains = _inputsMapper.Keys.Contains(inputId);
                            if (!contains)
                            {
                                Logger?.LogDebug($"IO: Input index {inputId} not found in mapper.");
                            }

                            var localIndex = contains ? _inputsMapper[inputId] : inputId;
                            await this.Callback.Invoke(new OnvifDigitalInputEvent
                            {
                                Index = inputId,
                                Level = inputLevel,
                                EventType = OnvifDigitalEventType.DigitalInput,
                                LocalIndex = localIndex
                            });
                        }
                    }

                    Logger?.LogInformation($"IO: Digital input notification: {inputId} set to level {inputLevel}");
                }

                // Short pause between pulls; cancellation here, as in the 10 s backoff, throws
                // TaskCanceledException out of Run.
                await Task.Delay(100, cancellationToken);
                resp = null;
            }
        }
        
        /// <summary>
        /// Logs and then rethrows, so Run never continues without a subscription; the exception
        /// ends Run.
        /// </summary>
        private async Task<CreatePullPointSubscriptionResponse> CreatePullPointSubscription(EventPortTypeClient eventPortTypeClient, CreatePullPointSubscriptionRequest request)
        {
            CreatePullPointSubscriptionResponse resp;
            try
            {
                resp = await eventPortTypeClient.CreatePullPointSubscriptionAsync(request);
                Logger?.LogInformation($"IO: Pull point subscription created: {resp.CurrentTime} {resp.SubscriptionReference.Address}, ends {resp.TerminationTime}");
            }
            catch (Exception e)
            {
                Logger?.LogWarning(e.ToString());
                throw;
            }

            return resp;
        }
        
        /// <summary>
        /// Starts the event listener. The task runs until the listener is cancelled or creating a subscription fails.
        /// </summary>
        public void Start()
        {
            // The returned task is discarded, so the caller does not observe exceptions from Run.
            _ = Task.Run(this.Run);
        }

        /// <summary>
        /// Cancel a running event listener.
        /// </summary>
        public void Cancel()
        {
            _cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Only the first call has any effect; with disposing true it cancels the listener, and
        /// with false nothing happens.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    this.Cancel();
                }

                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
