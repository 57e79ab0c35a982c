using System;
using Alvezo.Codecs;
using Group = Alvezo.Metadata.DataNode.Group;

namespace MeldaTro.Sdk.Metadata;

/// <summary>
/// Metadata/event sender that can be injected into plugin constructors.
/// The Plugin Host Actor will provide implementations during plugin creation.
/// </summary>
public interface IMetadataChannel
{
    /// <summary>
    /// Sends a metadata frame over the channel.
    /// </summary>
    /// <param name="isEvent">Set this to true if you want to send metadata for a certain event (alarm, client search, other non-cyclic notification).</param>
    /// <param name="frame">The metadata frame.</param>
    void SendMetadataFrame(bool isEvent, Group frame);

    /// <summary>
    /// Converts an ONVIF XML metadata frame to Alvezo metadata format and forwards it to the PluginHost / AUX Server.
    /// Requires an <see cref="Api.Interfaces.IOnvifXmlMetadataConverter"/> to be registered in DI.
    /// </summary>
    /// <param name="onvifXml">The ONVIF XML metadata frame to convert and send.</param>
    void SendMetadataFrame(string onvifXml);

    /// <summary>
    /// Sends a video frame of the channel.
    /// </summary>
    /// <param name="timeStamp">The timestamp for the frame.</param>
    /// <param name="frame">The video frame data.</param>
    /// <param name="isKeyFrame">Denotes whether the given frame is a key frame (e.g., an I-Frame).</param>
    void SendVideoFrame(DateTimeOffset timeStamp, ReadOnlyMemory<byte> frame, bool isKeyFrame);

    /// <summary>
    /// Sends a parameter set (e.g. a sequence parameter set) to the PluginHost (which will forwards it to AS).
    /// The communication direction is MetadataModule -> PluginHost -> AS.
    /// </summary>
    /// <param name="frame">The parameter set data.</param>
    /// <param name="codec">The codec type of the data.</param>
    void SendVideoParameters(byte[] frame, H26xCodec codec);
}
