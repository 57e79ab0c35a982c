/*
 * Finds unused serial numbers for a plugin loader by comparing the hardware infos reported by the
 * remote API against the serials already stored on that loader's plugins. TryFindNextSerialAsync
 * narrows the free list to one factory by prefix. An Unavailable result from the API passes
 * through both methods unchanged.
 */
using OneOf;
using MeldaTro.Gateway.Api.SelroLix;
using OneOf.Types;
using MeldaTro.Gateway.Api.Results;
using RemotePluginGateway.API.Service;

namespace RemotePluginGateway.Service;

public class PluginSerialProvider(IGCoreApi selrolix, IDataService dataService) : IPluginSerialProvider
{
    private readonly IGCoreApi _selrolix = selrolix;
    private readonly IDataService _dataService = dataService;

    /// <summary>
    /// Attempts to find the next available serial number for a specific plugin loader.
    /// </summary>
    public async Task<OneOf<string, NotFound, Unavailable>> TryFindNextSerialAsync(Guid pluginLoaderId, string factoryName)
    {
        // Example: factory Reverb gives the prefix "<loader id>_Reverb", and the first free serial
        // in index order that starts with it is returned.
        var partialSerial = $"{pluginLoaderId:D}_{factoryName}";
        var freeSerialsResult = await GetFreeSerialsAsync(pluginLoaderId);
        return freeSerialsResult.Match<OneOf<string, NotFound, Unavailable>>(
            freeSerials =>
            {
                var nextFreeSerial = freeSerials.FirstOrDefault(s => s.StartsWith(partialSerial));
                if (nextFreeSerial != null)
                {
                    return nextFreeSerial;
                }
                return new NotFound();
            },
            unavailable => unavailable);
    }

    /// <summary>
    /// Retrieves a list of all own available serial numbers for a specific plugin loader.
    /// This includes ones that are registered, but not created yet.
    /// </summary>
    public async Task<OneOf<IEnumerable<string>, Unavailable>> GetFreeSerialsAsync(Guid pluginLoaderId)
    {
        // Serials of stored plugins count as used; plugins with no serial are ignored.
        var usedSerials = _dataService.PluginsRepository.FindByLoaderId(pluginLoaderId)
            .Where(plugin => plugin.Serial != null)
            .Select(plugin => plugin.Serial!)
            .ToHashSet();

        var hardwareInfosResult = await _selrolix.EnumerateHardwareInfosAsync(pluginLoaderId);
        // The returned sequence is deferred, so it is filtered and sorted only when the caller
        // enumerates it.
        return hardwareInfosResult.Match<OneOf<IEnumerable<string>, Unavailable>>(
            hardwareInfos =>
                OneOf<IEnumerable<string>, Unavailable>.FromT0(hardwareInfos
                     .Where(hi => (Guid)hi.PluginLoaderId == pluginLoaderId)
                     .Where(hi => !usedSerials.Contains(hi.Serial))
                     .OrderBy(hi => GetSerialIndex(hi.Serial))
                     .Select(hi => hi.Serial)),
            unavailable => unavailable);
    }

    /// <summary>
    /// Orders serials by the number after the last space: "X 2" gives 2 and sorts before "X 10" at
    /// 10. A serial with no numeric tail, such as "X", gives -1 and sorts first.
    /// </summary>
    private static int GetSerialIndex(string serial)
    {
        var lastPart = serial.Split(" ").LastOrDefault();
        return int.TryParse(lastPart, out int result) ? result : -1;
    }
}
