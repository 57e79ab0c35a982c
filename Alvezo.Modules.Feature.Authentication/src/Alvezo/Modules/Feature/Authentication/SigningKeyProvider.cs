/*
 * Collects the public keys that bearer tokens may be signed with. The constructor starts one load
 * task at once. That task adds the authentication certificate's key and the configured keys, then
 * the keys cached on disk, then the keys published by the OpenID server. The server's keys replace
 * the cached ones and are written back to the cache. GetSigningKeysAsync waits for that task
 * before answering, and a failure anywhere in the load is swallowed, leaving whatever was gathered
 * so far.
 */
using Alvezo.Modules.Feature.Authentication.Config;
using Alvezo.Modules.Feature.Https.Ports;
using Alvezo.Shared.Modules.Ports;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Alvezo.Modules.Feature.Authentication;

public class SigningKeyProvider : ISigningKeyProvider
{
    /// <summary>
    /// Relative to the machine-wide application data folder; one file per key id.
    /// </summary>
    private const string _storagePath = @"Alvezo\GId\keys";

    private readonly HttpClient _httpClient;
    private readonly IOptions<SiginingKeyProviderOptions> _siginingKeyProviderOptions;
    private readonly IServerDiscovery _discover;
    private readonly Lazy<Task> _dataLazy;
    private ICollection<JsonWebKey> SigningKeys { get; set; } = new Collection<JsonWebKey>();
    /// <summary>
    /// The certificate key and the configured keys; they stay trusted when the hub's keys are fetched.
    /// </summary>
    private readonly List<JsonWebKey> _localKeys = new();


    private string StorageDirectory() => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _storagePath);

    public async Task<ICollection<JsonWebKey>> GetSigningKeysAsync()
    {
        await _dataLazy.Value;
        return SigningKeys;
    }

    public SigningKeyProvider(IGetHttpClient httpClient, IOptions<SiginingKeyProviderOptions> siginingKeyProviderOptions, ICertificateList certificateList, IServerDiscovery discover)
    {
        _httpClient = httpClient.GetAuthHttpClient();
        _siginingKeyProviderOptions = siginingKeyProviderOptions;
        _discover = discover;
        // InitialLoadKeysAsync is called here, not inside the lazy factory, so the load begins
        // during construction and the lazy only hands out that one task.
        _dataLazy = new Lazy<Task>(InitialLoadKeysAsync(certificateList));
    }

    public async Task InitialLoadKeysAsync(ICertificateList certificateList)
    {
        try
        {
            var authCertificate = certificateList.GetCertificates(Https.Enumerations.CertType.Authentication).FirstOrDefault();
            if (authCertificate != null)
            {
                var publicKey = Https.HttpsCommand.CreateCertificate.CertificateHelper.JwkCertificateManager.GetPublicJwkFromCertificate(authCertificate.Certificate);
                _localKeys.Add(publicKey);
            }


            // Example: one certificate key plus two configured keys gives three local keys; these
            // also seed the served collection.
            foreach (var publicKey in _siginingKeyProviderOptions.Value.SigningKeys)
                _localKeys.Add(publicKey);
            foreach (var publicKey in _localKeys)
                SigningKeys.Add(publicKey);

            // Cached keys come first, so an unreachable server still leaves the last fetched keys
            // in use; the exception the hub call throws ends in the outer catch.
            await LoadKeysFromCacheAsync();
            await LoadSigningKeysAsync();
        }
        catch (Exception)
        {
        }
    }

    private async Task LoadSigningKeysAsync()
    {
        var uri = await _discover.GetServerUri();
        // No authority configured: the local and cached keys stay as they are.
        if (string.IsNullOrEmpty(uri))
            return;


        try
        {
            var configurationManager = new ConfigurationManager<OpenIdConnectConfiguration>(
                uri + "/.well-known/openid-configuration",
                new OpenIdConnectConfigurationRetriever(),
                new HttpDocumentRetriever(_httpClient));

            var _oidcConfig = await configurationManager.GetConfigurationAsync();
            // The hub's keys replace the cached ones; the certificate key and the configured keys
            // are kept.
            SigningKeys = _localKeys.Concat(_oidcConfig.JsonWebKeySet.Keys).ToList();
            // Continuing the example, five hub keys give eight served keys, and those five are
            // written to the cache.
            await StoreKeysAsync(_oidcConfig.JsonWebKeySet.Keys);
        }
        catch (Exception)
        {
            throw new Exception("Unable to contact/retrieve public keys from openId server: " + uri);
        }
    }

    public async Task RefreshKeysAsync()
    {
        await LoadSigningKeysAsync();
    }

    private async Task LoadKeysFromCacheAsync()
    {
        var directory = StorageDirectory();
        if (Directory.Exists(directory))
        {
            var files = Directory.EnumerateFiles(directory, "*.key");
            foreach (var file in files)
            {
                var json = await File.ReadAllTextAsync(file);
                try
                {
                    var key = System.Text.Json.JsonSerializer.Deserialize<JsonWebKey>(json);
                    // Files that don't parse, or keys without an id, are skipped.
                    if (key != null && key.Kid != null)
                        SigningKeys.Add(key);
                }
                catch (Exception)
                {
                }
            }
        }
    }

    private async Task StoreKeysAsync(IEnumerable<JsonWebKey> keys)
    {
        var directory = StorageDirectory();
        if (!Directory.Exists(directory))
            Directory.CreateDirectory(directory);

        foreach (var key in keys)
        {
            // A key with an existing id overwrites its file, so the cache holds one file per id.
            var filePath = Path.Combine(directory, key.KeyId + ".key");
            string json = System.Text.Json.JsonSerializer.Serialize(key);
            await File.WriteAllTextAsync(filePath, json);
        }
    }

    /// <summary>
    /// Adds to the current collection only; the next hub load rebuilds it from the local and hub
    /// keys, dropping this key.
    /// </summary>
    public void AddSigningKeyAsync(JsonWebKey key)
    {
        SigningKeys.Add(key);
    }
}

public interface ISigningKeyProvider
{
    Task<ICollection<JsonWebKey>> GetSigningKeysAsync();
    void AddSigningKeyAsync(JsonWebKey key);
}
