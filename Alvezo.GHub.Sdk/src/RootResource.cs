/*
 * Internal list of three root resource kinds, valued 0 to 2.
 */
namespace Alvezo.GHub.Sdk
{
    internal enum RootResource
    {
        Users,
        Permissions,
        MediaChannels
    }
}
