using System;
using System.Collections.Generic;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using MeldaTro.Api.Interfaces;
using MeldaTro.PluginLoader.Metadata;
using static System.Reflection.Assembly;

namespace MeldaTro.PluginLoader.Metadata;

/// <summary>
/// Factory for creating ONVIF XML metadata converters.
/// </summary>
public class OnvifXmlMetadataConverterFactory : IOnvifXmlMetadataConverterFactory
{
    private readonly string _templatesPath;

    public OnvifXmlMetadataConverterFactory(string templatesPath)
    {
        _templatesPath = templatesPath;
    }

    /// <summary>
    /// Creates a new converter instance.
    /// </summary>
    /// <param name="videoSourceToModuleId">Mapping from video source to module ID</param>
    /// <param name="logger">Logger instance</param>
    /// <returns>A new converter instance implementing IOnvifXmlMetadataConverter</returns>
    public IOnvifXmlMetadataConverter Create(
        IReadOnlyDictionary<string, Guid> videoSourceToModuleId,
        ILogger logger,
        string cameraIdentification = "unknown")
    {
        // Create components needed by the converter
        var cache = new AnalyticsCache();
        // All converters share the process-wide default normalizer.
        return new MetadataXmlConverterStream(_templatesPath, cache, videoSourceToModuleId, StringNormalizer.Default, logger, cameraIdentification);
    }
}
