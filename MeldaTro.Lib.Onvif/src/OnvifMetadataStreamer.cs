/*
 * Receives ONVIF metadata over RTSP for one media profile and forwards each complete, well-formed
 * tt:MetadataStream XML document to a PipeWriter supplied by the caller. StartMetaDataStream
 * creates a cancellation source and runs StartStreamInternal in the background. That routine
 * resolves the stream URL, connects an RtspClient with retries and then runs a receive loop that
 * reconnects after errors. Each received frame raises the callback, which strips the XML
 * declaration, collects chunks in a shared cache until the closing tag arrives, parses the
 * assembled text and writes it to the pipe under a lock. StopStream or Dispose cancels the token,
 * which disposes the client and ends the loop.
 */
using Microsoft.Extensions.Logging;
using Models;
using PluginLoader;
using MeldaTro.Api.Enums;
using MeldaTro.Api.Interfaces;
using MeldaTro.Sdk;
using RtspClientSharp;
using RtspClientSharp.Rtsp;
using RtspClientSharp.RawFrames;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Buffers;
using System.IO.Pipelines;

namespace MeldaTro.Lib.Onvif;

public class OnvifMetadataStreamer : IDisposable
{
    private readonly Guid _id;
    private readonly string _tag;
    private readonly IOnvifMetadataModule _metadataModule;
    /// <summary>
    /// Profile and media profile are passed together to GetStreamUrl to pick the RTSP URL for this
    /// stream.
    /// </summary>
    private readonly ServiceReference1.Profile _profile;
    private readonly ServiceReference1.MediaProfile _mediaProfile2;

    /// <summary>
    /// Created by StartMetaDataStream and dropped by StopStream; its token is what
    /// StartStreamInternal reads when it runs, so a null here means the stream counts as already
    /// stopped.
    /// </summary>
    private CancellationTokenSource? _cancelStream;
    /// <summary>
    /// Destination for assembled documents; chunks are written and flushed only after the whole
    /// document parses.
    /// </summary>
    private readonly PipeWriter _metadataXmlWriter;
    /// <summary>
    /// Holds the byte chunks of one MetadataStream document being assembled; the first entry always
    /// begins with the opening tag, and it is cleared after every complete document, whether valid
    /// or not.
    /// </summary>
    private readonly List<ReadOnlyMemory<byte>> _metadataCache;
    private bool _disposed;

    public Guid Id => _id;
    public string Tag => _tag;
    private ILogger Logger => _metadataModule.GetLogger();
    private IStreamSettings StreamSettings => _metadataModule.StreamSettings;
    public ServiceReference1.MediaProfile MediaProfile2 => _mediaProfile2;

    /// <summary>
    /// UTF-8 literals returned as spans over constant data, so comparing against them allocates
    /// nothing.
    /// </summary>
    private static ReadOnlySpan<byte> BeginMetadataStream => "<tt:MetadataStream"u8;
    private static ReadOnlySpan<byte> EndMetadataStream => "</tt:MetadataStream>"u8;

    /// <summary>
    /// One permit, so only one StartStreamInternal run can own the RTSP connection at a time.
    /// </summary>
    private SemaphoreSlim _streamActive = new(1, 1);
    private Task _runningTask = Task.CompletedTask;
    // _metadataWriterLock - used to lock _metadataXmlWriter when receiver thread is writing
    private readonly SemaphoreSlim _metadataWriterLock = new(1, 1);

    public OnvifMetadataStreamer(IOnvifMetadataModule metadataModule
        , Guid streamId, string streamTag
        , ServiceReference1.Profile profile, ServiceReference1.MediaProfile mediaProfile2
        , PipeWriter metadataXmlWriter)
    {
        _metadataModule = metadataModule;
        _id = streamId;
        _tag = streamTag;
        _profile = profile;
        _mediaProfile2 = mediaProfile2;
        _metadataXmlWriter = metadataXmlWriter;
        _metadataCache = new List<ReadOnlyMemory<byte>>();
    }

