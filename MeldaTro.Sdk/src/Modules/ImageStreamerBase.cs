/*
 * Tracks an image streamer's health and leaves stream control to subclasses. Health starts as
 * NotKnown, becomes Ok when a sent frame is reported and returns to NotKnown when a stop is
 * reported. The change event fires only when the value actually changes.
 */
using Alvezo.Shared.Protobuf;
using PluginLoader;
using MeldaTro.Api.Interfaces;

namespace MeldaTro.Sdk.Modules;

/// <summary>
/// Base class for all image streamers.
/// </summary>
public abstract class ImageStreamerBase : IImageStreamer
{
    public abstract Guid Id { get; }

    public abstract ImageStreamInfo GetStreamInfo();

    public abstract void HandleStreamTask(
        StreamTask streamTask,
        ImageResolution requestedResolution
    );

    private StreamHealthStatus _healthStatus = StreamHealthStatus.NotKnown;

    public StreamHealthStatus HealthStatus
    {
        get => _healthStatus;
        set
        {
            // Setting the same value returns early, so calling ReportFrameSent for every frame
            // raises the event only once.
            if (_healthStatus == value)
                return;
            _healthStatus = value;
            // The subclass's Id is passed along so one handler can tell streamers apart.
            OnHealthStatusChanged?.Invoke(Id, value);
        }
    }

    public event Action<Guid, StreamHealthStatus>? OnHealthStatusChanged;

    public void ReportFrameSent()
    {
        HealthStatus = StreamHealthStatus.Ok;
    }

    public void ReportStreamStopped()
    {
        HealthStatus = StreamHealthStatus.NotKnown;
    }

    public abstract void StartStream();

    public abstract void StopStream();

    public abstract void UpdateImageResolution(ImageResolution resolution);
}
