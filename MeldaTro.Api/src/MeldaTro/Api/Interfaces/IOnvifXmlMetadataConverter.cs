using System;
using System.Collections.Generic;
using System.IO.Pipelines;
using System.Threading;
using System.Threading.Tasks;
using Alvezo.Metadata;
using Microsoft.Extensions.Logging;

namespace MeldaTro.Api.Interfaces;

public interface IOnvifXmlMetadataConverterFactory
{
    /// <summary>
    /// The map translates video source names to module ids. The camera identification defaults to
    /// "unknown".
    /// </summary>
    IOnvifXmlMetadataConverter Create(
        IReadOnlyDictionary<string, Guid> videoSourceToModuleId,
        ILogger logger,
        string cameraIdentification = "unknown");
}

public interface IOnvifXmlMetadataConverter : IDisposable
{
    /// <summary>
    /// The bool is passed along with each converted frame group.
    /// </summary>
    event Action<Alvezo.Metadata.DataNode.Group, bool> MetadataFrameConverted;
    
    /// <summary>
    /// Inject ONVIF/XML documents as fast as possible forget to this pipewriter. The default converter implementation
    /// uses System.Xml.Linq XDocument, so rubish will be handled gracefully including invalid data. XNames will internally
    /// interned.
    /// </summary>
    PipeWriter Writer { get; }
    
    /// <summary>
    /// Processes data written to Writer until cancelled.
    /// </summary>
    Task Run(
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Alternative interface to push strings in one step, but implementation is internally using PipeWriter chunks
    /// </summary>
    void ConvertOnvifXml(string onvifXml);

    /// <summary>
    /// The supported metadata description keys the implementation supports, which all must have an associated ModuleId
    /// mapping. The ModuleId is NOT the io module provider. It is the provider which belongs to the corresponding
    /// device module ModuleId (video module ModuleId). Stupid but working way for correct metadata injection.
    /// </summary>
    List<string> TopicKeys { get; }
}