    /// <summary>
    /// Parses the document, writes a trace line per tt:Object with its ObjectId (or a placeholder)
    /// and its distinct non-empty Type values, and returns the object count; on a parse failure it
    /// logs and returns 0.
    /// </summary>
    private int Debug_Only_Check_IfObjectIncluded_ReturnObjectNumber(string xml)
    {
        try
        {
            // 1. Parse once – cost is negligible for the call rate
            var doc = XDocument.Parse(xml);

            XNamespace tt = "http://www.onvif.org/ver10/schema";

            // 2. Grab all <tt:Object> elements, extract the ID and its types
            var objectsWithTypes =
                doc.Descendants(tt + "Object")
                   .Select(obj => new
                   {
                       obj,
                       id = (string?)obj.Attribute("ObjectId") ?? "<no‑id>"
                   })
                   .Select(a => new
                   {
                       a.id,
                       types = a.obj
                                .Descendants(tt + "Type")
                                .Select(t => t.Value.Trim())
                                .Where(v => !string.IsNullOrEmpty(v))
                                .Distinct()
                   });

            // 3. Log a log trace for each object in this xml frame
            foreach (var item in objectsWithTypes)
            {
                Logger.LogTrace($"Object {item.id}: {string.Join(", ", item.types)}");
            }

            // The LINQ query is lazy, so Count() runs the whole query a second time over the
            // parsed document.
            return objectsWithTypes.Count();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Error checking XML for objects: {Message}", ex.Message);
            return 0;
        }
    }
    // what happens when the stream receives a raw frame
    private void _rtspClient_RawXmlFrameReceivedCallback(object? sender, RawFrame e)
    {
        if (e is RawXmlFrame xmlFrame)
        {
            var xml = RemoveXmlHeader(xmlFrame);

            // True only once the cache holds a whole document from opening to closing tag; partial
            // documents just accumulate.
            if (CacheXmlFrame(xml))
            {
                _metadataWriterLock.Wait();
                try
                {
                    // check if XML is valid and push to queue if valid...
                    if (IsValidXml(_metadataCache))
                    {
                        foreach (var frame in _metadataCache)
                        {
                            _metadataXmlWriter.Write(frame.Span);
                        }
                        // Flushed synchronously, blocking the receive callback until the pipe
                        // accepts the data.
                        var flush = _metadataXmlWriter.FlushAsync();
                        if (!flush.IsCompleted)
                            flush.AsTask().Wait();
                    }
                    // Cleared even when parsing failed, so a broken document is dropped and
                    // assembly starts fresh with the next opening tag.
                    _metadataCache.Clear();
                }
                finally
                {
                    _metadataWriterLock.Release();
                }
            }
        }
        else
        {
            Logger.LogTrace("Illegal frame in meta data receiver found: {frameType}", e.Type);
        }
    }

    /// <summary>
    /// Returns the frame without its leading XML declaration so chunks can be concatenated into one
    /// document. For a frame holding the declaration, then a newline, then a tt:MetadataStream
    /// element, the result starts at the opening tag of that element.
    /// </summary>
    private static ReadOnlyMemory<byte> RemoveXmlHeader(RawXmlFrame xmlFrame)
    {
        // we need to do some extra work to remove the XML header
        byte[] xml = [];
        var frame = xmlFrame.FrameSegment.AsSpan();
        var headerStart = frame.IndexOf("<?xml"u8);
        if (headerStart != -1)
        {
            // headerEnd is relative to headerStart, so the two are added below to get an absolute
            // index, and 2 more skips past the two characters of the declaration's closing marker.
            var headerEnd = frame[headerStart..].IndexOf("?>"u8);
            if (headerEnd != -1)
            {
                var frameStart = headerStart + headerEnd + 2;
                // Skips a single newline directly after the declaration; other whitespace is kept.
                if (frameStart < frame.Length && frame[frameStart] == '\n')
                    frameStart += 1;
                xml = frame[frameStart..].ToArray();
            }
        }

        // Falls back to the whole frame when no declaration is found, when it never closes, or
        // when nothing follows it.
        if (xml.Length == 0)
            xml = xmlFrame.FrameSegment.ToArray();
        return xml;
    }

