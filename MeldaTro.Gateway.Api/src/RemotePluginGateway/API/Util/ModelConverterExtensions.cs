/*
 * Extension methods that turn internal models into API DTOs for plugin types, plugin loaders,
 * frame rates, geo locations and media channels. A missing display name becomes the MissingName
 * placeholder and other missing text becomes an empty string. ToApiMediaChannel calls ToApiFps and
 * ToApiGeoLocation for its nested values, so their rules apply to channels as well.
 */
using Alvezo.Apis.RemotePluginManagement;
using Models.PluginLoader;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.API.Service.Database.Models;

namespace RemotePluginGateway.API.Util;

public static class ModelConverterExtensions
{
    public static string MissingName => "MISSING NAME";
    /// <summary>
    /// The caller supplies the loader id, and only the display string of the plugin's version is
    /// kept.
    /// </summary>
    public static PluginTypeDto ToApiPluginType(this RemotePluginInfo pluginInfo, Guid loaderId) {
        return new PluginTypeDto
        {
            Name = pluginInfo.DisplayName ?? MissingName,
            Factory = pluginInfo.FactoryName,
            LoaderId = loaderId,
            Version = pluginInfo.Version.Display
        };
    }

    public static PluginLoaderDto ToApiPluginLoader(this PluginLoaderInfo loaderInfo)
    {
        // A null Host becomes an empty Ip string, and an unset Port passes through as 0.
        return new PluginLoaderDto
        {
            Id = loaderInfo.Id,
            Name = loaderInfo.Name,
            Ip = loaderInfo.Host ?? string.Empty,
            Port = loaderInfo.Port,
            Version = loaderInfo.ClientVersion.Display
        };
    }

    public static FpsDto ToApiFps(this DbFps fps)
    {
        // Maps the three known values one to one. Any other value, such as an undefined integer
        // cast to DbFps, throws ArgumentOutOfRangeException, so a new DbFps member also needs an
        // arm here.
        return fps switch
        {
            DbFps.Ccir => FpsDto.Ccir,
            DbFps.Eia => FpsDto.Eia,
            DbFps.Free => FpsDto.Free,
            _ => throw new ArgumentOutOfRangeException(nameof(fps))
        };
    }

    /// <summary>
    /// Tolerates null as an extension receiver, which lets ToApiMediaChannel call it directly on an
    /// optional Location.
    /// </summary>
    public static GeoLocationDto? ToApiGeoLocation(this DbGeoLocation? location)
    {
        if (location != null)
        {
            return new GeoLocationDto
            {
                Lat = location.Latitude,
                Lng = location.Longitude
            };
        }
        return null;
    }

    /// <summary>
    /// Example: a channel with null DisplayName, Description and Location yields Name "MISSING
    /// NAME", Description "" and Location null. GlobalId is copied to Globalnumber, and an unknown
    /// Fps throws.
    /// </summary>
    public static MediaChannelDto ToApiMediaChannel(this DbMediaChannel mediaChannel)
    {
        return new MediaChannelDto()
        {
            Id = mediaChannel.Id,
            Source = mediaChannel.ModuleId,
            Name = mediaChannel.DisplayName ?? MissingName,
            Description = mediaChannel.Description ?? string.Empty,
            Fps = mediaChannel.Fps.ToApiFps(),
            Location = mediaChannel.Location.ToApiGeoLocation(),
            Active = mediaChannel.Active,
            Globalnumber = mediaChannel.GlobalId
        };
    }
}
