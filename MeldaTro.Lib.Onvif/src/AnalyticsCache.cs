using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Microsoft.Extensions.Caching.Memory;
using MeldaTro.Metadata.DataNode;
using MeldaTro.Lib.Onvif.Metadata.ValueConverters;

namespace MeldaTro.Lib.Onvif;

public class AnalyticsCache : IOnvifObjectIdMap
{
    /// <summary>
    /// Entries are keyed by internal object id and hold that object's last data group; eviction
    /// also drops the id's mapping.
    /// </summary>
    private readonly MemoryCache _cache;
    private readonly MemoryCacheEntryOptions _entryOptions;
    private readonly BiDictionary<string, Guid> _onvifIdMap;

    public AnalyticsCache()
    {
        // With every entry sized 1, SizeLimit of 100 caps the cache at 100 objects; further Set
        // calls are not stored once full.
        _cache = new MemoryCache(new MemoryCacheOptions
        {
            SizeLimit = 100,
            ExpirationScanFrequency = TimeSpan.FromMinutes(1)
        });

        _entryOptions = new MemoryCacheEntryOptions
        {
            Size = 1, // Object size is counted towards SizeLimit
            SlidingExpiration = TimeSpan.FromSeconds(30)
        };

        // One options instance is shared by every entry, so each entry gets this callback.
        _entryOptions.RegisterPostEvictionCallback(PostEvictionCallback);

        _onvifIdMap = new BiDictionary<string, Guid>();
    }

    public void UpdateObject(Guid id, Group data)
    {
        _cache.Set(id, data, _entryOptions);
    }

    public bool TryGetObjectData(Guid id, [MaybeNullWhen(false)] out Group data)
    {
        if (_cache.TryGetValue<Group>(id, out data))
            return true;

        return false;
    }

    public void MapOnvifIdToObjectId(string onvifId, Guid id)
    {
        _onvifIdMap[onvifId] = id;
    }

    /// <summary>
    /// Repeated calls with the same unknown camera id return the same new Guid, because the first
    /// call stores it.
    /// </summary>
    public Guid GetObjectIdByOnvifId(string onvifId)
    {
        // There should usually be no need to map the id of an object outside the current source,
        // but to comply with the specification we accept a new mapping if the object id is unknown.
        if (!_onvifIdMap.TryGetValue(onvifId, out var guid))
            _onvifIdMap.Add(onvifId, guid = Guid.NewGuid());

        return guid;
    }

    /// <summary>
    /// Replacement keeps the mapping because the same id is still cached; expiry, capacity or
    /// removal drop the camera id that points to it.
    /// </summary>
    private void PostEvictionCallback(object key, object value, EvictionReason reason, object state)
    {
        if (reason == EvictionReason.Replaced)
            return;

        if (key is Guid guid)
            _onvifIdMap.Remove(guid);
    }
}
