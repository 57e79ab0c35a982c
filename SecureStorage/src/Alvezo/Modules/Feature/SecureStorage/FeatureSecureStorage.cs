/*
 * Connects secure storage to the module host. Startup does nothing. Registration adds one
 * singleton store for the local machine and one for the current user.
 */
namespace Alvezo.Modules.Feature.SecureStorage;

using System.Threading;
using System.Threading.Tasks;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.Extensions.DependencyInjection;

public class FeatureSecureStorage : IMainEntry
{
    public Task MainAsync(CancellationToken token = default)
    {
        return Task.CompletedTask;
    }
    public static void InitializeModule(IModuleInitialization init)
    {
        init.RegisterServices(s =>
        {
            // Because these are singletons, each store's lock and root folder are shared by every
            // consumer that resolves it.
            s.Services.AddSingleton<ISecureStorageLocalMachine, SecureStorageLocalMachine>();
            s.Services.AddSingleton<ISecureStorageCurrentUser, SecureStorageCurrentUser>();
        });
    }
    
}
