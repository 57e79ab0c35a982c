/*
 * Wraps the WCF clients for an ONVIF device. The constructor builds an HTTP or HTTPS binding and a
 * device-service client with digest credentials. Service clients made later reuse that binding,
 * copy those credentials and are cached by type, and the first lookup fills the cache under a
 * one-slot semaphore. Stream URIs come from Media or Media2, and the Media2 path retries sibling
 * profiles and finally builds an RTSP address. Encoder changes read the device's option ranges,
 * clamp the request into them, write the configuration and read it back. Profile operations prefer
 * Media2 over Media, and Dispose closes or aborts every client.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using PluginLoader;
using MeldaTro.Api.Enums;
using MeldaTro.Api.Interfaces;
using MeldaTro.Sdk;

namespace MeldaTro.Lib.Onvif;

/// <summary>
/// Owns the cached service clients and the device client and releases them in Dispose. The
/// synchronous ConfigureStream and SetImageResolution overloads block the calling thread until
/// their async work completes.
/// </summary>
public class OnvifHelper : IDisposable
{
    /// <summary>
    /// One binding instance is handed to the device client and to every client built by
    /// CreateClientFromEndpoint, so all of them share the same transport, certificate and
    /// addressing settings.
    /// </summary>
    private readonly System.ServiceModel.Channels.Binding _binding;
    /// <summary>
    /// Stays null when building the endpoint in the constructor threw. GetCapabilities and
    /// CreateClient then return null, and CreateClientFromEndpoint throws.
    /// </summary>
    private readonly ServiceReference1.DeviceClient? _device;
    /// <summary>
    /// Gates GetClients so that the cache is filled by one caller at a time.
    /// </summary>
    private readonly SemaphoreSlim _initializingSemaphore;
    /// <summary>
    /// Becomes true only after all six AddClient calls have returned. If one of them throws, the
    /// flag stays false, so the next lookup runs GetClients again, and TryAdd keeps the clients
    /// that were already cached.
    /// </summary>
    private bool _initialized;
    /// <summary>
    /// By default this semaphore admits int.MaxValue holders, so waiting on it does not block. The
    /// three-argument constructor swaps in a caller-supplied semaphore, which can be shared across
    /// helper instances to limit concurrent encoder-options and encoder-write calls.
    /// </summary>
    private readonly SemaphoreSlim _dynacolorGetVideoEncoderConfigurationOptionsSemaphore =
        new(int.MaxValue);

    /// <summary>
    /// Kept for the localhost host rewrite and the WithHttp call in CreateClientFromEndpoint.
    /// </summary>
    private readonly BaseConnectionSettings _connectionSettings;
    private readonly ILogger _logger;
    /// <summary>
    /// Keyed by the exact generic type passed to AddClient, with the client instance created
    /// through Activator as the value.
    /// </summary>
    private readonly ConcurrentDictionary<Type, object> _clients = new();
    private readonly ConcurrentDictionary<string, int> _profileFailureCount = new();
    private const int MaxProfileFailures = 3;

    /// <summary>
    /// The chained two-argument constructor runs first and sets up the default semaphore. This body
    /// then replaces it with the shared one.
    /// </summary>
    public OnvifHelper(BaseConnectionSettings connectionSettings, ILogger logger,
        SemaphoreSlim dynacolorGetVideoEncoderConfigurationOptionsSemaphore) : this(connectionSettings, logger)
    {
        _dynacolorGetVideoEncoderConfigurationOptionsSemaphore = dynacolorGetVideoEncoderConfigurationOptionsSemaphore;
    }

    /// <summary>
    /// Endpoint or client construction errors are logged, not thrown. The instance then exists with
    /// a null device client, and later calls report that through null results or exceptions.
    /// </summary>
    public OnvifHelper(BaseConnectionSettings connectionSettings, ILogger logger)
    {
        _connectionSettings = connectionSettings;
        _logger = logger;

        // Empfehlung: Passwort-Check
        if (!string.IsNullOrEmpty(connectionSettings.PassEnc) &&
            (connectionSettings.PassEnc.StartsWith("#") || connectionSettings.PassEnc.StartsWith("!") ||
             connectionSettings.PassEnc.StartsWith("@")))
        {
            // This only logs a warning. The password is still used unchanged below.
            _logger.LogWarning(
                "Password starts with a special character (#, !, @). This is known to cause issues with WCF Digest Authentication.");
        }

        // Initial count 1 and maximum 1, so at most one GetClients body runs at a time.
        _initializingSemaphore = new SemaphoreSlim(1, 1);
        // AllowNoCertificate reaches only the HTTPS binding. The plain HTTP binding ignores it.
        _binding = CreateBinding(connectionSettings.UseHTTPS, connectionSettings.AllowNoCertificate);

        try
        {
            var port = connectionSettings.UseHTTPS ? connectionSettings.HTTPSPort : connectionSettings.Port;
            var protocol = connectionSettings.UseHTTPS ? "https" : "http";
            // Kein ?wsdl am Ende, bei WCF Client-Channels ist das nicht nötig
            var endpoint = new EndpointAddress($"{protocol}://{connectionSettings.Host}:{port}/onvif/device_service");

            // Device Client erstellen
            _device = new ServiceReference1.DeviceClient(_binding, endpoint);

            // Credentials setzen
            _device.ClientCredentials.HttpDigest.ClientCredential.UserName = connectionSettings.User;
            // CreateClientFromEndpoint reads the user name and password from this client, so every
            // service client gets the same digest credentials as the device client.
            _device.ClientCredentials.HttpDigest.ClientCredential.Password = connectionSettings.PassEnc;
        }
        catch (Exception ex)
        {
            // The exception is passed as a format argument, not as the exception parameter.
            // Construction still completes.
            _logger.LogError("{A0}", ex);
        }
    }

    /// <summary>
    /// Defaults to WS-Addressing 1.0 and forwards to the overload below, which picks the HTTPS or
    /// HTTP binding type.
    /// </summary>
    private static System.ServiceModel.Channels.Binding CreateBinding(bool useHttps, bool allowNoCertificate) =>
        CreateBinding(useHttps, allowNoCertificate, AddressingVersion.WSAddressing10);

    // Neue Methode mit AddressingVersion-Parameter
    private static System.ServiceModel.Channels.Binding CreateBinding(bool useHttps, bool allowNoCertificate,
        AddressingVersion addressing) =>
        useHttps
            ? new CustomHttpsBinding(addressing, allowNoCertificate)
            : new CustomHttpBinding(addressing);

    /// <summary>
    /// Liest die Fähigkeiten des Gerätes aus.
    /// Hinweis: Das Ergebnis ist Async.
    /// Nutzung wahlweise mit ".Result" oder "await"
    /// </summary>
    /// <returns></returns>
    public async Task<ServiceReference1.Capabilities1?> GetCapabilities()
    {
        // Returns null instead of throwing when the device client could not be created.
        if (_device == null) return null;
        // Each call is a fresh network round trip asking for all capability categories. Nothing
        // here is cached.
        var response =
            await _device.GetCapabilitiesAsync(new[] { ServiceReference1.CapabilityCategory.All });
        return response.Capabilities;
    }

    /// <summary>
    /// Each AddClient runs CreateClient, which calls GetCapabilities again. A full fill therefore
    /// costs six capability requests plus one GetServices request for Media2. A client whose
    /// address the device does not report is skipped, so the cache can hold fewer than six entries.
    /// An exception from GetCapabilities propagates to the caller and leaves _initialized false.
    /// </summary>
    public async Task GetClients()
    {
        // The semaphore allows only one caller to fill the cache. A second caller waits, then sees
        // the cache filled and returns.
        await _initializingSemaphore.WaitAsync();
        try
        {
            // A caller that waited while another filled the cache returns here without repeating
            // the work.
            if (_initialized)
                return;
            await AddClient<ServiceReference1.DeviceIOPortClient>();
            await AddClient<ServiceReference1.MediaClient>();
            await AddClient<ServiceReference1.Media2Client>();
            await AddClient<ServiceReference1.PTZClient>();
            await AddClient<ServiceReference1.ImagingPortClient>();
            await AddClient<ServiceReference1.DeviceClient>();
            _initialized = true;
        }
        finally
        {
            // Released in finally so that a failed fill does not leave later callers waiting
            // forever.
            _initializingSemaphore.Release();
        }
    }

    /// <summary>
    /// Before the cache is filled, this runs GetClients, which may block on the semaphore.
    /// Afterwards it only reads the cache. It returns null when the device did not advertise that
    /// service.
    /// </summary>
    public async ValueTask<T?> GetCachedClientAsync<T>() where T : class
    {
        if (!_initialized)
            return await GetCachedClientFromScratchAsync<T>();
        return GetCachedClientRaw<T>();
    }

    /// <summary>
    /// Turns a missing client into NotSupportedException. Most callers in this class catch it and
    /// log or fall back.
    /// </summary>
    public async Task<T> GetRequiredCachedClientAsync<T>() where T : class
    {
        var client = await GetCachedClientAsync<T>();
        if (client == null)
            throw new NotSupportedException($"No client {typeof(T)}");
        return client;
    }

    private T? GetCachedClientRaw<T>() where T : class
    {
        // A direct hit requires the same closed type that AddClient used as the key.
        if (!_clients.TryGetValue(typeof(T), out var client))
            client = _clients.OfType<T>().SingleOrDefault();
        return client as T;
    }

    /// <summary>
    /// Fills the cache, or waits for a fill that is already running, then reads from it.
    /// </summary>
    private async Task<T?> GetCachedClientFromScratchAsync<T>() where T : class
    {
        await GetClients();
        return GetCachedClientRaw<T>();
    }

    /// <summary>
    /// TryAdd never overwrites, so a retried GetClients keeps the instances created by an earlier
    /// partial run.
    /// </summary>
    private async Task AddClient<T>() where T : class
    {
        var client = await CreateClient<T>();
        if (client != null)
            _clients.TryAdd(typeof(T), client);
    }

    /// <summary>
    /// Picks the XAddr for the requested type from the capability sections. Media2 has no
    /// capability section here, so its address comes from GetServices instead. An unknown type or a
    /// missing address gives null.
    /// </summary>
    private async Task<T?> CreateClient<T>() where T : class
    {
        if (_device == null) return null;
        var capabilities =
            await _device.GetCapabilitiesAsync(new[] { ServiceReference1.CapabilityCategory.All });

        // The device I/O client and the device client below both read the Device section's XAddr,
        // so they point at the same address.
        if (typeof(T) == typeof(ServiceReference1.DeviceIOPortClient))
            return CreateClient<T>(capabilities?.Capabilities?.Device?.XAddr);
        if (typeof(T) == typeof(ServiceReference1.MediaClient))
            return CreateClient<T>(capabilities?.Capabilities?.Media?.XAddr);
        if (typeof(T) == typeof(ServiceReference1.Media2Client))
        {
            ServiceReference1.Service? service;
            try
            {
                // The boolean asks the device to include per-service capabilities. The Media2
                // entry is then found by exact, case-sensitive comparison with the Media2 WSDL
                // namespace.
                var services = await _device.GetServicesAsync(true);
                var media2Namespace = "http://www.onvif.org/ver20/media/wsdl";
                service = services.Service.FirstOrDefault(s => s.Namespace == media2Namespace);

                return CreateClient<T>(service?.XAddr);
            }
            catch (Exception)
            {
                // Any failure, for example a device that rejects GetServices, leaves Media2
                // uncached. Callers that use GetCachedClientAsync then fall back to Media.
                return null;
            }
        }

        if (typeof(T) == typeof(ServiceReference1.PTZClient))
            return CreateClient<T>(capabilities?.Capabilities?.PTZ?.XAddr);
        if (typeof(T) == typeof(ServiceReference1.ImagingPortClient))
            return CreateClient<T>(capabilities?.Capabilities?.Imaging?.XAddr);
        if (typeof(T) == typeof(ServiceReference1.DeviceClient))
            return CreateClient<T>(capabilities?.Capabilities?.Device?.XAddr);
        // Only the six types handled above can ever be created and cached by GetClients.
        return null;
    }

    /// <summary>
    /// A null address means the device reported no such service, so no client is built.
    /// </summary>
    private T? CreateClient<T>(string? xAddr) where T : class
    {
        return xAddr == null ? null : CreateClientFromEndpoint<T>(new EndpointAddress(xAddr));
    }

    /// <summary>
    /// Also public, so callers can build a client for an address they already know. It rewrites a
    /// localhost host to the configured host, passes the URI through WithHttp, constructs T by
    /// reflection and copies the device client's digest credentials. It throws
    /// InvalidOperationException when the device client is null or the created object is not a T.
    /// </summary>
    public T CreateClientFromEndpoint<T>(EndpointAddress endpoint) where T : class
    {
        var uriBuilder = new UriBuilder(endpoint.Uri);
        if (uriBuilder.Host.Equals("localhost", StringComparison.OrdinalIgnoreCase))
        {
            uriBuilder.Host = _connectionSettings.Host;
            endpoint = new EndpointAddress(uriBuilder.Uri);
        }

        // This runs on every endpoint after the localhost rewrite, so it sees the final host.
        endpoint = new EndpointAddress(endpoint.Uri.WithHttp(_connectionSettings));
        if (_device != null)
        {
            // Requires T to have a public constructor taking (Binding, EndpointAddress). Activator
            // throws if none matches.
            if (Activator.CreateInstance(typeof(T), _binding, endpoint) is T client)
            {
                // T is only known to be a class, so the credentials are reached by reflection.
                // Single throws unless exactly one public instance property has this name.
                var credentialsProperty = client.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Single(p => p.Name == "ClientCredentials");
                if (credentialsProperty.GetValue(client) is not System.ServiceModel.Description.ClientCredentials
                    credentials)
                    throw new Exception($"The ClientCredentials property for new client {typeof(T)} is null.");
                credentials.HttpDigest.ClientCredential.UserName =
                    _device.ClientCredentials.HttpDigest.ClientCredential.UserName;
                credentials.HttpDigest.ClientCredential.Password =
                    _device.ClientCredentials.HttpDigest.ClientCredential.Password;
                // Written to System.Diagnostics.Trace, not to the injected logger.
                Trace.WriteLine($"Instantiated {typeof(T)}.");
                return client;
            }
        }

        throw new InvalidOperationException($"Could not instantiate client {typeof(T)}.");
    }

    /// <summary>
    /// Media (version 1) path. It asks for an RTP unicast stream over the given transport. Every
    /// failure, including an unparsable URI string from the device, is logged and rethrown
    /// unchanged.
    /// </summary>
    public async Task<Uri> GetStreamUriMedia(ServiceReference1.Profile profile,
        ServiceReference1.TransportProtocol protocol)
    {
        try
        {
            var client = await GetRequiredCachedClientAsync<ServiceReference1.MediaClient>();
            var response = await client.GetStreamUriAsync(new ServiceReference1.StreamSetup
            {
                Stream = ServiceReference1.StreamType.RTPUnicast,
                Transport = new ServiceReference1.Transport { Protocol = protocol },
            }, profile.token);
            return new Uri(response.Uri);
        }
        catch (Exception ex)
        {
            _logger.LogWarning("{ex}", ex);
            throw;
        }
    }

    /// <summary>
    /// Single Media2 attempt for the given profile, with no profile or address fallback. The
    /// protocol enum is converted to its Media2 string first.
    /// </summary>
    public async Task<Uri> GetStreamUriMedia2Old(ServiceReference1.MediaProfile mediaProfile2,
        ServiceReference1.TransportProtocol protocol)
    {
        try
        {
            var client = await GetRequiredCachedClientAsync<ServiceReference1.Media2Client>();
            var response = await client.GetStreamUriAsync(ToMedia2Protocol(protocol), mediaProfile2.token);

            return new Uri(response.Uri);
        }
        catch (Exception ex)
        {
            _logger.LogWarning("{ex}", ex);
            throw;
        }
    }

    /// <summary>
    /// Bei Media2 den 'schönsten' Stream versuchen zu reproduzieren
    /// </summary>
    /// <param name="mediaProfile2"></param>
    /// <param name="protocol"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public async Task<Uri> GetStreamUriMedia2(ServiceReference1.MediaProfile mediaProfile2,
        ServiceReference1.TransportProtocol protocol)
    {
        // Tries the requested profile first, then every other profile that passes the video-source
        // comparison below, each through TryGetStreamUriForProfile (Media2, then Media). After
        // that it tries a locally built RTSP address. Only when all of these fail does it throw.
        try
        {
            // GetAllProfiles returns an empty list on error, so the requested token is still
            // tried.
            var profiles = await GetAllProfiles();
            _logger.LogInformation("Retrieved {count} profiles", profiles.Count);

            var profilesToTry = new List<string> { mediaProfile2.token };

            foreach (var profile in profiles)
            {
                // When neither profile has a VideoSource configuration, both sides are null and
                // compare equal, so every other profile joins the list.
                if (profile.token != mediaProfile2.token &&
                    profile.Configurations?.VideoSource?.SourceToken == mediaProfile2.Configurations?.VideoSource?.token)
                {
                    profilesToTry.Add(profile.token);
                }
            }

            // The list order sets the priority: the requested token always comes first, followed
            // by the others in the device's order.
            foreach (var profileToken in profilesToTry)
            {
                _logger.LogInformation("Attempting to get stream URI for profile: {token}", profileToken);

                try
                {
                    // TryGetStreamUriForProfile catches its own errors and returns null, so a
                    // failing profile simply moves the loop on.
                    var streamUri =
                        await TryGetStreamUriForProfile(profileToken, protocol);
                    if (streamUri != null)
                    {
                        _logger.LogInformation("Successfully obtained stream URI from profile {token}", profileToken);
                        return streamUri;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogWarning("Failed to get stream URI for profile {token}: {error}", profileToken,
                        ex.Message);
                }
            }

            // Reached only after every listed profile failed. The host comes from the cached
            // Media2 client's endpoint.
            var deviceAddress = await TryGetDeviceAddress();
            if (!string.IsNullOrEmpty(deviceAddress))
            {
                _logger.LogInformation("Attempting direct RTSP URL using device address: {address}", deviceAddress);
                // This URI is assembled from the host and the token's digits and is never
                // confirmed with the device.
                var directUri = TryConstructDirectRtspUrl(deviceAddress, mediaProfile2.token);
                if (directUri != null)
                {
                    return directUri;
                }
            }

            // Thrown inside the try, so the catch below logs its message before it propagates.
            throw new InvalidOperationException(
                "Cannot retrieve stream URI for any profile. Original request was for profile " +
                mediaProfile2.token);
        }
        catch (Exception ex)
        {
            // Only the message is logged, and the same exception is rethrown to the caller.
            _logger.LogError("Failed to get stream URI: {error}", ex.Message);
            throw;
        }
    }

    /// <summary>
    /// Null token and null configuration-type arguments are passed to Media2 GetProfiles. Any
    /// failure, including a missing Media2 client or a null profile array, yields an empty list
    /// instead of an exception.
    /// </summary>
    private async Task<List<ServiceReference1.MediaProfile>> GetAllProfiles()
    {
        try
        {
            var client = await GetRequiredCachedClientAsync<ServiceReference1.Media2Client>();
            var response = await client.GetProfilesAsync(null, null);

            return response.Profiles.ToList();
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Error getting profiles: {error}", ex.Message);
            return new List<ServiceReference1.MediaProfile>();
        }
    }

    /// <summary>
    /// Maps the Media1 transport enum to the strings used by the Media2 GetStreamUri request. UDP
    /// becomes "RtspUnicast", RTSP stays "RTSP", HTTP becomes "RtspOverHttp", and any other value
    /// is sent as its enum name.
    /// </summary>
    public static string ToMedia2Protocol(ServiceReference1.TransportProtocol protocol)
    {
        return protocol switch
        {
            ServiceReference1.TransportProtocol.UDP =>
                "RtspUnicast",
            ServiceReference1.TransportProtocol.RTSP =>
                "RTSP",
            ServiceReference1.TransportProtocol.HTTP =>
                "RtspOverHttp",
            _ =>
                protocol.ToString()
        };
    }

    /// <summary>
    /// Two stages that use the same token. Media2 is tried first, then Media with RTP unicast. Each
    /// stage catches and logs its own errors, and an empty URI also falls through to the next
    /// stage. The result is null when both stages yield nothing.
    /// </summary>
    private async Task<Uri?> TryGetStreamUriForProfile(string profileToken,
        ServiceReference1.TransportProtocol protocol)
    {
        try
        {
            var client = await GetRequiredCachedClientAsync<ServiceReference1.Media2Client>();

            // String-Protokoll für Media2 aus dem Enum ermitteln
            var media2Protocol = ToMedia2Protocol(protocol);

            _logger.LogTrace("Trying profile {token} with protocol {protocol}", profileToken, media2Protocol);

            // Service-Reference-Klassen erfordert .Media2 einfachheitshalber
            //    ambigious reference im Request

            var request = new ServiceReference1.GetStreamUriRequest
            {
                ProfileToken = profileToken,
                Protocol = media2Protocol
            };

            var response = await ((ServiceReference1.Media2)client).GetStreamUriAsync(request);

            // An empty or null URI is treated as a miss, so the Media1 attempt below still runs.
            if (!string.IsNullOrEmpty(response.Uri))
            {
                _logger.LogTrace("Success! Got URI: {uri}", response.Uri);
                return new Uri(response.Uri);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Media2 failed with {protocol}: {error}", protocol, ex.Message);
        }

        try
        {
            // If no Media client is cached, GetRequiredCachedClientAsync throws
            // NotSupportedException. The catch logs it and the method returns null.
            var mediaClient = await GetRequiredCachedClientAsync<ServiceReference1.MediaClient>();

            // Für Media1-API muss ein separates Streamsetup erstellt werden
            var streamSetup = new ServiceReference1.StreamSetup
            {
                Stream = ServiceReference1.StreamType.RTPUnicast, // Use RTP-Unicast instead of RTP-Multicast
                Transport = new ServiceReference1.Transport
                {
                    Protocol = protocol // Use the original protocol
                }
            };

            _logger.LogTrace("Trying Media1 API with profile {token}", profileToken);
            var response = await mediaClient.GetStreamUriAsync(streamSetup, profileToken);

            if (!string.IsNullOrEmpty(response.Uri))
            {
                _logger.LogTrace("Media1 API success! Got URI: {uri}", response.Uri);
                return new Uri(response.Uri);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Media1 API failed: {error}", ex.Message);
        }

        return null;
    }

    /// <summary>
    /// Returns only the host of the Media2 service address, without port or path. It returns null
    /// when no Media2 client is cached.
    /// </summary>
    private async Task<string?> TryGetDeviceAddress()
    {
        try
        {
            var client = (await GetRequiredCachedClientAsync<ServiceReference1.Media2Client>());
            var endpointAddress = client.Endpoint.Address.Uri;
            _logger.LogTrace("Found device endpoint: {endpoint}", endpointAddress);
            return endpointAddress.Host;
        }
        catch (Exception ex)
        {
            _logger.LogTrace("Failed to get device address: {error}", ex.Message);
            return null;
        }
    }


    private Uri? TryConstructDirectRtspUrl(string deviceAddress, string profileToken)
    {
        try
        {
            var patterns = new[]
            {
                $"rtsp://{deviceAddress}/profile{GetNumericPart(profileToken)}", // generic format
                $"rtsp://{deviceAddress}/stream{GetNumericPart(profileToken)}",
                $"rtsp://{deviceAddress}/media/{profileToken}",
                $"rtsp://{deviceAddress}/live/subStream",
                $"rtsp://{deviceAddress}/h264/ch1/main/av_stream", // generic format
            };

            foreach (var pattern in patterns)
            {
                _logger.LogInformation("Trying direct RTSP URL pattern: {pattern}", pattern);
            }

            return new Uri(patterns[0]); // Fallback to the first pattern
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to construct direct URL: {error}", ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Returns the first run of decimal digits, so "Main10Sub3" gives "10". It falls back to "1"
    /// when the token has no digits.
    /// </summary>
    private string GetNumericPart(string token)
    {
        var match = Regex.Match(token, @"\d+");
        return match.Success ? match.Value : "1";
    }

    /// <summary>
    /// Sends the configuration references as given, which may be an empty array. Failures are
    /// logged and rethrown.
    /// </summary>
    public async Task<ServiceReference1.CreateProfileResponse> CreateProfileMedia2(string name,
        ServiceReference1.ConfigurationRef[] configurations)
    {
        try
        {
            var client = await GetRequiredCachedClientAsync<ServiceReference1.Media2Client>();
            _logger.LogInformation("Creating Media2 profile '{name}' with {count} configurations", name,
                configurations.Length);

            return await client.CreateProfileAsync(name, configurations);
        }
        catch (Exception ex)
        {
            _logger.LogError("Failed to create Media2 profile '{name}': {error}", name, ex.Message);
            throw;
        }
    }

    public async Task<ServiceReference1.Profile> CreateProfileMedia(string name, string? token = null)
    {
        try
        {
            var client = await GetRequiredCachedClientAsync<ServiceReference1.MediaClient>();
            _logger.LogInformation("Creating Media profile '{name}' with token '{token}'", name,
                token ?? "auto-generated");

            var response = await client.CreateProfileAsync(name, token);

            _logger.LogInformation("Successfully created Media profile '{name}' with token '{profileToken}'", name,
                response.token);
            return response;
        }
        catch (Exception ex)
        {
            _logger.LogError("Failed to create Media profile '{name}': {error}", name, ex.Message);
            throw;
        }
    }

    /// <summary>
    /// Uses Media2 when that client is cached, otherwise Media, and attaches the video source only
    /// when a token is given. No exception escapes: every error becomes a result with Success false
    /// and the message. AddVideoSourceToProfile swallows its own errors, so Success can be true
    /// even though attaching the source failed.
    /// </summary>
    public async Task<ProfileCreationResult> CreateProfile(string name, string? videoSourceToken = null)
    {
        try
        {
            var media2Client = await GetCachedClientAsync<ServiceReference1.Media2Client>();
            if (media2Client != null)
            {
                _logger.LogInformation("Creating profile '{name}' using Media2 API", name);
                // The empty reference array creates a bare profile. The video source is added
                // afterwards.
                var createdProfile = await media2Client.CreateProfileAsync(name, Array.Empty<ServiceReference1.ConfigurationRef>());

                // If the device returns no profile object, the result still reports success, with
                // ProfileToken null.
                if (createdProfile is not null && !string.IsNullOrEmpty(createdProfile.Token) && !string.IsNullOrEmpty(videoSourceToken))
                {
                    await AddVideoSourceToProfile(createdProfile.Token, videoSourceToken, isMedia2: true);
                }

                return new ProfileCreationResult
                {
                    Success = true,
                    ProfileToken = createdProfile?.Token,
                    ApiUsed = "Media2"
                };
            }

            var mediaClient = await GetCachedClientAsync<ServiceReference1.MediaClient>();
            if (mediaClient != null)
            {
                _logger.LogInformation("Creating profile '{name}' using Media API", name);
                var profile = await mediaClient.CreateProfileAsync(name, null);

                if (!string.IsNullOrEmpty(videoSourceToken))
                {
                    await AddVideoSourceToProfile(profile.token, videoSourceToken, isMedia2: false);
                }

                return new ProfileCreationResult
                {
                    Success = true,
                    ProfileToken = profile.token,
                    ApiUsed = "Media"
                };
            }

            // Thrown inside the try, so the catch turns it into a failed result instead of
            // propagating.
            throw new NotSupportedException("Neither Media nor Media2 client is available for profile creation");
        }
        catch (Exception ex)
        {
            _logger.LogError("Failed to create profile '{name}': {error}", name, ex.Message);
            return new ProfileCreationResult
            {
                Success = false,
                ErrorMessage = ex.Message
            };
        }
    }
    /// <summary>
    /// A Media2 profile takes precedence whenever one is given. The protocol format is translated
    /// through TransportProtocolTranslation, and formats missing from that table use RTSP. For
    /// example, Multicast maps to UDP and then to the Media2 string "RtspUnicast".
    /// </summary>
    public async Task<Uri> GetStreamUrl(ServiceReference1.Profile? profile, ServiceReference1.MediaProfile? mediaProfile2,
                                        IStreamSettings                                                  streamSettings)
    {
        if (mediaProfile2 != null)
            return await GetStreamUriMedia2(mediaProfile2, TransportProtocolTranslation.GetValueOrDefault(streamSettings.ProtocolFormat,
                                                                                                          ServiceReference1.TransportProtocol.RTSP));

        // Thrown only when neither profile was supplied.
        if (profile == null)
            throw new ArgumentNullException(nameof(profile));
        return await GetStreamUriMedia(profile,
                                       TransportProtocolTranslation.GetValueOrDefault(streamSettings.ProtocolFormat,
                                                                                      ServiceReference1.TransportProtocol.RTSP));
    }

    /// <summary>
    /// Flag to use the profile of Media/Media1
    /// </summary>
    /// <param name="profile2"></param>
    /// <param name="streamSettings"></param>
    /// <returns></returns>
    private static bool UseProfileS(ServiceReference1.MediaProfile? profile2, IStreamSettings streamSettings)
    {
        // False only for an H265 request when a Media2 profile exists. For example, H264 with both
        // profiles runs both the Media and the Media2 configuration.
        return streamSettings.VideoCodec != PluginVideoCodec.H265 || profile2 == null;
    }

    /// <summary>
    /// Flag to use profile of Media2
    /// </summary>
    /// <param name="profile2"></param>
    /// <param name="streamSettings"></param>
    /// <param name="profile"></param>
    /// <returns></returns>
    private bool UseProfileT(ServiceReference1.Profile? profile, [NotNullWhen(true)] ServiceReference1.MediaProfile?
                                                                     profile2, IStreamSettings streamSettings)
    {
        // Only profile2 decides the result. The NotNullWhen attribute tells callers that profile2
        // is non-null whenever this returns true.
        if (profile2 == null)
            return false;
        return true;
    }

    /// <summary>
    /// Media2-only overload. It blocks until ConfigureStreamProfileT completes. That method catches
    /// its own exceptions, so Wait normally returns without error.
    /// </summary>
    public void ConfigureStream(IStreamSettings streamSettings, ServiceReference1.MediaProfile profile2,
                                Guid                                                        moduleId,
                                ImageResolution                                             resolution,
                                uint?                                                       frameDistanceInMilliseconds = null,
                                float?                                                      qualityLevel                =
                                    null)
    {
        // With constant bitrate off, 10 * 1024 = 10240 is used as the requested limit. It is later
        // clamped to the device's range or replaced by the device's current limit.
        var bitRateToUse = streamSettings.ConstantBitRate ? streamSettings.BitRate : 10 * 1024;
        var fpsToUse     = CalculateFrameRate(frameDistanceInMilliseconds);

        Task.Run(() =>
                     ConfigureStreamProfileT(streamSettings, profile2, resolution, bitRateToUse, fpsToUse,
                                             qualityLevel))
            .Wait();
    }
    
    /// <summary>
    /// Media-only overload. It blocks the caller until ConfigureStreamProfileS completes.
    /// </summary>
    public void ConfigureStream(IStreamSettings streamSettings, ServiceReference1.Profile profile,
                                Guid                                                      moduleId,
                                ImageResolution                                           resolution,
                                uint?                                                     frameDistanceInMilliseconds = null,
                                float?                                                    qualityLevel                =
                                    null)
    {
        var bitRateToUse = streamSettings.ConstantBitRate ? streamSettings.BitRate : 10 * 1024;
        var fpsToUse     = CalculateFrameRate(frameDistanceInMilliseconds);

        Task.Run(() =>
                     ConfigureStreamProfileS(streamSettings, profile, resolution, bitRateToUse, fpsToUse))
            .Wait();
    }
    /// <summary>
    /// Configures a stream.
    /// </summary>
    /// <param name="streamSettings"></param>
    /// <param name="profile"> Profile reference for Media (Media1) API.</param>
    /// <param name="profile2"> Profile reference for Media2 API.</param>
    /// <param name="moduleId"></param>
    /// <param name="resolution"></param>
    /// <param name="frameDistanceInMilliseconds"></param>
    /// <param name="qualityLevel"></param>
    public void ConfigureStream(IStreamSettings streamSettings, ServiceReference1.Profile profile, ServiceReference1.MediaProfile profile2,
                                Guid                                                     moduleId,
                                ImageResolution                                          resolution,
                                uint?                                                    frameDistanceInMilliseconds = null,
                                float?                                                   qualityLevel                =
                                    null)
    {
        // Both selected configurations start right away and run concurrently, and WaitAll blocks
        // until both are done. When profile2 is null, only the Media path runs. For H265 with
        // profile2, only the Media2 path runs.
        var bitRateToUse = streamSettings.ConstantBitRate ? streamSettings.BitRate : 10 * 1024;
        var fpsToUse     = CalculateFrameRate(frameDistanceInMilliseconds);

        var tasks = new List<Task>();
        if (UseProfileT(profile, profile2, streamSettings))
            tasks.Add(ConfigureStreamProfileT(streamSettings, profile2, resolution, bitRateToUse, fpsToUse,
                                              qualityLevel));
        if (UseProfileS(profile2, streamSettings))
            tasks.Add(ConfigureStreamProfileS(streamSettings, profile, resolution, bitRateToUse, fpsToUse));
        Task.WaitAll(tasks.ToArray());
    }

    /// <summary>
    /// Converts a frame spacing to frames per second with integer division. 40 ms gives 25 and 30
    /// ms gives 33. Null or 0 gives null, which also avoids dividing by zero. Spacings above 1000
    /// ms give 0.
    /// </summary>
    private static int? CalculateFrameRate(uint? frameDistanceInMilliseconds)
    {
        if (frameDistanceInMilliseconds is null or 0)
            return null;
        return (int)(1_000 / frameDistanceInMilliseconds.Value);
    }

    /// <summary>
    /// Use of the profile for Media2
    /// </summary>
    /// <param name="streamSettings"></param>
    /// <param name="profile2"> Profile for Media2 API</param>
    /// <param name="resolution"></param>
    /// <param name="bitRateToUse"></param>
    /// <param name="fpsToUse"></param>
    /// <param name="qualityLevel"></param>
    /// <returns></returns>
    private async Task ConfigureStreamProfileT(IStreamSettings streamSettings, ServiceReference1.MediaProfile profile2,
                                        ImageResolution         resolution, int bitRateToUse, int? fpsToUse,
                                        float?                  qualityLevel = null)
    {
        // Media2 encoder update. It reads the encoder options, picks the entry for the requested
        // codec, fits resolution, bitrate, frame rate, GOP, quality and profile to it, writes the
        // configuration and re-reads it. Any exception is logged as a warning and never reaches
        // the caller.
        try
        {
            var config     = profile2.Configurations?.VideoEncoder;
            // The codec enum name must equal the device's encoding string exactly, for example
            // "H265".
            var codecToUse = streamSettings.VideoCodec.ToString();
            // Nothing is changed when the profile carries no video encoder configuration.
            if (config == null)
                return;

            var media2Client = await GetRequiredCachedClientAsync<ServiceReference1.Media2Client>();

            // The semaphore is held only around the network call and released in finally, so a
            // failing request does not keep other helpers waiting.
            await _dynacolorGetVideoEncoderConfigurationOptionsSemaphore.WaitAsync();
            ServiceReference1.GetVideoEncoderConfigurationOptionsResponse? options = null;
            try
            {
                options = await media2Client.GetVideoEncoderConfigurationOptionsAsync(config.token, profile2.token);
            }
            finally
            {
                _dynacolorGetVideoEncoderConfigurationOptionsSemaphore.Release();
            }

            // First throws when no options entry matches the codec, and the outer catch then logs
            // it. Null arises only when the options response or its list is null.
            var encoderOptions = options?.Options?.Where(o => o.Encoding == codecToUse).First();
            if (encoderOptions == null)
                return;

            // Chooses the size whose pixel count is closest to the request. For a request of
            // 1280x720 (921600 pixels), 640x480 (307200, difference 614400) beats 1920x1080
            // (2073600, difference 1152000). OrderBy is stable, so ties keep the device's order.
            // The requested product is computed in long.
            var resToUse = encoderOptions.ResolutionsAvailable.Select(r => new
                                         {
                                             r,
                                             diff = Math.Abs(r.Width * r.Height - (long)resolution.Width * resolution.Height),
                                         })
                                         .OrderBy(r => r.diff)
                                         .ToList()
                                         .First()
                                         .r;

            // Logged for information only. The nearest size is used either way.
            if (resToUse.Width != resolution.Width || resToUse.Height != resolution.Height)
                _logger.LogInformation(
                    "Profile {ProfileToken}: Requested resolution {RequestedWidth}x{RequestedHeight}, using nearest available {ActualWidth}x{ActualHeight}",
                    profile2.token, resolution.Width, resolution.Height, resToUse.Width, resToUse.Height);

            // With a device range, the request is clamped: 10240 with range 32..8192 gives 8192.
            // Without a range, the current BitrateLimit wins over the request, which is used only
            // when no rate control exists.
            bitRateToUse = encoderOptions.BitrateRange != null
                               ? Math.Clamp(bitRateToUse, encoderOptions.BitrateRange.Min, encoderOptions.BitrateRange.Max)
                               : config.RateControl?.BitrateLimit ?? bitRateToUse;

            // With no frame-rate list, the current limit wins over the request. With a list, the
            // request is clamped between floor(min) and ceil(max): supported 12.5 and 25 turn a
            // request of 30 into 25 and a request of 10 into 12. With no request, the current
            // limit is kept.
            var fps = fpsToUse;
            if (encoderOptions.FrameRatesSupported == null)
                fps = (int?)config.RateControl?.FrameRateLimit ?? fps;
            else if (fps.HasValue)
                fps = Math.Clamp(fps.Value, (int)Math.Floor(encoderOptions.FrameRatesSupported.Min()),
                                 (int)Math.Ceiling(encoderOptions.FrameRatesSupported.Max()));
            else
                fps = (int?)config.RateControl?.FrameRateLimit;

            // GopSize is clamped to the device's GOV length range. Without a range, the current
            // GovLength is kept.
            var gop = encoderOptions.GovLengthRange == null
                          ? config.GovLength
                          : Math.Clamp(streamSettings.GopSize, encoderOptions.GovLengthRange.Min(),
                                       encoderOptions.GovLengthRange.Max());
            // Capping GOP at the frame rate keeps key frames at most one second apart. At 25 fps,
            // a GOP of 50 becomes 25.
            if (fps.HasValue && fps.Value > 0)
                gop = Math.Min(gop, fps.Value);

            // Quality is clamped only when both a level and a device range exist. Otherwise the
            // level passes unchanged or stays unset.
            var quality = qualityLevel;
            if (quality.HasValue && encoderOptions.QualityRange != null)
                quality = Math.Clamp(quality.Value, encoderOptions.QualityRange.Min, encoderOptions.QualityRange.Max);

            config.GovLength  = gop;
            config.Resolution = resToUse;
            // The whole rate-control block is replaced. The frame rate falls back to the previous
            // limit, then to 12.5.
            config.RateControl = new ServiceReference1.VideoRateControl2
            {
                BitrateLimit    = bitRateToUse,
                FrameRateLimit  = fps ?? config.RateControl?.FrameRateLimit ?? 12.5f,
                ConstantBitRate = streamSettings.ConstantBitRate
            };
            if (quality.HasValue)
                config.Quality = quality.Value;
            config.Encoding = codecToUse;

            // When the device lists supported encoder profiles and the current one is not among
            // them, "main" (case-insensitive) is chosen, else the first listed. An empty list
            // leaves the profile unchanged.
            if (encoderOptions.ProfilesSupported != null && !encoderOptions.ProfilesSupported.Contains(config.Profile))
            {
                // Fallback auf hoch/main
                var fallback = encoderOptions.ProfilesSupported.FirstOrDefault(x => x.Equals("main", StringComparison.OrdinalIgnoreCase))
                               ?? encoderOptions.ProfilesSupported.FirstOrDefault();

                if (!string.IsNullOrEmpty(fallback))
                    config.Profile = fallback;
            }

            // The write is gated by the same semaphore as the options read.
            await _dynacolorGetVideoEncoderConfigurationOptionsSemaphore.WaitAsync();
            try
            {
                await media2Client.SetVideoEncoderConfigurationAsync(config);
            }
            finally
            {
                _dynacolorGetVideoEncoderConfigurationOptionsSemaphore.Release();
            }

            // Re-reads the configuration. On a resolution mismatch, it replaces profile2's encoder
            // configuration with the device's actual one.
            await CheckVideoConfiguration(media2Client, resToUse, config.token, profile2, streamSettings);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to get stream URI");
        }
    }

    /// <summary>
    /// Use of the profile for Media/Media1
    /// </summary>
    /// <param name="profile"> Profile from Media API</param>
    /// <param name="resolution"></param>
    /// <returns></returns>
    private async Task ConfigureStreamProfileS(IStreamSettings streamSettings, ServiceReference1.Profile profile,
                                               ImageResolution resolution, int bitRateToUse,
                                               int?            fpsToUse)
    {
        // Media (version 1) encoder update. JPEG requests use JPEG encoding and every other codec
        // uses H264. The resolution list and the GOP and frame-rate ranges are always read from
        // the H264 option block. A missing H264 block or encoder configuration raises an
        // exception, which the catch logs.
        try
        {
            // The profile's own configuration object is changed in place, so the caller's profile
            // reflects the new values even before the device confirms them.
            var config = profile.VideoEncoderConfiguration;
            var encoding = streamSettings.VideoCodec == PluginVideoCodec.JPEG
                               ? ServiceReference1.VideoEncoding.JPEG
                               : ServiceReference1.VideoEncoding.H264;

            var media = await GetRequiredCachedClientAsync<ServiceReference1.MediaClient>();

            await _dynacolorGetVideoEncoderConfigurationOptionsSemaphore.WaitAsync();
            ServiceReference1.VideoEncoderConfigurationOptions? options = null;
            try
            {
                options = await media.GetVideoEncoderConfigurationOptionsAsync(
                    profile.VideoEncoderConfiguration.token, profile.token);
            }
            finally
            {
                _dynacolorGetVideoEncoderConfigurationOptionsSemaphore.Release();
            }

            if (options == null)
                return;

            ServiceReference1.VideoResolution resToUse = new ServiceReference1.VideoResolution();
            // Without a resolution list, the requested size is sent as is.
            if (options.H264.ResolutionsAvailable == null)
            {
                resToUse.Width  = resolution.Width;
                resToUse.Height = resolution.Height;
            }
            else
            {
                // Same nearest-pixel-count choice as the Media2 path. For example, a 1280x720
                // request picks 640x480 over 1920x1080.
                resToUse = options.H264.ResolutionsAvailable.Select(r => new { r, diff = Math.Abs(r.Width * r.Height - (long)resolution.Width * resolution.Height) })
                                  .OrderBy(r => r.diff)
                                  .ToList()
                                  .First()
                                  .r;
            }

            if (resToUse.Width != resolution.Width || resToUse.Height != resolution.Height)
            {
                _logger.LogInformation(
                    "Profile {ProfileToken}: Requested resolution {RequestedWidth}x{RequestedHeight}, using nearest available {ActualWidth}x{ActualHeight}",
                    profile.token, resolution.Width, resolution.Height, resToUse.Width, resToUse.Height);
            }

            // For example, a GopSize of 60 with range 1..50 gives 50. Without a range, the current
            // H264 GovLength is used, then the requested size.
            var gop = options.H264?.GovLengthRange != null
                          ? Math.Clamp(streamSettings.GopSize, options.H264.GovLengthRange.Min, options.H264.GovLengthRange.Max)
                          : config.H264?.GovLength ?? streamSettings.GopSize;

            // Same frame-rate rule as the Media2 path, but the range here is integral, so no
            // rounding is needed.
            var fps = fpsToUse;
            if (options.H264?.FrameRateRange == null)
                fps = config.RateControl?.FrameRateLimit ?? fps;
            else if (fps.HasValue)
                fps = Math.Clamp(fps.Value, options.H264.FrameRateRange.Min, options.H264.FrameRateRange.Max);
            else
                fps = config.RateControl?.FrameRateLimit;

            // Caps GOP at the frame rate so that key frames are at most one second apart.
            if (fps.HasValue && fps.Value > 0)
                gop = Math.Min(gop, fps.Value);

            config.Resolution = resToUse;
            config.Encoding   = encoding;
            // Replaces the H264 block and always sets the Main profile.
            config.H264 = new ServiceReference1.H264Configuration
            {
                GovLength   = gop,
                H264Profile = ServiceReference1.H264Profile.Main
            };
            // In ONVIF, an EncodingInterval of 1 means every frame is encoded. The frame rate
            // falls back to the previous limit, then 12.
            config.RateControl = new ServiceReference1.VideoRateControl
            {
                BitrateLimit     = bitRateToUse,
                EncodingInterval = 1,
                FrameRateLimit   = fps ?? config.RateControl?.FrameRateLimit ?? 12
            };

            await _dynacolorGetVideoEncoderConfigurationOptionsSemaphore.WaitAsync();
            try
            {
                // The true argument is the ONVIF ForcePersistence flag, which asks the device to
                // keep the change.
                await media.SetVideoEncoderConfigurationAsync(config, true);
            }
            finally
            {
                _dynacolorGetVideoEncoderConfigurationOptionsSemaphore.Release();
            }

            // Reads the configuration back and replaces the profile's copy if the resolution
            // differs.
            await CheckResolution(media, resToUse, config.token, profile);
        }
        catch (Exception ex)
        {
            _logger.LogWarning("{ex}", ex);
        }
    }

    /// <summary>
    /// Use of the profile for Media2.
    /// Set the resolution.
    /// </summary>
    /// <param name="profile2"> Profile for Media2</param>
    /// <param name="resolution"></param>
    public void SetImageResolution(ServiceReference1.MediaProfile profile2, ImageResolution resolution,
                                   IStreamSettings                streamSettings)
    {
        // Media2-only overload. It blocks until the resolution change finishes. Errors are logged
        // inside and not rethrown.
        Task.Run(() => SetImageResolutionProfileT(profile2, resolution, streamSettings)).Wait();
    }

    /// <summary>
    /// Use of the profile for Media/Media1.
    /// Set the resolution.
    /// </summary>
    /// <param name="profile"> Profile for Media/Media1</param>
    /// <param name="resolution"></param>
    public void SetImageResolution(ServiceReference1.Profile profile, ImageResolution resolution, IStreamSettings streamSettings)
    {
        // Media-only overload. It blocks until the change finishes. streamSettings is not passed
        // on.
        Task.Run(() => SetImageResolutionProfileS(profile, resolution)).Wait();
    }

    /// <summary>
    /// Uses the same selection as the combined ConfigureStream. The chosen paths run concurrently,
    /// and WaitAll blocks until both end.
    /// </summary>
    public void SetImageResolution(ServiceReference1.Profile profile, ServiceReference1.MediaProfile profile2,
                                   ImageResolution          resolution,    IStreamSettings  streamSettings)
    {
        var tasks = new List<Task>();
        if (UseProfileT(profile, profile2,  streamSettings))
            tasks.Add(SetImageResolutionProfileT(profile2, resolution, streamSettings));
        if (UseProfileS(profile2, streamSettings))
            tasks.Add(SetImageResolutionProfileS(profile, resolution));
        Task.WaitAll(tasks.ToArray());
    }

    /// <summary>
    /// Use of the profile for Media2.
    /// Set the resolution.
    /// </summary>
    /// <param name="profile2"> Profile for Media2</param>
    /// <param name="resolution"></param>
    private async Task SetImageResolutionProfileT(ServiceReference1.MediaProfile profile2,
                                                  ImageResolution                resolution,
                                                  IStreamSettings                streamSettings)
    {
        // Changes only the resolution of the profile's Media2 encoder configuration. It returns
        // silently when the profile has none.
        var config = profile2.Configurations?.VideoEncoder;
        if (config == null) return;

        try
        {
            var media2 = await GetRequiredCachedClientAsync<ServiceReference1.Media2Client>();

            await _dynacolorGetVideoEncoderConfigurationOptionsSemaphore.WaitAsync();
            ServiceReference1.GetVideoEncoderConfigurationOptionsResponse? options = null;
            try
            {
                options = await media2.GetVideoEncoderConfigurationOptionsAsync(config.token, profile2.token);
            }
            finally
            {
                _dynacolorGetVideoEncoderConfigurationOptionsSemaphore.Release();
            }

            // Candidates are pooled from every encoding's option entry, so the chosen size may
            // come from a codec other than the configured one. A null options response throws
            // here, and the catch logs it.
            var resToUse = options.Options
                                  .SelectMany(o => o.ResolutionsAvailable)
                                  .Select(r => new
                                               {
                                                   r,
                                                   diff = Math.Abs(r.Width * r.Height - (long)resolution.Width * resolution.Height),
                                               })
                                  .OrderBy(r => r.diff)
                                  .ToList()
                                  .First()
                                  .r;

            if (resToUse.Width != resolution.Width || resToUse.Height != resolution.Height)
                _logger.LogInformation(
                    "Profile {ProfileToken}: Requested resolution {RequestedWidth}x{RequestedHeight}, using nearest available {ActualWidth}x{ActualHeight}",
                    profile2.token, resolution.Width, resolution.Height, resToUse.Width, resToUse.Height);

            // All other fields of the configuration are sent back to the device unchanged.
            config.Resolution = resToUse;
            await media2.SetVideoEncoderConfigurationAsync(config);
            await CheckResolution(media2, resToUse, config.token, profile2, streamSettings);
        }
        catch (Exception ex)
        {
            _logger.LogWarning("{ex}", ex);
        }
    }

    /// <summary>
    /// Media counterpart that changes only the resolution. It returns silently when the profile has
    /// no encoder configuration.
    /// </summary>
    private async Task SetImageResolutionProfileS(ServiceReference1.Profile profile,
                                                  ImageResolution resolution)
    {
        var config = profile.VideoEncoderConfiguration;
        if (config == null) return;

        try
        {
            var media = await GetRequiredCachedClientAsync<ServiceReference1.MediaClient>();

            await _dynacolorGetVideoEncoderConfigurationOptionsSemaphore.WaitAsync();
            ServiceReference1.VideoEncoderConfigurationOptions options = null;
            try
            {
                options = await media.GetVideoEncoderConfigurationOptionsAsync(profile.VideoEncoderConfiguration.token,
                                                                               profile.token);
            }
            finally
            {
                _dynacolorGetVideoEncoderConfigurationOptionsSemaphore.Release();
            }

            ServiceReference1.VideoResolution resToUse = new ServiceReference1.VideoResolution();

            // Without an H264 resolution list, the requested size is used unchanged. A missing
            // H264 block throws, and the catch logs it.
            if (options.H264.ResolutionsAvailable == null)
            {
                resToUse.Width  = resolution.Width;
                resToUse.Height = resolution.Height;
            }
            else
            {
                resToUse = options.H264
                                  .ResolutionsAvailable.Select(r => new
                                               {
                                                   r,
                                                   diff = Math.Abs(r.Width * r.Height - (long)resolution.Width * resolution.Height),
                                               })
                                  .OrderBy(r => r.diff)
                                  .ToList()
                                  .First()
                                  .r;
            }

            if (resToUse.Width != resolution.Width || resToUse.Height != resolution.Height)
                _logger.LogInformation(
                    "Profile {ProfileToken}: Requested resolution {RequestedWidth}x{RequestedHeight}, using nearest available {ActualWidth}x{ActualHeight}",
                    profile.token, resolution.Width, resolution.Height, resToUse.Width, resToUse.Height);

            config.Resolution = resToUse;
            // Clears the multicast settings, so the configuration is written without them.
            config.Multicast  = null;
            // The true argument requests persistence, as in ConfigureStreamProfileS.
            await media.SetVideoEncoderConfigurationAsync(config, true);

            await CheckResolution(media, resToUse, config.token, profile);
        }
        catch (Exception ex)
        {
            _logger.LogWarning("{ex}", ex);
        }
    }

    /// <summary>
    /// Compares the device's stored resolution with the one just written. On a mismatch, including
    /// a null response, it replaces the profile's encoder configuration with what the device
    /// returned and logs a warning. On a match, the profile is left as it is.
    /// </summary>
    private async Task CheckResolution(ServiceReference1.MediaClient media, ServiceReference1.VideoResolution resToUse,
                                       string                        configToken, ServiceReference1.Profile profile)
    {
        var newconfig = await media.GetVideoEncoderConfigurationAsync(configToken);
        if (newconfig?.Resolution?.Width != resToUse.Width || newconfig?.Resolution?.Height != resToUse.Height)
        {
            profile.VideoEncoderConfiguration = newconfig;
            _logger.LogWarning("Tried to configure resolution {A0}x{A1} but found {A2}x{A3}.", resToUse.Width,
                               resToUse.Height, newconfig?.Resolution?.Width, newconfig?.Resolution?.Height);
        }
    }

    /// <summary>
    /// Media2 variant. It takes the first configuration returned for the token and profile and, on
    /// a resolution mismatch, stores it in profile2.
    /// </summary>
    private async Task CheckResolution(ServiceReference1.Media2Client media2,
                                       ServiceReference1.VideoResolution2
                                                                      resToUse,
                                       string          configToken, ServiceReference1.MediaProfile profile2,
                                       IStreamSettings streamSettings)
    {
        var newConfigurations = await media2.GetVideoEncoderConfigurationsAsync(configToken, profile2.token);
        var newConfig         = newConfigurations?.Configurations.FirstOrDefault();
        if (newConfig?.Resolution?.Width != resToUse.Width || newConfig?.Resolution?.Height != resToUse.Height)
        {
            profile2.Configurations.VideoEncoder = newConfig;
            _logger.LogWarning("Tried to configure resolution {A0}x{A1} but found {A2}x{A3}.", resToUse.Width,
                               resToUse.Height, newConfig?.Resolution?.Width, newConfig?.Resolution?.Height);
        }
    }

    /// <summary>
    /// Like the Media2 CheckResolution, but it keeps only the returned configuration whose encoding
    /// name matches the requested codec. When none matches, it warns and leaves profile2 untouched.
    /// </summary>
    private async Task CheckVideoConfiguration(ServiceReference1.Media2Client media2,
                                       ServiceReference1.VideoResolution2
                                       resToUse,
                                       string configToken, ServiceReference1.MediaProfile profile2,
                                       IStreamSettings streamSettings)
    {
        var newConfigurations = await media2.GetVideoEncoderConfigurationsAsync(configToken, profile2.token);

        var newConfig         = newConfigurations?.Configurations
            .Where(c => c.Encoding == streamSettings.VideoCodec.ToString())
            .FirstOrDefault();

        if (newConfig == null)
        {
            _logger.LogWarning(
                "No video encoder configuration found for token '{ConfigToken}' and encoding '{Encoding}' in profile '{ProfileToken}'.",
                configToken, streamSettings.VideoCodec, profile2.token);
            return;
        }

        if (newConfig?.Resolution?.Width != resToUse.Width || newConfig?.Resolution?.Height != resToUse.Height)
        {
            profile2.Configurations.VideoEncoder = newConfig;
            _logger.LogWarning("Tried to configure resolution {A0}x{A1} but found {A2}x{A3}.", resToUse.Width,
                               resToUse.Height, newConfig?.Resolution?.Width, newConfig?.Resolution?.Height);
        }
    }

    /// <summary>
    /// Maps a zero-based index into the Media video-source list to that source's token. With two
    /// sources, index 2 is out of range and gives null. A missing Media client or a failed request
    /// also gives null, and no exception escapes.
    /// </summary>
    private async Task<string?> ResolveVideoSourceTokenByIndex(int index)
    {
        try
        {
            var mediaClient = await GetCachedClientAsync<ServiceReference1.MediaClient>();
            if (mediaClient != null)
            {
                var videoSources = await mediaClient.GetVideoSourcesAsync();
                if (index >= 0 && index < videoSources.VideoSources.Length)
                {
                    var token = videoSources.VideoSources[index].token;
                    _logger.LogInformation("Resolved video source index {index} to token '{token}'", index, token);
                    return token;
                }
                _logger.LogWarning("Video source index {index} is out of range. Available sources: {count}", index, videoSources.VideoSources.Length);
            }
            else
            {
                _logger.LogWarning("No Media client available to resolve video source index {index}", index);
            }
            return null;
        }
        catch (Exception ex)
        {
            _logger.LogError("Failed to resolve video source token for index {index}: {error}", index, ex.Message);
            return null;
        }
    }
    /// <summary>
    /// Always asks the Media service, even for Media2 profiles. It returns the token of the first
    /// video source configuration whose SourceToken matches exactly. When none matches, it lists
    /// all available source tokens in the warning and returns null.
    /// </summary>
    public async Task<string?> GetVideoSourceConfigurationTokenBySourceToken(string videoSourceToken)
    {
        try
        {
            var mediaClient = await GetCachedClientAsync<ServiceReference1.MediaClient>();
            if (mediaClient != null)
            {
                var configs = await mediaClient.GetVideoSourceConfigurationsAsync();
                var matchingConfig = configs.Configurations.FirstOrDefault(c => c.SourceToken == videoSourceToken);
                if (matchingConfig != null)
                {
                    _logger.LogInformation("Found video source configuration token '{ConfigToken}' for video source token '{SourceToken}'.", matchingConfig.token, videoSourceToken);
                    return matchingConfig.token;
                }

                var availableConfigs = string.Join(", ", configs.Configurations.Select(c => $"'{c.SourceToken}'"));
                _logger.LogWarning(
                    "No video source configuration found for video source token '{SourceToken}'. Available source tokens: {AvailableConfigs}.",
                    videoSourceToken, availableConfigs);
            }
            else
            {
                _logger.LogWarning("No Media client available to fetch video source configuration for token '{SourceToken}'", videoSourceToken);
            }

            return null;
        }
        catch (Exception ex)
        {
            _logger.LogError("Failed to fetch video source configuration for token '{SourceToken}': {Error}", videoSourceToken, ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Resolves the source's configuration token, then attaches it through Media2 AddConfiguration
    /// with type "VideoSource" or through Media AddVideoSourceConfiguration. All errors, including
    /// the ArgumentException below, are caught and logged, so callers cannot detect a failure.
    /// </summary>
    private async Task AddVideoSourceToProfile(string profileToken, string videoSourceToken, bool isMedia2)
    {
        try
        {
            var configToken = await GetVideoSourceConfigurationTokenBySourceToken(videoSourceToken);

            if (configToken == null)
            {
                // Thrown only to reach the catch below, which logs it.
                throw new ArgumentException("No VideoSourceConfiguration found!");
            }

            if (isMedia2)
            {
                var media2Client = await GetRequiredCachedClientAsync<ServiceReference1.Media2Client>();
                var configRef = new ServiceReference1.ConfigurationRef
                {
                    Type = "VideoSource",
                    Token = configToken
                };
                _logger.LogInformation("Adding video source '{videoSourceToken}' to Media2 profile '{profileToken}'", videoSourceToken, profileToken);
                await media2Client.AddConfigurationAsync(profileToken, null, new[] { configRef });
            }
            else
            {
                var mediaClient = await GetRequiredCachedClientAsync<ServiceReference1.MediaClient>();
                _logger.LogInformation("Adding video source '{videoSourceToken}' to Media profile '{profileToken}'", videoSourceToken, profileToken);
                await mediaClient.AddVideoSourceConfigurationAsync(profileToken, configToken);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to add video source '{videoSourceToken}' to profile '{profileToken}': {error}", 
                videoSourceToken, profileToken, ex.Message);
        }
    }

    /// <summary>
    /// Builds Media2 configuration references in a fixed order: VideoSource, VideoEncoder,
    /// AudioSource, AudioEncoder, PTZ, Metadata. Null or empty tokens are skipped, so passing only
    /// a source and an encoder token yields two references, and passing nothing yields an empty
    /// array.
    /// </summary>
    public ServiceReference1.ConfigurationRef[] CreateConfigurationReferences(
        string? videoSourceToken = null,
        string? videoEncoderToken = null,
        string? audioSourceToken = null,
        string? audioEncoderToken = null,
        string? ptzToken = null,
        string? metadataToken = null)
    {
        var configs = new List<ServiceReference1.ConfigurationRef>();

        if (!string.IsNullOrEmpty(videoSourceToken))
            configs.Add(new ServiceReference1.ConfigurationRef { Type = "VideoSource", Token = videoSourceToken });

        if (!string.IsNullOrEmpty(videoEncoderToken))
            configs.Add(new ServiceReference1.ConfigurationRef { Type = "VideoEncoder", Token = videoEncoderToken });

        if (!string.IsNullOrEmpty(audioSourceToken))
            configs.Add(new ServiceReference1.ConfigurationRef { Type = "AudioSource", Token = audioSourceToken });

        if (!string.IsNullOrEmpty(audioEncoderToken))
            configs.Add(new ServiceReference1.ConfigurationRef { Type = "AudioEncoder", Token = audioEncoderToken });

        if (!string.IsNullOrEmpty(ptzToken))
            configs.Add(new ServiceReference1.ConfigurationRef { Type = "PTZ", Token = ptzToken });

        if (!string.IsNullOrEmpty(metadataToken))
            configs.Add(new ServiceReference1.ConfigurationRef { Type = "Metadata", Token = metadataToken });

        return configs.ToArray();
    }

    /// <summary>
    /// Queries Media2 when that client is cached and does not also check Media then. It compares
    /// tokens exactly and returns false when no client is available or the request fails.
    /// </summary>
    public async Task<bool> ValidateProfileExists(string profileToken)
    {
        try
        {
            var media2Client = await GetCachedClientAsync<ServiceReference1.Media2Client>();
            if (media2Client != null)
            {
                var profiles = await media2Client.GetProfilesAsync(null, null);
                return profiles.Profiles.Any(p => p.token == profileToken);
            }

            var mediaClient = await GetCachedClientAsync<ServiceReference1.MediaClient>();
            if (mediaClient != null)
            {
                var profiles = await mediaClient.GetProfilesAsync();
                return profiles.Profiles.Any(p => p.token == profileToken);
            }

            return false;
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to validate profile '{profileToken}': {error}", profileToken, ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Returns true once the delete call completes without an exception, with Media2 preferred over
    /// Media. A missing client or a failed call gives false, and the error is logged.
    /// </summary>
    public async Task<bool> DeleteProfile(string profileToken)
    {
        try
        {
            var media2Client = await GetCachedClientAsync<ServiceReference1.Media2Client>();
            if (media2Client != null)
            {
                _logger.LogInformation("Deleting profile '{profileToken}' using Media2 API", profileToken);
                await media2Client.DeleteProfileAsync(profileToken);
                return true;
            }

            var mediaClient = await GetCachedClientAsync<ServiceReference1.MediaClient>();
            if (mediaClient != null)
            {
                _logger.LogInformation("Deleting profile '{profileToken}' using Media API", profileToken);
                await mediaClient.DeleteProfileAsync(profileToken);
                return true;
            }

            _logger.LogWarning("No Media client available to delete profile '{profileToken}'", profileToken);
            return false;
        }
        catch (Exception ex)
        {
            _logger.LogError("Failed to delete profile '{profileToken}': {error}", profileToken, ex.Message);
            return false;
        }
    }
    /// <summary>
    /// HTTP and HTTPS both map to HTTP, and UDP and Multicast both map to UDP. TCP maps to RTSP.
    /// GetStreamUrl uses RTSP for any format missing from this table.
    /// </summary>
    internal static Dictionary<MeldaTro.Api.Enums.PluginProtocolFormat, ServiceReference1.TransportProtocol>
        TransportProtocolTranslation { get; } = new()
                                               {
                                                   {
                                                       MeldaTro.Api.Enums.PluginProtocolFormat.TCP,
                                                       ServiceReference1.TransportProtocol.RTSP
                                                   },
                                                   {
                                                       MeldaTro.Api.Enums.PluginProtocolFormat.Multicast,
                                                       ServiceReference1.TransportProtocol.UDP
                                                   },
                                                   {
                                                       MeldaTro.Api.Enums.PluginProtocolFormat.HTTPS,
                                                       ServiceReference1.TransportProtocol.HTTP
                                                   },
                                                   {
                                                       MeldaTro.Api.Enums.PluginProtocolFormat.HTTP,
                                                       ServiceReference1.TransportProtocol.HTTP
                                                   },
                                                   {
                                                       MeldaTro.Api.Enums.PluginProtocolFormat.UDP,
                                                       ServiceReference1.TransportProtocol.UDP
                                                   },
                                               };

    /// <summary>
    /// Ensures that a profile has a video encoder configuration.
    /// </summary>
    /// <param name="profileToken">The profile token to check.</param>
    /// <param name="isMedia2">Whether to use Media2 API.</param>
    /// <returns>True if the profile has a video encoder configuration, false otherwise.</returns>
    public async Task<bool> EnsureVideoEncoderConfiguration(string profileToken, bool isMedia2)
    {
        // Media2 branch. It fetches all profiles with their configurations and returns true at
        // once when the target already has an encoder. Otherwise it gathers candidate encoder
        // tokens, excludes those held by other profiles, adds one candidate and re-reads the
        // profiles to confirm. An error from adding is logged, so the final re-read alone decides
        // the result.
        try
        {
            if (isMedia2)
            {
                var media2Client = await GetCachedClientAsync<ServiceReference1.Media2Client>();
                if (media2Client == null)
                {
                    _logger.LogWarning("Media2 client not available to check/create video encoder configuration for profile '{profileToken}'", profileToken);
                    return false;
                }

                // Get the profile
                var profiles = await media2Client.GetProfilesAsync(null, new[] { "All" });
                var profile = profiles?.Profiles?.FirstOrDefault(p => p.token == profileToken);
                
                if (profile == null)
                {
                    _logger.LogWarning("Profile '{profileToken}' not found using Media2 API", profileToken);
                    return false;
                }

                // Check if it already has a video encoder configuration
                if (profile.Configurations?.VideoEncoder != null)
                {
                    _logger.LogInformation("Profile '{profileToken}' already has a video encoder configuration", profileToken);
                    return true;
                }

                // Profile lacks a video encoder configuration, attempt to add one
                _logger.LogInformation("Profile '{profileToken}' missing video encoder configuration. Attempting to add one.", profileToken);
                // Encoder tokens held by every profile except the target, compared ordinally. The
                // target's own token is never treated as used.
                var usedEncoderTokens = profiles?.Profiles?
                    .Where(p => p.token != profileToken && p.Configurations?.VideoEncoder != null)
                    .Select(p => p.Configurations.VideoEncoder.token)
                .ToHashSet(StringComparer.Ordinal) ?? new HashSet<string>(StringComparer.Ordinal);

                var encoderConfigTokens = new HashSet<string>(StringComparer.Ordinal);

                try
                {
                    // Asks the device for encoder configurations for this profile token. A failure
                    // here only triggers the profile scan below.
                    var encoderConfigs = await media2Client.GetVideoEncoderConfigurationsAsync(null, profileToken);
                    foreach (var config in encoderConfigs?.Configurations ?? Array.Empty<ServiceReference1.VideoEncoder2Configuration>())
                    {
                        if (!string.IsNullOrWhiteSpace(config.token))
                            encoderConfigTokens.Add(config.token);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Failed to retrieve Media2 video encoder configurations. Falling back to profile scan.");
                }

                // Fallback when the device listed no configurations: it collects the non-blank
                // encoder tokens found in the fetched profiles.
                if (encoderConfigTokens.Count == 0)
                {
                    foreach (var existing in profiles?.Profiles ?? Array.Empty<ServiceReference1.MediaProfile>())
                    {
                        if (existing.Configurations?.VideoEncoder != null && !string.IsNullOrWhiteSpace(existing.Configurations.VideoEncoder.token))
                            encoderConfigTokens.Add(existing.Configurations.VideoEncoder.token);
                    }
                }

                if (encoderConfigTokens.Count == 0)
                {
                    _logger.LogWarning("No video encoder configurations available on the device");
                    return false;
                }

                // Takes whichever unused token the set enumerates first. HashSet order is not
                // defined, so the choice is not tied to the device's listing order.
                var selectedEncoder = encoderConfigTokens.FirstOrDefault(e => !usedEncoderTokens.Contains(e));
                if (selectedEncoder == null)
                {
                    _logger.LogWarning("All Media2 encoder configurations are already assigned; skipping addition for profile '{profileToken}'", profileToken);
                    return false;
                }

                _logger.LogInformation("Adding video encoder configuration '{token}' to profile '{profileToken}'", selectedEncoder, profileToken);
                try
                {
                    await media2Client.AddConfigurationAsync(profileToken, null, new ServiceReference1.ConfigurationRef[]
                    {
                        new ServiceReference1.ConfigurationRef
                        {
                            Type = "VideoEncoder",
                            Token = selectedEncoder
                        }
                    });
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Failed to add video encoder configuration to profile '{profileToken}'", profileToken);
                }

                // Success is judged by this fresh read, not by whether AddConfiguration threw.
                var verifyProfiles = await media2Client.GetProfilesAsync(null, new[] { "All" });
                var verifyProfile = verifyProfiles?.Profiles?.FirstOrDefault(p => p.token == profileToken);
                if (verifyProfile?.Configurations?.VideoEncoder != null)
                {
                    _logger.LogInformation("Successfully verified video encoder configuration for profile '{profileToken}'", profileToken);
                    return true;
                }

                _logger.LogWarning("Failed to verify video encoder configuration for profile '{profileToken}' after adding", profileToken);
                return false;
            }
            else
            {
                // Media branch with the same steps as the Media2 branch: check the profile,
                // collect candidate tokens, skip tokens used elsewhere, add one and verify by
                // re-reading.
                var mediaClient = await GetCachedClientAsync<ServiceReference1.MediaClient>();
                if (mediaClient == null)
                {
                    _logger.LogWarning("Media client not available to check/create video encoder configuration for profile '{profileToken}'", profileToken);
                    return false;
                }

                // Get the profile
                var profiles = await mediaClient.GetProfilesAsync();
                var profile = profiles?.Profiles?.FirstOrDefault(p => p.token == profileToken);

                if (profile == null)
                {
                    _logger.LogWarning("Profile '{profileToken}' not found using Media API", profileToken);
                    return false;
                }

                // Check if it already has a video encoder configuration
                if (profile.VideoEncoderConfiguration != null)
                {
                    _logger.LogInformation("Profile '{profileToken}' already has a video encoder configuration", profileToken);
                    return true;
                }

                // Profile lacks a video encoder configuration, attempt to add one
                _logger.LogInformation("Profile '{profileToken}' missing video encoder configuration. Attempting to add one.", profileToken);
                var usedEncoderTokens = profiles?.Profiles?
                    .Where(p => p.token != profileToken && p.VideoEncoderConfiguration != null)
                    .Select(p => p.VideoEncoderConfiguration.token)
                .ToHashSet(StringComparer.Ordinal) ?? new HashSet<string>(StringComparer.Ordinal);

                var encoderConfigTokens = new HashSet<string>(StringComparer.Ordinal);

                try
                {
                    var encoderConfigs = await mediaClient.GetVideoEncoderConfigurationsAsync();
                    foreach (var config in encoderConfigs?.Configurations ?? Array.Empty<ServiceReference1.VideoEncoderConfiguration>())
                    {
                        if (!string.IsNullOrWhiteSpace(config.token))
                            encoderConfigTokens.Add(config.token);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Failed to retrieve Media video encoder configurations. Falling back to profile scan.");
                }

                if (encoderConfigTokens.Count == 0)
                {
                    foreach (var existing in profiles?.Profiles ?? Array.Empty<ServiceReference1.Profile>())
                    {
                        if (existing.VideoEncoderConfiguration != null && !string.IsNullOrWhiteSpace(existing.VideoEncoderConfiguration.token))
                            encoderConfigTokens.Add(existing.VideoEncoderConfiguration.token);
                    }
                }

                if (encoderConfigTokens.Count == 0)
                {
                    _logger.LogWarning("No video encoder configurations available on the device");
                    return false;
                }

                var selectedEncoder = encoderConfigTokens.FirstOrDefault(e => !usedEncoderTokens.Contains(e));
                if (selectedEncoder == null)
                {
                    _logger.LogWarning("All Media encoder configurations are already assigned; skipping addition for profile '{profileToken}'", profileToken);
                    return false;
                }

                _logger.LogInformation("Adding video encoder configuration '{token}' to profile '{profileToken}'", selectedEncoder, profileToken);
                try
                {
                    // Errors are logged rather than returned. The re-read below decides the
                    // result.
                    await mediaClient.AddVideoEncoderConfigurationAsync(profileToken, selectedEncoder);
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Failed to add video encoder configuration to profile '{profileToken}'", profileToken);
                }

                var verifyProfiles = await mediaClient.GetProfilesAsync();
                var verifyProfile = verifyProfiles?.Profiles?.FirstOrDefault(p => p.token == profileToken);
                if (verifyProfile?.VideoEncoderConfiguration != null)
                {
                    _logger.LogInformation("Successfully verified video encoder configuration for profile '{profileToken}'", profileToken);
                    return true;
                }

                _logger.LogWarning("Failed to verify video encoder configuration for profile '{profileToken}' after adding", profileToken);
                return false;
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to ensure video encoder configuration for profile '{profileToken}': {error}", profileToken, ex.Message);
            return false;
        }
    }

    #region IDisposable Support

    /// <summary>
    /// Closes every cached client, aborting it instead when it is faulted or when Close throws.
    /// Cached objects that are not WCF communication objects are disposed if they implement
    /// IDisposable. The device client is handled last in the same way.
    /// </summary>
    public void Dispose()
    {
        foreach (var client in _clients.Values)
        {
            if (client is ICommunicationObject commObj)
            {
                // Close throws on a faulted channel, so a faulted channel is aborted directly, and
                // any Close failure also ends in Abort.
                try { if (commObj.State == CommunicationState.Faulted) commObj.Abort(); else commObj.Close(); }
                catch { commObj.Abort(); }
            }
            else if (client is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
        // Clearing the cache does not make a later lookup rebuild it: _initialized stays set, so
        // lookups then return null.
        _clients.Clear();

        if (_device != null)
        {
            // Handled separately because the device client is never stored in _clients, even
            // though GetClients caches its own DeviceClient instance.
            try { if (_device.State == CommunicationState.Faulted) _device.Abort(); else _device.Close(); }
            catch { _device.Abort(); }
        }
    }
    #endregion
}
