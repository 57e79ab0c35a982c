/*
 * Keeps config values in memory as UTF-8 bytes, keyed by config key, and mirrors them to a JSON
 * file. The file is read once at construction and rewritten after each Set, Delete and Override.
 * Set updates an existing entry and bumps its counter, or else adds a new entry with counter zero.
 * Byte arrays are stored as given, and JsonElement values are stored as their raw JSON text. Get
 * returns an entry either as its stored bytes or parsed into a JsonElement, and GetConfigCache and
 * Override read or replace the whole map.
 */
#pragma warning disable CS1591 // Suppress XML documentation warnings for public members (includes properties, constructors, and methods)

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using Alvezo.GHub.Sdk.Interfaces;
using Alvezo.GHub.Sdk.Models;
using Microsoft.Extensions.Logging;
using File = System.IO.File;

namespace Alvezo.GHub.Sdk.Services;

/// <summary>
///  Provides a local cache of config store values.
/// </summary>
/// <remarks>Stores the config values locally.</remarks>
public class ConfigCacheService : IConfigCacheService
{
    /// <summary>
    /// A relative path, so the file is resolved against the process's current working directory.
    /// </summary>
    private readonly string _localCachePath = "configstore_cache.json";
    private readonly object _saveLock = new();
    /// <summary>
    /// Not readonly because LoadCache replaces it with the deserialized dictionary.
    /// </summary>
    private ConcurrentDictionary<string, ConfigStoreModel<byte[]>> _localCache = new();

    public ConfigCacheService()
    {
        LoadCache();
    }

    private void LoadCache()
    {
        if (File.Exists(_localCachePath))
        {
            var json = File.ReadAllText(_localCachePath);
            // A malformed file throws here and so fails the constructor, while a file holding JSON
            // null gives an empty cache.
            var list = JsonSerializer.Deserialize<ConcurrentDictionary<string, ConfigStoreModel<byte[]>>>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            _localCache = list ?? new();
        }
    }

    private void SaveCache()
    {
        lock (_saveLock)
        {
            string json = JsonSerializer.Serialize(_localCache, new JsonSerializerOptions { WriteIndented = true });
            // Rewrites the whole file on every change. The lock keeps concurrent saves from
            // writing to the same file at once.
            File.WriteAllText(_localCachePath, json);
        }
    }

    /// <summary>
    /// Builds a new entry instead of mutating the old one, so an entry with Counter 2 is replaced
    /// by one with Counter 3 that keeps the same key. Returns false when the key is absent or the
    /// value is neither byte[] nor JsonElement.
    /// </summary>
    private bool UpdateExisting(string key, object value)
    {
        if (_localCache.TryGetValue(key, out var oldValue))
        {
            var newConfig = new ConfigStoreModel<byte[]>();
            newConfig.Key = key;
            newConfig.ConfigName = ConfigStoreKey.ExtractConfigName(key);
            newConfig.Counter = oldValue.Counter + 1;

            if (value is byte[] bytes)
            {
                newConfig.Value = bytes;
            }
            else if (value is JsonElement jsonElement)
            {
                newConfig.Value = Encoding.UTF8.GetBytes(jsonElement.GetRawText());
            }
            else
            {
                return false;
            }

            bool success = _localCache.TryUpdate(key, newConfig, oldValue);

            return true;
        }

        return false;
    }

    public bool TryAddNewValue(string key, object value)
    {
        var newConfig = new ConfigStoreModel<byte[]>();
        newConfig.Key = key;
        newConfig.ConfigName = ConfigStoreKey.ExtractConfigName(key);
        // New entries always start at counter zero, including those re-added by Override, which
        // resets any earlier counter.
        newConfig.Counter = 0;

        if (value is byte[] bytes)
        {
            newConfig.Value = bytes;
        }
        else if (value is JsonElement jsonElement)
        {
            newConfig.Value = Encoding.UTF8.GetBytes(jsonElement.GetRawText());
        }
        else
        {
            return false;
        }

        bool success = _localCache.TryAdd(key, newConfig);

        return success;
    }

    public void Set(string key, object value)
    {
        if (value is null)
        {
            return;
        }

        // Update is tried before add so an existing key keeps counting up instead of failing
        // TryAdd; if both refuse, an exception follows, for example when the value is a string.
        if (UpdateExisting(key, value))
        {
            SaveCache();
        }
        else if (TryAddNewValue(key, value))
        {
            SaveCache();
        }
        else
        {
            throw new Exception("Invalid config value for key '" + key + "'");
        }
    }

    public void Delete(string key)
    {
        if (_localCache.TryGetValue(key, out var value))
        {
            // Does not remove the entry. It keeps the key with an empty value and a bumped
            // counter, so Get with byte[] still returns it.
            value.Value = [];
            value.Counter++;
            _localCache.TryUpdate(key, value, value);
            SaveCache();
        }
    }

    public ConfigStoreModel<T>? Get<T>(string key)
    {
        _localCache.TryGetValue(key, out var value);

        if (value is null)
        {
            return null;
        }

        if (typeof(T) == typeof(JsonElement))
        {
            // An entry with an empty value, such as one left by Delete, is not valid JSON and
            // is treated as absent. The JsonDocument is never disposed.
            if (value.Value is null || value.Value.Length == 0)
            {
                return null;
            }

            var document = JsonDocument.Parse(value.Value);
            JsonElement root = document.RootElement;

            var config = new ConfigStoreModel<JsonElement>
            {
                Key = value.Key,
                ConfigName = value.ConfigName,
                Value = root,
                Counter = value.Counter,
            };

            return config as ConfigStoreModel<T>;
        }
        else if (typeof(T) == typeof(byte[]))
        {
            // Returns the cached instance itself, so changes a caller makes to it alter the
            // in-memory cache without being written to the file.
            return value as ConfigStoreModel<T>;
        }
        else
        {
            throw new Exception("Invalid type vor value of config with key " + key);
        }
    }

    public List<ConfigStoreModel<byte[]>> GetConfigCache()
    {
        var result = new List<ConfigStoreModel<byte[]>>();

        foreach (var key in _localCache.Keys)
        {
            // For a key still present, Get<byte[]> returns the stored entry, including an emptied
            // one left by Delete. A key removed in the meantime gives null here, and the JSON
            // lookup then gives null too, so that key is skipped.
            var value = Get<byte[]>(key);
            if (value is null)
            {
                var jsonValue = Get<JsonElement>(key);
                if (jsonValue is null)
                {
                    continue;
                }

                value = new ConfigStoreModel<byte[]>
                {
                    Key = key,
                    ConfigName = jsonValue.ConfigName,
                    Value = Encoding.UTF8.GetBytes(jsonValue.Value.GetRawText()),
                    Counter = jsonValue.Counter,
                };
            }

            result.Add(value);
        }

        return result;
    }

    public void Override(List<ConfigStoreModel<byte[]>> newConfigCache)
    {
        // Clearing first drops every key missing from the new list. Entries whose Value is null
        // are skipped by TryAddNewValue, and for duplicate keys the first entry wins.
        _localCache.Clear();
        foreach (var config in newConfigCache)
        {
            TryAddNewValue(config.Key, config.Value);
        }

        SaveCache();
    }
}
