/*
 * Keeps a list of metadata-to-action mappings built from configuration. For each incoming data
 * group, it turns into action strings the mappings that are enabled, whose required property keys
 * are all present and whose conditions match. LoadConfig replaces the list by passing each
 * configured entry through CreateMapping, which logs and skips entries that fail to build.
 */
using Alvezo.Metadata;
using OneOf.Types;
using OneOf;
using MeldaTro.Gateway.SelroLix.ActionMapping;
using MeldaTro.Gateway.SelroLix.ActionMapping.Models;
using RemotePluginGateway.API.Service;
using MeldaTro.Gateway.Api.Service;
using System.Collections.Frozen;
using Google.Protobuf;
using Microsoft.Extensions.Logging;

namespace MeldaTro.Gateway.SelroLix.Service
{
    public class SelroLixActionMappingManager : IGCoreActionMappingManager
    {
        private ILogger<SelroLixActionMappingManager> _logger;
        private IActionSchemasService _actionSchemas;
        private IMediaChannelService _channels;

        /// <summary>
        /// Each entry stores the config's Extensions as a set, so each call's key check is a direct
        /// subset test.
        /// </summary>
        private readonly List<(TemplatedSelroLixActionMappingConfig Config, HashSet<string> ExtensionFilter, IGCoreActionMapping Mapping)> _mappings;

        public SelroLixActionMappingManager(
            ILogger<SelroLixActionMappingManager> logger,
            IActionSchemasService actionSchemas,
            IMediaChannelService channels)
        {
            _logger = logger;
            _actionSchemas = actionSchemas;
            _channels = channels;

            _mappings = new();
        }

        public List<TemplatedSelroLixActionMappingConfig> GetMappingConfigs() => _mappings.Select(x => x.Config).ToList();

        public OneOf<TemplatedSelroLixActionMapping, None, Error> CreateMapping(TemplatedSelroLixActionMappingConfig map)
        {
            var mapResult = TemplatedSelroLixActionMapping.CreateFrom(map, _actionSchemas, _channels, _logger);

            if (mapResult.TryPickT0(out var mapInstance, out var error))
            {
                // Entries are appended with no check on Id, so adding the same config twice yields
                // two entries that both produce strings.
                _mappings.Add((map, map.Extensions.ToHashSet(), mapInstance));
                return mapInstance;
            }

            _logger.LogWarning("could not parse selrolix action mapping {id}: {reason}", map.Id, error.Value);
            // Failure always returns Error, never None, and the reason goes only to the log.
            return new Error();
        }

        public void LoadConfig(SelroLixActionMappingConfigurationRoot config)
        {
            // Clearing first makes a reload replace the list; if every entry fails, the list ends
            // empty.
            _mappings.Clear();

            foreach (var map in config.SelroLixActionMappings)
            {
                CreateMapping(map);
            }
        }

        private static bool TryGetChannelId(DataNode.Group root, out Guid channelId)
        {
            channelId = default;

            if (root.TryGet("source", out DataNode.Group? source) && source.TryGet("channel", out DataNode.Uuid? channel))
            {
                // An empty GUID counts as absent: channelId is still assigned, but the method
                // returns false.
                return (channelId = channel.Value) != Guid.Empty;
            }

            return false;
        }

        // map incoming bridge metadata to g-core actions
        public Task<string[]> MapToSelroLixActionStringsAsync(DataNode.Group? data)
        {
            if (data is null)
                return Task.FromResult(Array.Empty<string>());

            TryGetChannelId(data, out var channelId);

            var inputExtensions = data.Properties.Keys.ToHashSet();

            // A mapping passes only when every extension it lists is a top-level key; filter {a,b}
            // against keys {a,b,c} passes, {a,d} fails, and an empty filter passes always.
            IEnumerable<Task<string>> resolveActionsTasks = _mappings
                .Where(m => m.Config.IsEnabled)
                .Where(m => m.ExtensionFilter.IsSubsetOf(inputExtensions))
                .Select(m => m.Mapping.CreateContext(data))
                .Where(static e => e.ConditionMatches())
                .Select(static e => e.MapToActionStringAsync());
            // Results follow list order of the matching mappings; no match gives an empty array.
            return Task.WhenAll(resolveActionsTasks);
        }
    }
}
