/*
 * Mutable value type pairing a Guid with a metadata group frame.
 */
using Alvezo.Metadata;

namespace MeldaTro.Gateway.Api.Service;

public struct MetaDataInfo
{
    public Guid mcId { get; set; }
    public DataNode.Group frame { get; set; }
}
