/*
 * Drains the shared channel in a background loop and posts batches of entries as JSON to one
 * destination, behind Polly retry and circuit breaker policies. Run starts the loop with a new
 * cancellation source after stopping any previous one; Stop cancels the loop and awaits its task.
 * Each pass waits for data, fetches the destination's client from the factory by exporter name,
 * takes every entry queued at that moment and sends them as one request. Send failures are logged
 * and the batch is dropped, so the loop continues.
 */
using Alvezo.Modules.Feature.Audit.Client.Config;
using Alvezo.Modules.Feature.Audit.Client.Interfaces;
using Alvezo.Shared.Modules.Feature.Audit.Common;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Polly;
using Polly.CircuitBreaker;
using Polly.Retry;
using Polly.Wrap;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Channels;

namespace Alvezo.Modules.Feature.Audit.Client;

public class AuditLoggerSender
{
    private readonly Channel<AuditLogEntryBase> _logEntries;
    private readonly IAuditClientFactory _clientFactory;
    private readonly AuditPollySettingsConfig _pollySettings;
    private readonly AuditDestination _destination;
    private readonly ILogger _logger;
    private Task? _senderTask = null;
    private CancellationTokenSource? _cancelToken = null;
    /// <summary>
    /// Enums are serialized as their names rather than their numbers.
    /// </summary>
    private readonly JsonSerializerOptions _defaultOptions = new JsonSerializerOptions
    {
        Converters = { new JsonStringEnumConverter() }
    };
    

    public AuditLoggerSender(Channel<AuditLogEntryBase> logEntries, IAuditClientFactory clientFactory, IOptions<AuditPollySettingsConfig> pollySettings, AuditDestination destination, ILogger logger)
    {
        _logEntries = logEntries;
        _clientFactory = clientFactory;
        _pollySettings = pollySettings.Value ?? new AuditPollySettingsConfig();
        _destination = destination;
        _logger = logger;
    }

    public async Task SendAuditLogEntry(CancellationToken token)
    {
        AsyncRetryPolicy retryPolicy = GetRetryPolicy();
        AsyncCircuitBreakerPolicy circuitBreakerPolicy = GetCircuitBreakerPolicy();
        // Retry is the outer policy, so every attempt passes through the breaker. An open breaker
        // throws BrokenCircuitException, which the retry policy does not handle, so the send ends
        // there and the error is logged.
        AsyncPolicyWrap policyWrap = Policy.WrapAsync(retryPolicy, circuitBreakerPolicy);
        var itemsToSend = new List<AuditLogEntryBase>();
        // The loop ends when the token is cancelled, in which case WaitToReadAsync throws
        // OperationCanceledException, or when the writer is completed and the channel is empty.
        while (!token.IsCancellationRequested && await _logEntries.Reader.WaitToReadAsync(token))
        {
            // create http client from factory
            HttpClient httpClient = _clientFactory.CreateClient(_destination.ExporterName);
            // clear send collection for reuse
            itemsToSend.Clear(); 
            // The factory is asked for the client on each pass, so a client replaced by a
            // destination update is used from the next batch on. Forty queued entries leave here
            // as one request.
            await ReadLogEntries(itemsToSend, token);
            var url = _destination.AuditUriLogs;

            if (_destination.Protocol == AuditExporterFormat.Json)
            {
                await HandleHttpJsonProtocol(policyWrap, httpClient, itemsToSend, url, token);                
            }
            else
            {
                throw new Exception($"Unsupported protocol - todo implement");
            }
        }

    }

    private async Task ReadLogEntries(List<AuditLogEntryBase> collection, CancellationToken token)
    {
        // Adds nothing when the channel is completed and empty; otherwise TryRead runs until no
        // entry is left.
        if (await _logEntries.Reader.WaitToReadAsync(token))
            while (true)
            {
                if (!_logEntries.Reader.TryRead(out AuditLogEntryBase? entry))
                    break;
                collection.Add(entry);
            }
    }

    private async Task HandleHttpJsonProtocol(AsyncPolicyWrap policyWrap, HttpClient httpClient, List<AuditLogEntryBase> collection, string url, CancellationToken token)
    {
        try
        {
            // convert to transport format for external systems
            var baseRequest = new AuditLogEntryBaseRequests { AuditLogEntries = collection.Select(e => e.ToAuditLogEntry()).ToArray() };
            // Entries are converted with ToAuditLogEntry and wrapped in one request object, so
            // each batch becomes a single POST.
            var content = new StringContent(JsonSerializer.Serialize(baseRequest, _defaultOptions), Encoding.UTF8, "application/json");
            await policyWrap.ExecuteAsync(async ct =>
            {
                // The url is relative and is resolved against the base address the factory set on
                // the client.
                var response = await httpClient.PostAsync(url, content, token);
                // A non-success status throws HttpRequestException, which both policies count as a
                // failure.
                response.EnsureSuccessStatusCode();
                _logger.LogInformation($"Audit log entry sent to {url} with status code {response.StatusCode}");
            }, token);
        }
        catch (Exception ex)
        {
            // The batch ends here; its entries are not put back in the channel.
            _logger.LogError(ex, "Failed to send audit log entry: {Exception}", ex.Message);
        }
    }

    /// <summary>
    /// After CircuitBreakerFailureThreshold consecutive HttpRequestExceptions the breaker opens for
    /// CircuitBreakerDurationSeconds; with the defaults, 10 failures open it for 120 seconds.
    /// </summary>
    private AsyncCircuitBreakerPolicy GetCircuitBreakerPolicy()
    {
        var circuitBreakerPolicy = Policy.Handle<HttpRequestException>()
            .CircuitBreakerAsync(_pollySettings.CircuitBreakerFailureThreshold, TimeSpan.FromSeconds(_pollySettings.CircuitBreakerDurationSeconds),
            onBreak: (exception, duration) =>
            {
                _logger.LogWarning($"Circuit broken for {{Duration}}", duration);
            },
            onReset: () =>
            {
                _logger.LogInformation($"Circuit reset");
            });

        return circuitBreakerPolicy;
    }

    private AsyncRetryPolicy GetRetryPolicy()
    {
        var retryPolicy = Policy.Handle<HttpRequestException>()
            .Or<TaskCanceledException>()
            .WaitAndRetryAsync(_pollySettings.RetryCount, retryAttempt => TimeSpan.FromSeconds(Math.Pow(_pollySettings.RetryBaseDelaySeconds, retryAttempt)),
            onRetry: (exception, timeSpan, retryCount, context) =>
            {
                _logger.LogWarning(exception, "Retry {RetryCount} after {TimeSpan}", retryCount, timeSpan);
            });
        return retryPolicy;
    }

    public async Task Run()
    {
        // Stopping first means that calling Run twice still leaves a single loop.
        await Stop();
        _cancelToken = new CancellationTokenSource();
        _senderTask = Task.Run(async () =>
        {
            await SendAuditLogEntry(_cancelToken.Token);
        });
    }
    public async Task Stop()
    {
        if (_senderTask != null)
        {
            _cancelToken?.Cancel();
            try
            {
                // The loop's cancellation surfaces as OperationCanceledException, which is
                // swallowed; any other exception from the loop reaches the caller of Stop.
                await _senderTask;
            }
            catch (OperationCanceledException)
            {
            }
        }
        _cancelToken = null;
        _senderTask = null;
    }
}
