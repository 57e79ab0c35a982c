/*
 * Adds one step to the ONVIF RTSP streamer base: subclasses must supply the stream URI
 * asynchronously, while the constructor passes every argument to the base unchanged.
 */
using PluginLoader;
using MeldaTro.Api.Enums;
using MeldaTro.Api.Interfaces;
using MeldaTro.Lib.Onvif;
using MeldaTro.Sdk.Metadata;
using System.Security.Authentication;

namespace MeldaTro.Lib.Onvif
{
    public abstract class OnvifMediaBaseRtspStreamer : OnvifBaseRtspStreamer
    {
        public OnvifMediaBaseRtspStreamer(IImageStreamProvider imageModule, IMetadataChannel? metadataModule, Guid streamId, string streamTag, uint cameraProfileIndex) : base(imageModule, metadataModule, streamId, streamTag, cameraProfileIndex)
        {
        }

        protected abstract Task<Uri> GetStreamUri();
    }
}
