/*
 * Declares the contract for describing, installing, uninstalling, starting and stopping a system
 * service, along with supplying an override application runner factory and configuring the host;
 * async start and stop return success flags.
 */
namespace Alvezo.Shared.Modules.Feature.ModuleEnvironment.Interfaces;

using System;
using System.Threading.Tasks;

using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.ValueObjects;

public record struct ServiceDescription(string DisplayName, string Description);

public interface IModuleSystemService : IDisposable
{
    /// <summary>
    /// Constant null used as the default binary name, so omitting serviceBinaryName passes null and
    /// the implementation chooses the target.
    /// </summary>
    const string ExecutingAssembly = null!;

    ServiceDescription GetServiceDescription(VersionInfo productVersion);
    IOverrideApplicationRunnerFactory GetOverrideApplicationRunnerFactory();

    bool InstallService(ServiceDescription serviceDescription, string? serviceBinaryName = ExecutingAssembly!);
    bool UninstallService(string? serviceBinaryName = ExecutingAssembly!);

    Task<bool> StartServiceAsync(bool noWaitTillStateReached, string? serviceBinaryName = ExecutingAssembly!);
    Task<bool> StopServiceAsync(bool noWaitTillStateReached, string? serviceBinaryName = ExecutingAssembly!);

    void ConfigureHost(IHostConfiguration configuration);
}
