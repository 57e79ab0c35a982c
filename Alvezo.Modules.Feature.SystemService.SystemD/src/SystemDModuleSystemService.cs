/*
 * Manages a systemd unit for the running application by writing a unit file under
 * /etc/systemd/system and driving it through the systemctl command. Every public operation
 * resolves the unit name through UnitName. InstallService writes the text held in
 * serviceDefinition only when no file of that name exists, then enables the unit. UninstallService
 * stops, disables and deletes it, in that order. Start and stop wrap the synchronous systemctl
 * call in already completed tasks.
 */
using System.Diagnostics;
using System.Reflection;
using Alvezo.Shared.Modules.Feature.ModuleEnvironment.Interfaces;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.ValueObjects;

namespace Alvezo.Modules.Feature.SystemService.SystemD;

public class SystemDModuleSystemService : IModuleSystemService, IDisposable
{
    /// <summary>
    /// Without a given name the unit is named after the application's entry assembly.
    /// </summary>
    private static string UnitName(string? name) => string.IsNullOrEmpty(name) ? Assembly.GetEntryAssembly()!.GetName().Name! : name;

    public bool InstallService(ServiceDescription serviceDescription, string? serviceBinaryName = null)
    {
        serviceBinaryName = UnitName(serviceBinaryName);
        if (!File.Exists("/etc/systemd/system/" + serviceBinaryName + ".service"))
        {
            using var fs = File.Create("/etc/systemd/system/" + serviceBinaryName + ".service");

            using var sw = new StreamWriter(fs);

            sw.Write(serviceDefinition);

            sw.Close();
            fs.Close();
        }

        // Enable runs whether or not the file was just written, so calling install a second time
        // only repeats the enable.
        systemctl(false, "enable", serviceBinaryName);

        return true;
    }

    public Task<bool> StartServiceAsync(bool noWaitTillStateReached, string? serviceBinaryName = null)
    {
        return Task.FromResult(systemctl(noWaitTillStateReached, "start", UnitName(serviceBinaryName)));
    }

    public Task<bool> StopServiceAsync(bool noWaitTillStateReached, string? serviceBinaryName = null)
    {
        return Task.FromResult(systemctl(noWaitTillStateReached, "stop", UnitName(serviceBinaryName)));
    }

    public bool UninstallService(string? serviceBinaryName = null)
    {
        serviceBinaryName = UnitName(serviceBinaryName);
        // Stop and disable each wait for systemctl to exit before the next step, so the file is
        // deleted only after both have run.
        systemctl(false, "stop", serviceBinaryName);
        systemctl(false, "disable", serviceBinaryName);
        File.Delete("/etc/systemd/system/" + serviceBinaryName + ".service");

        return true;
    }

    /// <summary>
    /// Passes the command and, when given, the unit name as separate arguments, so no shell quoting
    /// is involved. With noWaitTillStateReached set it returns as soon as the process starts;
    /// otherwise it blocks until systemctl exits. The result is true on both paths.
    /// </summary>
    private static bool systemctl(bool noWaitTillStateReached, string command, string? serviceBinaryName = null)
    {
        var pi = new ProcessStartInfo
        {
            FileName = "systemctl"
        };
        pi.ArgumentList.Add(command);
        if (!string.IsNullOrEmpty(serviceBinaryName))
        {
            pi.ArgumentList.Add(serviceBinaryName);
        }
        var proc = new Process { StartInfo = pi };
        proc.Start();
        
        if (noWaitTillStateReached)
        {
            return true;
        }

        proc.WaitForExit();

        return true;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// For example, ProductName "App", ProductVersion "1.2" and Description "Sync" give the name
    /// "App" and the text "App (1.2): Sync".
    /// </summary>
    public ServiceDescription GetServiceDescription(VersionInfo productVersion) => new(productVersion.ProductName,
        $"{productVersion.ProductName} ({productVersion.ProductVersion}): {productVersion.Description}");

    public IOverrideApplicationRunnerFactory? GetOverrideApplicationRunnerFactory() => null;

    public void ConfigureHost(IHostConfiguration configuration)
    {
    }

    /// <summary>
    /// Built once per instance, so ExecStart points at the application's entry assembly,
    /// launched through dotnet. The unit file is not regenerated if that path later changes.
    /// </summary>
    readonly string serviceDefinition =
        $"""

         [Unit]
         Description=Alvezo Service

         [Service]
         Type=simple
         ExecStart=dotnet {Assembly.GetEntryAssembly()?.Location}

         [Install]
         WantedBy=multi-user.target
         """;
}
