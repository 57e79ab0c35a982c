using System.Collections.Generic;
using Alvezo.GHub.Sdk.Models;

namespace Alvezo.GHub.Sdk.Interfaces
{
    /// <summary>
    /// Local store of config entries keyed by name.
    /// </summary>
    public interface IConfigCacheService
    {
        /// <summary>
        /// Get the config from the cache.
        /// </summary>
        ConfigStoreModel<T> Get<T>(string key);

        /// <summary>
        /// Get the config cache.
        /// </summary>
        List<ConfigStoreModel<byte[]>> GetConfigCache();

        /// <summary>
        /// Set the config in the cache.
        /// </summary>
        void Set(string key, object value);

        /// <summary>
        /// Delete the config from the cache.
        /// </summary>
        void Delete(string key);

        /// <summary>
        /// Override the config cache.
        /// </summary>
        void Override(List<ConfigStoreModel<byte[]>> newConfigCache);
    }
}
