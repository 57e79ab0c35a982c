/*
 * Keeps recent Group data per Guid object id in a size-limited memory cache and maps string onvif
 * ids to Guid ids through a two-way dictionary. GetObjectIdByOnvifId creates and remembers a Guid
 * the first time an id is seen. When a cached object is evicted for any reason except replacement,
 * its id mapping is dropped too, so a later lookup of the same onvif id yields a fresh Guid.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using Group = Alvezo.Metadata.DataNode.Group;
using Microsoft.Extensions.Caching.Memory;
using MeldaTro.PluginLoader.Metadata.ValueConverters;

namespace MeldaTro.PluginLoader.Metadata;

public class AnalyticsCache : IOnvifObjectIdMap
{
    private readonly MemoryCache _cache;
    private readonly MemoryCacheEntryOptions _entryOptions;
    private readonly BiDictionary<string, Guid> _onvifIdMap;

    public AnalyticsCache()
    {
        // Every entry has Size 1, so the limit of 100 caps the cache at 100 objects; expired
        // entries are swept about once a minute.
        _cache = new MemoryCache(
            new MemoryCacheOptions
            {
                SizeLimit = 100,
                ExpirationScanFrequency = TimeSpan.FromMinutes(1)
            });

        // An entry expires after 30 seconds without being read or set, and each access restarts
        // that window.
        _entryOptions = new MemoryCacheEntryOptions
        {
            Size = 1,
            SlidingExpiration = TimeSpan.FromSeconds(30)
        }.RegisterPostEvictionCallback(PostEvictionCallback);
        
        _onvifIdMap = new BiDictionary<string, Guid>();
    }

    public void UpdateObject(Guid id, Group data)
    {
        _cache.Set(id, data, _entryOptions);
    }

    public bool TryGetObjectData(Guid id, [MaybeNullWhen(false)] out Group data)
    {
        return _cache.TryGetValue(id, out data);
    }

    public void MapOnvifIdToObjectId(string onvifId, Guid id)
    {
        _onvifIdMap[onvifId] = id;
    }

    public Guid GetObjectIdByOnvifId(string onvifId)
    {
        if (!_onvifIdMap.TryGetValue(onvifId, out var objId))
        {
            // For numeric ids, the first 4 bytes of BitConverter's 8-byte form overwrite the first
            // 4 bytes of a random Guid. For example, on a little-endian machine "5" gives a Guid
            // whose byte array starts 05 00 00 00, with the rest random.
            if (long.TryParse(onvifId, out var longId))
            {
                var bytes = BitConverter.GetBytes(longId);
                objId = Guid.NewGuid();
                var buffer = objId.ToByteArray();
                Array.Copy(bytes, 0, buffer, 0, 4);
                objId = new Guid(buffer);
            }
            else
            {
                objId = Guid.NewGuid();
            }
            _onvifIdMap.Add(onvifId, objId);
        }

        return objId;
    }

    private void PostEvictionCallback(object key, object? value, EvictionReason reason, object? state)
    {
        // Set on an id that is already cached raises a Replaced eviction, and returning here keeps
        // the onvif mapping of an object that is only being updated.
        if (reason == EvictionReason.Replaced)
            return;

        if (key is Guid guidKey)
        {
            // The key is the Guid object id, so this removes the pair from its value side.
            _onvifIdMap.Remove(guidKey);
        }
    }
}
