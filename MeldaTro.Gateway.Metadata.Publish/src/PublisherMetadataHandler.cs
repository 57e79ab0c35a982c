/*
 * Declares PublisherMetadataHandler, a public class with no fields, methods or state of its own.
 */
using Alvezo.Metadata;
using Alvezo.Metadata.MultiFormat;
using Google.Protobuf;
using Google.Protobuf.Collections;
using System.Buffers;
using System.Threading.Channels;

namespace MeldaTro.Gateway.Metadata.Publish;

public class PublisherMetadataHandler
{

}
