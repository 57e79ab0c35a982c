/*
 * Tracks which streamer serves each stream tag, and starts or stops streamers as tags are assigned
 * and released. Several tags can share one streamer, so stopping checks the remaining
 * registrations by id. Under dynamic stream selection, registrations are still kept, but starting
 * and stopping are left to the image module.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using MeldaTro.Api.Enums;
using MeldaTro.Api.Interfaces;

namespace MeldaTro.Sdk.Modules;

public class StreamManager : IDisposable
{
    private readonly ImageModuleBase _imageModule;
    private bool isDisposed;

    /// <summary>
    /// Re-read on every call, so a change of streaming mode takes effect immediately.
    /// </summary>
    private bool DssActive => _imageModule.StreamingBehaviour == PluginStreamingBehaviour.DynamicStreamSelection;

    /// <summary>
    /// One entry per tag; the same streamer may appear under several tags.
    /// </summary>
    private readonly ConcurrentDictionary<string, IImageStreamer> _streamByTag = new();

    public StreamManager(ImageModuleBase imageModule)
    {
        _imageModule = imageModule;
    }

    public void EnableStream(string tag, IImageStreamer stream)
    {
        // Reassigning the same streamer is a no-op. A different one is first released through
        // DisableStream, which stops it unless another tag still uses it.
        if (_streamByTag.TryGetValue(tag, out var s))
        {
            if (stream.Id == s.Id)
            {
                return;
            }

            DisableStream(tag);
        }

        _streamByTag[tag] = stream;

        if (!DssActive)
        {
            stream.StartStream();
        }
    }

    public void DisableStream(string tag)
    {
        // The entry is removed first, so IsActive sees only the other tags; for example, if live
        // and storage share one streamer, disabling live leaves it running.
        if (_streamByTag.TryRemove(tag, out var s) && !DssActive)
        {
            if (!IsActive(s.Id))
            {
                s.StopStream();
            }
        }
    }

    public bool IsActive(Guid streamId)
    {
        // Under DSS, any registration counts as active whatever the id.
        return DssActive ? !_streamByTag.IsEmpty : _streamByTag.Any(x => x.Value.Id == streamId);
    }

    protected virtual void Dispose(bool disposing)
    {
        // A second call does nothing.
        if (!isDisposed)
        {
            // Stops each registered entry, so a streamer registered under two tags receives
            // StopStream once per tag; this also happens in DSS mode.
            if (disposing)
            {
                // dispose managed state (managed objects)
                foreach (var stream in _streamByTag.Values)
                {
                    stream.StopStream();
                }

                _streamByTag.Clear();
            }

            isDisposed = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
