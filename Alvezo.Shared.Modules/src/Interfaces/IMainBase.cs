using Alvezo.Shared.Modules.Enumerations;

namespace Alvezo.Shared.Modules.Interfaces;

/// <summary>
/// Marks a module. The builder looks up the module's own public static methods by these names
/// (ParseCommandLine, InitializeModule, ConfigureRunner) and calls those it finds; a module
/// declares only the ones it needs.
/// </summary>
public interface IMainBase
{
    /// <summary>Evaluates the command line before start; may return a result or a Task of one.</summary>
    static CommandLineParseResult ParseCommandLine(IModuleInitializationBase init) => CommandLineParseResult.NotDefined;

    /// <summary>Registers the module's services, host and pipeline configuration.</summary>
    static void InitializeModule(IModuleInitialization init) { }

    /// <summary>Lets the module replace the application runner.</summary>
    static void ConfigureRunner(IRunnerConfiguration runnerConfig) { }
}