    /// <summary>
    /// Appends a chunk to the cache and reports whether the cached chunks now form a complete
    /// document. Chunks arriving before any opening tag are discarded, and a new opening tag
    /// discards whatever partial document was cached.
    /// </summary>
    private bool CacheXmlFrame(ReadOnlyMemory<byte> frame)
    {
        // limit to 1000, in case of some weird stream we don't want to fill the mem buffer.
        if (_metadataCache.Count > 1000)
        {
            _metadataCache.Clear();
            Logger.LogError($"Metadata cache will be cleared - limit of 1000 frames exceeded.");
        }

        if (_metadataCache.Count == 0)
        {
            // Only start cache with metadata stream start - ignore otherwise...
            if (frame.Span.StartsWith(BeginMetadataStream))
            {
                _metadataCache.Add(frame);
            }
            else
            {
                // No start, skip packet
                return false;
            }

        }
        else
        {
            // If MetadataStream begin is found override cache...
            if (frame.Span.StartsWith(BeginMetadataStream))
            {
                _metadataCache.Clear();
            }

            _metadataCache.Add(frame);
        }


        if (_metadataCache.First().Span.StartsWith(BeginMetadataStream))
        {
            // In case Start end End tags are in same RTSP packet
            if (_metadataCache.Last().Span.Trim("\n"u8).EndsWith(EndMetadataStream))
            {
                return true;
            }

            if (_metadataCache.Count >= 2)
            {
                // End tag is overlapping, try this?
                var xml = Encoding.UTF8.GetString(_metadataCache[^2].Span) + Encoding.UTF8.GetString(_metadataCache[^1].Span);
                if (xml.EndsWith(Encoding.UTF8.GetString(EndMetadataStream)))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Flattens all chunks into one byte array before decoding, so a multi-byte character split
    /// between chunks still decodes as one.
    /// </summary>
    private static string XmlToString(IEnumerable<ReadOnlyMemory<byte>> xml)
    {
        return Encoding.UTF8.GetString(xml.SelectMany(m => m.Span.ToArray()).ToArray());
    }

    /// <summary>
    /// Decodes each chunk on its own, joins the text and treats any exception from XElement.Parse
    /// as invalid, logging only at trace level.
    /// </summary>
    private bool IsValidXml(IEnumerable<ReadOnlyMemory<byte>> xml)
    {
        try
        {
            var concatXml = String.Join("", xml.Select(x => Encoding.UTF8.GetString(x.Span)));
            _ = XElement.Parse(concatXml);
            return true;
        }
        catch (Exception ex)
        {
            Logger?.LogTrace("Metadata XML is invalid: {A0}", ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Owns one RTSP session from URL lookup to disposal; it returns on cancellation or on an
    /// unrecoverable error, and it does not restart itself.
    /// </summary>
    private async Task StartStreamInternal()
    {
        Logger?.LogInformation($"RTSP MetaDataStreaming: {Id} starting up...");

        // *** HARD prevent from being called more than once
        if (!await _streamActive.WaitAsync(1000))
        {
            Logger?.LogWarning("RTSP: Hard prevented multiple streams from being started on the same instance via semaphore.");
            return;
        }

        try
        {
            try
            {
                var connectionParameters = _metadataModule.GetConnectionSettings();

                // The token source is installed by StartMetaDataStream. If it is already gone,
                // the stream was stopped before this routine ran.
                var cancellationToken = _cancelStream?.Token ?? new CancellationToken(true);

                // Reuses the module's runtime helper when there is one, and otherwise builds a
                // helper from the connection settings.
                var onvifHelper = (_metadataModule as IOnvifModule)?.RuntimeData?.Helper
                                      ?? new OnvifHelper(connectionParameters, Logger);
                var hostUri = await onvifHelper.GetStreamUrl(_profile, _mediaProfile2, StreamSettings);
                hostUri = hostUri.WithRtsp(connectionParameters);
                Logger?.LogTrace($"RTSP: Uri: {hostUri}");

                var credentials = new NetworkCredential(connectionParameters.User, connectionParameters.PassEnc);
                var rtspClientConnectionParameters = new ConnectionParameters(hostUri, credentials);

                // TCP is the default, and UDP is used only when the stream settings ask for it.
                rtspClientConnectionParameters.RtpTransport = RtpTransportProtocol.TCP;
                if (StreamSettings.ProtocolFormat == PluginProtocolFormat.UDP)
                    rtspClientConnectionParameters.RtpTransport = RtpTransportProtocol.UDP;

                rtspClientConnectionParameters.RequiredTracks = RequiredTracks.Metadata;

                // short timeout to quickly detect stale/dead connections (camera may have a short tolerance)
                rtspClientConnectionParameters.ReceiveTimeout = TimeSpan.FromSeconds(65);

                RtspClient? rtspClient = null;
                try
                {
                    rtspClient = new RtspClient(rtspClientConnectionParameters);
                    rtspClient.FrameReceived += _rtspClient_RawXmlFrameReceivedCallback;

                    // cancellation-aware registration - dispose the client when the stream is cancelled
                    cancellationToken.Register(() => DisposeRtspClient(rtspClient));

                    // cancel any outstanding RtspConnect retries
                    if (cancellationToken.IsCancellationRequested)
                        return;

                    Logger?.LogDebug("RTSP: Attempting to connect to metadata stream...");
                    await RtspConnectAsync(rtspClient, cancellationToken);

                    // cancel any outstanding RtspConnect retries RtspReceive receiver packets
                    if (cancellationToken.IsCancellationRequested)
                        return;

                    Logger?.LogDebug("RTSP: Successfully connected, starting receive loop...");
                    await RtspMetaDataReceiveLoopAsync(rtspClient, cancellationToken);

                }
                catch (Exception e) when (cancellationToken.IsCancellationRequested)
                {
                    Logger?.LogDebug(e, "RTSP: Metadata streaming cancelled during operation");
                    return;
                }
                catch (Exception e)
                {
                    Logger?.LogError(e, "RTSP: Metadata streaming exception: {message}", e.Message);
                    return;
                }
                finally
                {
                    // The client may already have been disposed by the cancellation callback, so
                    // disposal can run twice here.
                    if (rtspClient != null)
                    {
                        try
                        {
                            DisposeRtspClient(rtspClient);
                        }
                        catch (Exception e)
                        {
                            Logger?.LogWarning(e, "RTSP: Error disposing RTSP client during cleanup");
                        }
                    }
                }
                // Clear sensitive data early
                connectionParameters = null;
                credentials = null;
                rtspClientConnectionParameters = null;
            }
            catch (Exception e)
            {
                Logger?.LogError(e, "RTSP: Exception in metadata streaming: {Message}", e.Message);

                var delay = Math.Min(1000 * (int)Math.Pow(2, Math.Min(3, 1)), 8000);
                await Task.Delay(delay, _cancelStream?.Token ?? CancellationToken.None);
            }
        }
        finally
        {
            // Released only after the outer catch's delay, so a new start during that delay can
            // still time out on the semaphore.
            _streamActive.Release();
        }
    }

    /// <summary>
    /// Retries ConnectAsync until it succeeds or the token is cancelled. RtspClientException
    /// failures retry without limit, and any other exception ends the loop at the fifth counted
    /// attempt, which is shared by both kinds of failure.
    /// </summary>
    private async Task RtspConnectAsync(RtspClient client, CancellationToken cancellationToken)
    {
        int retryAttempt = 0;
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                await client.ConnectAsync(new RtspRequestParams
                {
                    Token = cancellationToken,
                });
                Logger?.LogDebug("RTSP: Successfully connected to metadata stream on attempt {Attempt}", retryAttempt + 1);
                break;
            }
            catch (RtspClientException e)
            {
                retryAttempt++;
                Logger?.LogWarning("RTSP: Exception in RtspClient.RtspConnect (attempt {Attempt}): {Message}", retryAttempt, e.Message);

                if (e.InnerException is not TimeoutException)
                {
                    // This may be a camera restart, restart slowly to not spam the camera
                    await Task.Delay(Math.Min(1000 * (int)Math.Pow(2, Math.Min(retryAttempt - 1, 4)), 30000), cancellationToken);
                }
                else
                {
                    // Timeout on the rtsp client, need to start from scratch
                    await Task.Delay(client.ConnectionParameters.ReceiveTimeout, cancellationToken);
                }
            }
            catch (Exception e)
            {
                retryAttempt++;
                Logger?.LogError(e, "RTSP: Exception in RtspClient.RtspConnect (attempt {Attempt}): {Message}", retryAttempt, e.Message);

                if (retryAttempt >= 5)
                {
                    Logger?.LogError("RTSP: Failed to connect after {MaxRetries} attempts, giving up", retryAttempt);
                    break;
                }

                // Waits 5 s, 10 s, 15 s and 20 s after attempts one to four; cancellation during
                // any of these delays throws out of the method.
                await Task.Delay(Math.Min(5000 * retryAttempt, 30000), cancellationToken);
            }
        }
    }

    /// <summary>
    /// Calls ReceiveAsync repeatedly, reconnecting the same client after RTSP or invalid-operation
    /// errors; any other exception or a cancellation ends the loop.
    /// </summary>
    private async Task RtspMetaDataReceiveLoopAsync(RtspClient client, CancellationToken cancellationToken)
    {
        int consecutiveTimeouts = 0;
        var startTime = DateTimeOffset.UtcNow;
        
        Logger?.LogDebug("RTSP: Starting metadata receive loop");
        
        while (true)
        {
            if (cancellationToken.IsCancellationRequested)
                break;

            try
            {
                await client.ReceiveAsync(cancellationToken);
                consecutiveTimeouts = 0;
                
                // Log periodic success
                if ((DateTimeOffset.UtcNow - startTime).TotalMinutes > 5)
                {
                    Logger?.LogDebug("RTSP: Metadata stream running successfully for {Duration} minutes", 
                        (DateTimeOffset.UtcNow - startTime).TotalMinutes);
                    startTime = DateTimeOffset.UtcNow; // Reset for next log
                }
            }
            catch (OperationCanceledException)
            {
                Logger?.LogDebug("RTSP: Metadata receive loop cancelled");
                break;
            }
            catch (RtspClientException rtspException)
            {
                Logger?.LogWarning("RTSP: Exception in RtspClient.RtspReceive: {A0}", rtspException);

                if (rtspException.InnerException is TimeoutException)
                {
                    consecutiveTimeouts++;
                    // Add exponential backoff for repeated timeouts
                    var delay = consecutiveTimeouts switch
                    {
                        <= 5 => TimeSpan.FromSeconds(1),
                        <= 10 => TimeSpan.FromSeconds(15),
                        <= 15 => TimeSpan.FromSeconds(30),
                        _ => TimeSpan.FromMinutes(1)
                    };
                    
                    Logger?.LogInformation("RTSP: meta data connection retry timeout #{Count}, delaying {Delay}", 
                        consecutiveTimeouts, delay);
                    // This delay and the reconnect below run inside a catch block, so an exception
                    // from them, such as cancellation, leaves the loop and the method.
                    await Task.Delay(delay, cancellationToken);
                }
                else
                {
                    // Non-timeout exception - reset counter and use normal delay
                    consecutiveTimeouts = 0;
                    await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken);
                }

                // Attempt to reconnect
                if (!cancellationToken.IsCancellationRequested)
                {
                    Logger?.LogDebug("RTSP: Attempting to reconnect after receive error");
                    await RtspConnectAsync(client, cancellationToken);
                }
            }
            catch (InvalidOperationException invalidOperationException)
            {
                Logger?.LogWarning("RTSP: Exception in RtspClient.RtspReceive: {A0}", invalidOperationException);

                // For invalid operations, reconnect
                consecutiveTimeouts = 0;
                if (!cancellationToken.IsCancellationRequested)
                {
                    Logger?.LogDebug("RTSP: Attempting to reconnect after InvalidOperationException");
                    await RtspConnectAsync(client, cancellationToken);
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError("RTSP: Exception in RtspClient.RtspReceive: {A0}", ex);
                break;
            }
        }

        Logger?.LogDebug("RTSP: Metadata receive loop completed");
    }

    /// <summary>
    /// Ignored after Dispose. It reuses an existing token source, so calling it twice without
    /// StopStream shares one token, and the semaphore turns away the second run.
    /// </summary>
    public void StartMetaDataStream()
    {
        if (_disposed)
        {
            return;
        }

        _cancelStream ??= new CancellationTokenSource();

        // The returned task is not kept, so errors surface only through logging inside
        // StartStreamInternal.
        Task.Factory.StartNew(StartStreamInternal, TaskCreationOptions.LongRunning);
    }

    /// <summary>
    /// Cancelling triggers the registered callback that disposes the RTSP client; clearing the
    /// field lets the next StartMetaDataStream create a fresh source.
    /// </summary>
    public void StopStream()
    {
        _cancelStream?.Cancel();
        _cancelStream = null;
    }

    public ImageStreamInfo GetStreamInfo()
    {
        return new()
        {
            Id = Id
        };
    }

    public void OnSettingsChanged()
    {
    }

    /// <summary>
    /// Unsubscribes before disposing so no frame reaches the callback from a client being torn
    /// down.
    /// </summary>
    private void DisposeRtspClient(RtspClient client)
    {
        client.FrameReceived -= _rtspClient_RawXmlFrameReceivedCallback;
        client.Dispose();
    }

    /// <summary>
    /// Only the first call takes effect; it stops the stream when called through Dispose, and it
    /// then marks the instance so later starts are ignored.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
                StopStream();

            Logger?.LogDebug("Stream {A0} disposed", Id);
            _disposed = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
        GC.SuppressFinalize(this);
        Dispose(disposing: true);
    }
}
