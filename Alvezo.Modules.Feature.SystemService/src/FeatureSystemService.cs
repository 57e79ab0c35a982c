/*
 * Chooses the IModuleSystemService for the current operating system (Windows, or systemd on Linux)
 * and connects it to the module host's hooks. During command-line parsing, if an argument is
 * install, uninstall, start or stop, a short-lived service object is created and those actions run
 * in a fixed order, writing progress to the console, and the host is told to leave the process.
 * During initialization a separate instance is registered as a singleton. ConfigureRunner lets
 * that platform service replace the application runner, while MainAsync does no work.
 */
using Alvezo.Modules.Attributes;
using Alvezo.Modules.Feature.SystemService.Helper;
using Alvezo.Shared.Modules.Attributes;
using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.Feature.ModuleEnvironment.Interfaces;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.Ports;
using Alvezo.Shared.Modules.ValueObjects;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Alvezo.Modules.Feature.SystemService;

[ModulePriority((PriorityModuleInit)(-200), (PriorityModuleRegisterConfig)200)]
[ModuleVersionRequired(0, 20, 0)]
public class FeatureSystemService : IMainEntry
{
    /// <summary>
    /// Each command word must match a whole argument, ignoring case; for example "Install" matches
    /// but "--install" does not.
    /// </summary>
    private const string _commandUninstall = "uninstall";
    private const string _commandInstall = "install";
    private const string _commandStart = "start";
    private const string _commandStop = "stop";
    private const string _commandNoWait = "nowait";

    /// <summary>
    /// Only the four action words count, so an argument list holding just "nowait" or
    /// "servicebinpath=..." still returns false and the program starts normally.
    /// </summary>
    private static bool HasInstallerCommands()
    {
        var args = Environment.GetCommandLineArgs();
        return args.Any(s=>s.Equals(_commandUninstall, StringComparison.OrdinalIgnoreCase) 
                    || s.Equals(_commandInstall, StringComparison.OrdinalIgnoreCase)
                    || s.Equals(_commandStart, StringComparison.OrdinalIgnoreCase)
                    || s.Equals(_commandStop, StringComparison.OrdinalIgnoreCase)
                    );
    }
    
    // Must be always last parsed module so that scope is already active
    public static async Task InitializeModule(IModuleInitialization init)
    {
        // The logger is fetched now, but it is used only inside the registration callback below.
        var logger = init.GetRequiredDefaultInterface<IDefaultLogger>().GetUninitializedFrameworkLogger<FeatureSystemService>();
        // This instance is not the one built in ParseCommandLine, which is disposed once the
        // commands have been evaluated.
        var systemService = CreateModuleSystemService();

        init.RegisterServices(s =>
        {
            logger.LogTrace("Adding ModuleSystemService: {service}",  systemService.GetType().FullName);
            // The variable's static type is IModuleSystemService, so the generic AddSingleton
            // overload registers the instance under that interface.
            s.Services.AddSingleton(systemService);
        });
    }
    
    private static async Task<CommandEvalResult> EvaluateInstallationUninstallationCommands(IModuleSystemService systemService, VersionInfo versionInfo)
    {
        var args = Environment.GetCommandLineArgs();

        var failed = false;
        // Only the first "servicebinpath=" argument is used. Split with a limit of 2 keeps later
        // '=' characters in the path, so "servicebinpath=/opt/a=b/app" yields "/opt/a=b/app". When
        // the argument is absent, null is passed on and the service picks its own default.
        var binaryName = args.FirstOrDefault(s => s.StartsWith("servicebinpath=", StringComparison.InvariantCultureIgnoreCase));
        if (binaryName is not null)
            binaryName = binaryName.Split('=', 2)[1];
        
        var leaveProcess = HasInstallerCommands();
        // "nowait" is forwarded to the stop and start calls only.
        var noWaitTillStateIsReported = args.Any(s => s.Equals(_commandNoWait, StringComparison.InvariantCultureIgnoreCase));

        // Stop runs before uninstall or install, and start runs last. This lets "stop uninstall"
        // halt a running service before removing it, and lets "install start" start the service it
        // has just registered. Each step assigns failed in turn, so only the last step that runs
        // sets the value.
        if (args.Any(s=>s.Equals(_commandStop, StringComparison.InvariantCultureIgnoreCase)))
        {
            failed = await StopServiceAsync(systemService, noWaitTillStateIsReported, binaryName);
        }
        if (args.Any(s=>s.Equals(_commandUninstall, StringComparison.InvariantCultureIgnoreCase)))
        {
            failed = UninstallService(systemService, binaryName);
        }
        else if (args.Any(s=>s.Equals(_commandInstall, StringComparison.InvariantCultureIgnoreCase)))
        {
            // The description passed to the install call is built from the version information
            // that ParseCommandLine supplied.
            var serviceDescription = systemService.GetServiceDescription(versionInfo);
            failed = InstallService(systemService, serviceDescription, binaryName);
        }
        if (args.Any(s=>s.Equals(_commandStart, StringComparison.InvariantCultureIgnoreCase)))
        {
            failed = await StartServiceAsync(systemService, noWaitTillStateIsReported, binaryName);
        }
        
        return new ()
        {
            ErrorOccured = failed,
            LeaveProcess = leaveProcess
        };
    }

