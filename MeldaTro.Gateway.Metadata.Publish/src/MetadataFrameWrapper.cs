/*
 * Pairs a metadata data node with a flag telling whether it is an event.
 */
using Alvezo.Metadata;
using DataNode = Alvezo.Metadata.DataNode;

namespace MeldaTro.Gateway.Metadata.Publish;

public record MetadataFrameWrapper(bool IsEvent, DataNode Data);
