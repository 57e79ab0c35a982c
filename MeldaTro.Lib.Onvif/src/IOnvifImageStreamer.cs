/*
 * Extends the image streamer with a settings-change callback, a camera profile index and a tag.
 */
using MeldaTro.Api.Interfaces;

namespace MeldaTro.Lib.Onvif
{
    public interface IOnvifImageStreamer : IImageStreamer
    {
        void OnSettingsChanged();
        uint CameraProfileIndex { get; }
        string Tag { get; }
    }
}
