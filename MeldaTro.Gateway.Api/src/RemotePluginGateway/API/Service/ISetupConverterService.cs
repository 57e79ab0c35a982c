/*
 * Imports a SelroLix hardware setup with its global data and exports both again, and SetupImported
 * signals an import.
 */
using MeldaTro.Gateway.Protobuf.Internal;

namespace RemotePluginGateway.API.Service;

public interface ISetupConverterService
{
    event Action SetupImported;
    void ImportFromSelroLixSetup(HardwareSetup setup, KeyValuePair<string, byte[]>[] globalData);
    (HardwareSetup hardwareSetup, KeyValuePair<string, byte[]>[] globalData) ExportToSelroLixSetup();
}
