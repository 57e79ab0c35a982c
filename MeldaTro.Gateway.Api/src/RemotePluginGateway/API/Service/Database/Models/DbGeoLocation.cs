/*
 * Latitude and longitude stored as doubles; ToApiGeoLocation converts this into GeoLocationDto Lat
 * and Lng.
 */
namespace RemotePluginGateway.API.Service.Database.Models;

public class DbGeoLocation
{
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}
