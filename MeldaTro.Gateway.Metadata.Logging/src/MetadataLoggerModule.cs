/*
 * Copies metadata frames into gzip-compressed log files, one per video, while enabled. MainAsync
 * reads frames, takes the video UUID from each frame's "source" group, checks it with TestFilter,
 * and lazily opens a writer for each new id, appending to "<id>.bin" in the log directory. Writers
 * stay in a dictionary for the whole run and are all disposed once the loop ends, whether by
 * cancellation, a null frame or an exception.
 */
using Alvezo.Metadata;
using static Alvezo.Metadata.DataNode;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MeldaTro.Metadata;
using MeldaTro.Metadata.MultiFormat;
using System.IO.Compression;

namespace MeldaTro.Gateway.Metadata.Logging;

public class MetadataLoggerModule : IMainEntry
{
    private readonly IMetadataSource _source;
    private readonly ILogger<MetadataLoggerModule> _logger;
    private readonly MetadataLoggerOptions _options;
    private readonly string _logDir;

    public MetadataLoggerModule(IMetadataSource source, IOptions<MetadataLoggerOptions> options, ILogger<MetadataLoggerModule> logger)
    {
        _source = source;
        _logger = logger;
        _options = options.Value;
        // Resolved once, against the working directory at construction.
        _logDir = Path.GetFullPath(_options.LogDir);
    }

    public static void InitializeModule(IModuleInitialization init)
    {
        init.RegisterServices(r => r.Services.Configure<MetadataLoggerOptions>(r.Configuration.GetSection("MetadataLogger")));
    }

    public async Task MainAsync(CancellationToken token = default)
    {
        if (_options.Enabled)
        {
            _logger.LogInformation("Logging metadata for {IncludeModulesCount} modules to directory {LogDir}", _options.FilterModuleIds.Count, _logDir);
            Directory.CreateDirectory(_logDir);
            // Reads every frame; filtering is done per frame by TestFilter.
            IMetadataStreamReader reader = _source.CreateReader(AllFilter.Instance);
            Dictionary<Guid, MultiFormatWriter> writerDict = [];

            try
            {
                while (!token.IsCancellationRequested)
                {
                    MetadataFrame frame = await reader.ReadFrameAsync(token);
                    // A null frame ends the stream.
                    if (frame == null)
                        break;
                    // Frames without a "source" group or its "video" UUID are skipped.
                    if (frame.Data.TryGet("source", out Group? source) && source.TryGet("video", out Uuid? videoId) && TestFilter(videoId.Value))
                    {
                        if (!writerDict.TryGetValue(videoId.Value, out MultiFormatWriter? writer))
                        {
                            string fileName = $"{videoId.Value:N}.bin";
                            // Append keeps data from earlier runs, with each run adding a new gzip
                            // member; leaveOpen false makes disposing the writer close the file.
                            writer = new MultiFormatWriter(new GZipStream(new FileStream(Path.Combine(_logDir, fileName), FileMode.Append), CompressionMode.Compress), leaveOpen: false);
                            writerDict.Add(videoId.Value, writer);
                        }
                        await writer.WriteFrameAsync(frame, token);
                    }
                }
            }
            finally
            {
                foreach (MultiFormatWriter writer in writerDict.Values)
                    writer.Dispose();
            }
        }
    }

    private bool TestFilter(Guid id)
    {
        // An empty Include list logs nothing, an empty Exclude list logs everything, and an
        // undefined mode value logs nothing.
        return _options.FilterMode switch
        {
            MetadataLoggerOptions.LoggingFilterMode.NoFilter => true,
            MetadataLoggerOptions.LoggingFilterMode.Include => _options.FilterModuleIds.Contains(id),
            MetadataLoggerOptions.LoggingFilterMode.Exclude => !_options.FilterModuleIds.Contains(id),
            _ => false,
        };
    }
}
