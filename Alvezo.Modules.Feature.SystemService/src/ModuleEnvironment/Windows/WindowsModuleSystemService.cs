using System.Diagnostics;
using System.Reflection;
using Alvezo.Shared.Modules.Feature.ModuleEnvironment.Interfaces;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.ValueObjects;

namespace Alvezo.Modules.Feature.ModuleEnvironment.Windows;

/// <summary>
/// Windows counterpart of the systemd service: registers, starts, stops and removes the
/// application as a Windows service through sc.exe. The service name defaults to the entry
/// assembly's name.
/// </summary>
public class WindowsModuleSystemService : IModuleSystemService
{
    private static string ServiceName(string? name) => string.IsNullOrEmpty(name) ? Assembly.GetEntryAssembly()!.GetName().Name! : name;

    public ServiceDescription GetServiceDescription(VersionInfo productVersion) => new(productVersion.ProductName,
        $"{productVersion.ProductName} ({productVersion.ProductVersion}): {productVersion.Description}");

    public IOverrideApplicationRunnerFactory GetOverrideApplicationRunnerFactory() => null!;

    public bool InstallService(ServiceDescription serviceDescription, string? serviceBinaryName = null)
    {
        var binPath = Environment.ProcessPath!;
        return Sc(false, "create", ServiceName(serviceBinaryName), "binPath=", binPath, "start=", "auto", "DisplayName=", serviceDescription.DisplayName)
               && Sc(false, "description", ServiceName(serviceBinaryName), serviceDescription.Description);
    }

    public bool UninstallService(string? serviceBinaryName = null)
    {
        Sc(false, "stop", ServiceName(serviceBinaryName));
        return Sc(false, "delete", ServiceName(serviceBinaryName));
    }

    public Task<bool> StartServiceAsync(bool noWaitTillStateReached, string? serviceBinaryName = null) =>
        Task.FromResult(Sc(noWaitTillStateReached, "start", ServiceName(serviceBinaryName)));

    public Task<bool> StopServiceAsync(bool noWaitTillStateReached, string? serviceBinaryName = null) =>
        Task.FromResult(Sc(noWaitTillStateReached, "stop", ServiceName(serviceBinaryName)));

    public void ConfigureHost(IHostConfiguration configuration)
    {
    }

    private static bool Sc(bool noWait, params string[] args)
    {
        var pi = new ProcessStartInfo { FileName = "sc.exe" };
        foreach (var a in args) pi.ArgumentList.Add(a);
        using var proc = Process.Start(pi)!;
        if (noWait) return true;
        proc.WaitForExit();
        return proc.ExitCode == 0;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }
}