    /// <summary>
    /// If the first install attempt fails, the method uninstalls and then tries to install once
    /// more, which covers a service that is already registered. If that uninstall also fails, no
    /// second install is tried and the method reports failure.
    /// </summary>
    private static bool InstallService(IModuleSystemService systemService, ServiceDescription serviceDescription, string? binaryName)
    {
        // outputName appears only in console messages; binaryName itself is passed on unchanged,
        // even when it is null.
        var outputName = binaryName ?? EnvironmentHelper.GetCurrentExecutableBinaryFilename() ?? "";

        Console.WriteLine($"Installing service binary = {outputName}");
        var installed = false;
        
        if (!systemService.InstallService(serviceDescription, binaryName))
        {
            Console.WriteLine($"Service binary = {outputName} installation failed - trying now to uninstall before");
            if (systemService.UninstallService(binaryName))
            {
                Console.WriteLine($"Service binary = {outputName} uninstallation succeeded - try to install again");
                installed = systemService.InstallService(serviceDescription, binaryName);
            }
        }
        else
            installed = true;
        
        if (installed)
            Console.WriteLine($"Installing service binary = {outputName} succeeded");
        else
        {
            Console.Error.WriteLine($"Installing service binary = {outputName} failed");
            return false;
        }

        return true;
    }
    /// <summary>
    /// Makes one attempt; returns true and prints success, or writes to standard error and returns
    /// false.
    /// </summary>
    private static bool UninstallService(IModuleSystemService systemService, string? binaryName)
    {
        var outputName = binaryName ?? EnvironmentHelper.GetCurrentExecutableBinaryFilename() ?? "";

        Console.WriteLine($"Uninstalling service binary = {outputName}");
        
        if (systemService.UninstallService(binaryName))
            Console.WriteLine($"Uninstalling service binary = {outputName} succeeded");
        else
        {
            Console.Error.WriteLine($"Uninstalling service binary = {outputName} failed");
            return false;
        }

        return true;
    }
    /// <summary>
    /// Forwards the no-wait flag to the service's stop call and reports the outcome the same way
    /// UninstallService does.
    /// </summary>
    private static async Task<bool> StopServiceAsync(IModuleSystemService systemService, bool noWaitTillStateReached, string? binaryName)
    {
        var outputName = binaryName ?? EnvironmentHelper.GetCurrentExecutableBinaryFilename() ?? "";
        
        Console.WriteLine($"Stopping service binary = {outputName}");

        if (await systemService.StopServiceAsync(noWaitTillStateReached, binaryName))
            Console.WriteLine($"Stopping service binary = {outputName} succeeded");
        else
        {
            Console.Error.WriteLine($"Stopping service binary = {outputName} failed");
            return false;
        }

        return true;
    }
    private static async Task<bool> StartServiceAsync(IModuleSystemService systemService, bool noWaitTillStateReached, string? binaryName)
    {
        // An exception thrown while starting is caught below; only its message goes to standard
        // error, and it is not rethrown.
        try
        {
            var outputName = binaryName ?? EnvironmentHelper.GetCurrentExecutableBinaryFilename() ?? "";

            Console.WriteLine($"Starting service binary = {outputName}");

            if (await systemService.StartServiceAsync(noWaitTillStateReached, binaryName))
            {
                Console.WriteLine($"Starting service binary = {outputName} succeeded");
            }
            else
            {
                Console.Error.WriteLine($"Starting service binary = {outputName} failed");
                return false;
            }
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
        }

        return true;
    }
    
    

    /// <summary>
    /// All of this feature's work happens in the static hooks, so the main entry completes at once.
    /// </summary>
    public Task MainAsync(CancellationToken token = default)
    {
        return Task.CompletedTask;
    }


    public static async Task<CommandLineParseResult> ParseCommandLine(IModuleInitializationBase init)
    {
        // The VersionInfo user object is needed only if an install command is present.
        var versionInfo = init.GetUserObject<VersionInfo>();
        var logger = init.GetRequiredDefaultInterface<IDefaultLogger>().GetUninitializedFrameworkLogger<FeatureSystemService>();
        logger.LogTrace("Currrent command line: {line}", Environment.CommandLine);
        
        var hasInstallerCommands = HasInstallerCommands();
        logger.LogTrace("Has installer commands: {hasInstallerCommands}", hasInstallerCommands);
        
        if (hasInstallerCommands)
        {
            logger.LogTrace("Installer commands for system service found: command line = {commandline}", Environment.CommandLine);
            // The using declaration disposes this temporary instance when the if-block ends, after
            // the commands have run.
            using var systemService = CreateModuleSystemService();
            var result = await EvaluateInstallationUninstallationCommands(systemService, versionInfo);
            logger.LogTrace("System service commands evaluated - leave process state: {result.LeaveProcess}", result.LeaveProcess);
            
            if (result.LeaveProcess)
            {
                return CommandLineParseResult.LeaveProcess;
            }

            return CommandLineParseResult.StopEvaluatingModules;
        }

        return CommandLineParseResult.Success;
    }
    
    private static IModuleSystemService CreateModuleSystemService()
    {
        // Any other platform throws here. That exception reaches InitializeModule,
        // ParseCommandLine and ConfigureRunner alike, because each of them calls this method.
        if (OperatingSystem.IsOSPlatform("windows"))
            return new Alvezo.Modules.Feature.ModuleEnvironment.Windows.WindowsModuleSystemService();
        else if (OperatingSystem.IsOSPlatform("linux"))
            return new SystemD.SystemDModuleSystemService();
        throw new PlatformNotSupportedException();
    }
    
    public static void ConfigureRunner(IRunnerConfiguration runnerConfig)
    {
        // A temporary instance supplies the factory and is disposed afterwards; when the factory
        // is null, the host's default runner is kept.
        using var systemService = CreateModuleSystemService();
        var factory = systemService.GetOverrideApplicationRunnerFactory();
        if (factory is not null)
            runnerConfig.OverrideRunner(factory);
    }
}
