/*
 * Port whose single method returns an HttpClient through GetAuthHttpClient.
 */
using System.Net.Http;

namespace Alvezo.Shared.Modules.Ports;

public interface IGetHttpClient
{
    HttpClient GetAuthHttpClient();
}
