using Alvezo.Metadata;

namespace MeldaTro.Metadata;

/// <summary>
/// One metadata frame as it passes through the gateway: the frame's data and whether it is an event.
/// </summary>
public record MetadataFrame(DataNode.Group Data, bool IsEvent);
