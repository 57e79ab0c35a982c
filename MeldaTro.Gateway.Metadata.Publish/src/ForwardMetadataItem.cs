/*
 * Carries one metadata frame group to forward, flagged as an event or not.
 */
namespace MeldaTro.Gateway.Metadata.Publish;

public sealed record ForwardMetadataItem(Alvezo.Metadata.DataNode.Group Frame, bool IsEvent);
