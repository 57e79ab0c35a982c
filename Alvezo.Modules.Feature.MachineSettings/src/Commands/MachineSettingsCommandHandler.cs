/*
 * Maps command-line switches to console actions for machine-specific settings: printing help,
 * generating a template file, listing configuration values, or opening an interactive editor.
 * ParseAndExecute copies the arguments once, checks the switches in a fixed priority order and
 * runs only the first one found. Any exception is printed in red and returned as ErrorOccurred.
 * Every action reads paths and values through the MachineSettingsService given to the constructor.
 * The two show actions pass base and machine values to a ConfigurationComparer and print its
 * results grouped by top-level section.
 */
using Alvezo.Modules.Feature.MachineSettings.Configuration;
using Alvezo.Modules.Feature.MachineSettings.Editor;
using Alvezo.Modules.Feature.MachineSettings.Services;

namespace Alvezo.Modules.Feature.MachineSettings.Commands;

/// <summary>
/// Result of command execution.
/// </summary>
public enum MachineSettingsCommandResult
{
    /// <summary>
    /// No commands were handled.
    /// </summary>
    NoCommands,

    /// <summary>
    /// Commands were handled.
    /// </summary>
    CommandsHandled,

    /// <summary>
    /// Commands were handled, application should continue normally.
    /// </summary>
    CommandsHandledContinue,

    /// <summary>
    /// An error occurred during command execution.
    /// </summary>
    ErrorOccurred
}

/// <summary>
/// Handles command-line arguments for machine settings configuration.
/// </summary>
public class MachineSettingsCommandHandler
{
    /// <summary>
    /// The only instance state; help, show, template and editor actions all take their file paths
    /// and values from this service.
    /// </summary>
    private readonly MachineSettingsService _service;

    // Command definitions
    public const string CommandShowConfig = "--show-config";
    public const string CommandShowConfigChanged = "--show-config-changed";
    public const string CommandConfigure = "--configure";
    public const string CommandGenerateTemplate = "--config-generate-template";
    public const string CommandHelp = "--helpmachinesettings";

    /// <summary>
    /// All available commands.
    /// </summary>
    public static readonly string[] AllCommands =
    [
        CommandShowConfig,
        CommandShowConfigChanged,
        CommandConfigure,
        CommandGenerateTemplate,
        CommandHelp
    ];

    public MachineSettingsCommandHandler(MachineSettingsService service)
    {
        _service = service;
    }

    /// <summary>
    /// Checks if any configuration commands are present in the arguments.
    /// </summary>
    public static bool HasCommands(IEnumerable<string> args)
    {
        // A match needs the whole argument to equal a switch, compared ordinally and ignoring
        // case, so "--CONFIGURE" counts but "--configure=1" does not, and "--show-config-changed"
        // never matches "--show-config".
        return args.Any(arg => AllCommands.Any(cmd =>
            arg.Equals(cmd, StringComparison.OrdinalIgnoreCase)));
    }

    /// <summary>
    /// Checks if a specific command is present.
    /// </summary>
    public static bool HasCommand(IEnumerable<string> args, string command)
    {
        // Uses the same whole-argument, case-insensitive rule as HasCommands, but for one switch.
        return args.Any(arg => arg.Equals(command, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Parses arguments and executes commands.
    /// </summary>
    /// <param name="args">Command-line arguments.</param>
    /// <returns>Result of command execution.</returns>
    public MachineSettingsCommandResult ParseAndExecute(IEnumerable<string> args)
    {
        // Materialised once because up to five HasCommand scans follow, and a lazy sequence would
        // otherwise be enumerated again for each scan.
        var argsList = args.ToList();

        // The try also covers the interactive editor and the service calls, so a failure in any
        // action ends as ErrorOccurred rather than escaping to the caller.
        try
        {
            // Help command
            if (HasCommand(argsList, CommandHelp))
            {
                // Help is checked first, so "--configure --helpmachinesettings" prints help only
                // and the editor never opens.
                OutputHelp();
                return MachineSettingsCommandResult.CommandsHandled;
            }

            // Generate template command
            if (HasCommand(argsList, CommandGenerateTemplate))
            {
                // Template generation outranks both show switches, so "--show-config
                // --config-generate-template" only generates the template.
                return ExecuteGenerateTemplate();
            }

            // Show config command
            if (HasCommand(argsList, CommandShowConfig))
            {
                return ExecuteShowConfig(showOnlyChanged: false);
            }

            // Show config changed command
            if (HasCommand(argsList, CommandShowConfigChanged))
            {
                // Reached only when "--show-config" is absent; if both show switches are given,
                // the full listing wins.
                return ExecuteShowConfig(showOnlyChanged: true);
            }

            // Configure command (interactive editor)
            if (HasCommand(argsList, CommandConfigure))
            {
                // Checked last, so any other recognised switch on the same command line keeps the
                // editor from starting.
                return ExecuteConfigure();
            }

            // Returned when none of the five switches appears, including for an empty argument
            // list.
            return MachineSettingsCommandResult.NoCommands;
        }
        catch (Exception ex)
        {
            // Only the exception message is shown, not its type or stack trace; the colour is
            // reset before returning.
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine($"Error executing machine settings command: {ex.Message}");
            Console.ResetColor();
            return MachineSettingsCommandResult.ErrorOccurred;
        }
    }

    /// <summary>
    /// Outputs help information for machine settings commands.
    /// </summary>
    public void OutputHelp()
    {
        Console.WriteLine();
        Console.ForegroundColor = ConsoleColor.White;
        Console.WriteLine("Machine Settings Commands");
        Console.WriteLine("═════════════════════════");
        Console.ResetColor();
        Console.WriteLine();

        Console.WriteLine("This module implements hierarchical configuration according to Microsoft guidelines:");
        Console.WriteLine("  1. Base:    Program Files/.../appsettings.json (Read-only factory defaults)");
        Console.WriteLine("  2. Machine: ProgramData/.../appsettings.machine.json (Machine-specific overrides)");
        Console.WriteLine("  3. Environment Variables");
        Console.WriteLine("  4. Command Line Parameters");
        Console.WriteLine();

        Console.ForegroundColor = ConsoleColor.Cyan;
        Console.WriteLine("Available Commands:");
        Console.ResetColor();
        Console.WriteLine();

        WriteCommandHelp(CommandShowConfig, 
            "Display the current configuration with all sources and values.",
            "Shows where each configuration value comes from.");

        WriteCommandHelp(CommandShowConfigChanged, 
            "Display only the configuration values that differ from defaults.",
            "Useful for debugging machine-specific overrides.");

        WriteCommandHelp(CommandConfigure, 
            "Start the interactive console configuration editor.",
            "Allows viewing, editing, and saving machine-specific settings.");

        WriteCommandHelp(CommandGenerateTemplate, 
            "Generate/sync the template file without starting the application.",
            "Creates appsettings.machine.json.template from the current appsettings.json.");

        WriteCommandHelp(CommandHelp, 
            "Display this help message.");

        Console.WriteLine();
        Console.ForegroundColor = ConsoleColor.DarkGray;
        Console.WriteLine("Configuration Paths:");
        // These paths are printed as the service resolves them, whether or not the files exist
        // yet.
        Console.WriteLine($"  Base Config:    {_service.Paths.OriginalAppSettingsPath}");
        Console.WriteLine($"  Machine Config: {_service.Paths.MachineSettingsFilePath}");
        Console.WriteLine($"  Template:       {_service.Paths.TemplateFilePath}");
        Console.ResetColor();
        Console.WriteLine();
    }

    /// <summary>
    /// The command is left-aligned in a 30-column field. For example, "--show-config" (13
    /// characters) is followed by 17 spaces before its description. A command longer than 30
    /// characters gets no padding.
    /// </summary>
    private static void WriteCommandHelp(string command, string description, string? detail = null)
    {
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.Write($"  {command,-30}");
        Console.ResetColor();
        Console.WriteLine(description);

        if (detail != null)
        {
            Console.ForegroundColor = ConsoleColor.DarkGray;
            // Formatting an empty string to width 30 yields 30 spaces, so the detail line starts
            // under the description column.
            Console.WriteLine($"  {"",30}{detail}");
            Console.ResetColor();
        }
        Console.WriteLine();
    }

    /// <summary>
    /// Prints the source paths, then builds a comparer from freshly read base and machine values
    /// and lists either every value or only the changed ones.
    /// </summary>
    private MachineSettingsCommandResult ExecuteShowConfig(bool showOnlyChanged)
    {
        Console.WriteLine();
        Console.ForegroundColor = ConsoleColor.White;
        Console.WriteLine(showOnlyChanged ? "Changed Configuration Values" : "Current Configuration");
        Console.WriteLine(showOnlyChanged ? "═════════════════════════════" : "═════════════════════");
        Console.ResetColor();
        Console.WriteLine();

        Console.ForegroundColor = ConsoleColor.DarkGray;
        Console.WriteLine("Configuration Sources:");
        Console.WriteLine($"  Base:    {_service.Paths.OriginalAppSettingsPath}");
        Console.WriteLine($"  Machine: {_service.Paths.MachineSettingsFilePath}");
        Console.ResetColor();
        Console.WriteLine();

        var baseValues = _service.GetBaseValues();
        var machineValues = _service.GetMachineValues();
        // The comparer decides each key's source and the changed count; the totals line later
        // reads that ChangedCount from it.
        var comparer = new ConfigurationComparer(baseValues, machineValues);

        // Materialised so the emptiness check, grouping and Count all use one result instead of
        // re-running the comparer.
        var values = showOnlyChanged 
            ? comparer.GetChangedValues().ToList()
            : comparer.GetAllValues().ToList();

        // An empty result is not an error: the message is printed and CommandsHandled is returned.
        if (!values.Any())
        {
            Console.ForegroundColor = ConsoleColor.DarkGray;
            Console.WriteLine(showOnlyChanged 
                ? "No configuration changes found." 
                : "No configuration values found.");
            Console.ResetColor();
            return MachineSettingsCommandResult.CommandsHandled;
        }

        // Group by section
        var grouped = values.GroupBy(v => 
            v.Key.Contains(':') ? v.Key.Split(':')[0] : "(root)")
            .OrderBy(g => g.Key);

        // Groups are keyed on the text before the first colon, so "Logging:LogLevel:Default" falls
        // under [Logging] and "AllowedHosts" under (root). Groups are sorted by that key.
        foreach (var group in grouped)
        {
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine($"[{group.Key}]");
            Console.ResetColor();

            // Within a section, entries are sorted by their full key.
            foreach (var value in group.OrderBy(v => v.Key))
            {
                WriteConfigValue(value);
            }

            Console.WriteLine();
        }

        Console.ForegroundColor = ConsoleColor.DarkGray;
        // In the full view the comparer's changed count is appended, e.g. "Total: 42 values (3
        // changed)"; in the changed-only view that suffix is empty.
        Console.WriteLine($"Total: {values.Count} values{(showOnlyChanged ? "" : $" ({comparer.ChangedCount} changed)")}");
        Console.ResetColor();

        return MachineSettingsCommandResult.CommandsHandled;
    }

    /// <summary>
    /// Colour and tag depend on the source: MachineOverride is yellow with [CHANGED], MachineNew
    /// and MachineUnknown are red with [UNKNOWN], MachineUnchanged is gray with [override], and
    /// anything else is gray with no tag.
    /// </summary>
    private static void WriteConfigValue(ConfigurationValueInfo value)
    {
        var color = value.Source switch
        {
            ConfigurationSource.MachineOverride => ConsoleColor.Yellow,
            ConfigurationSource.MachineNew => ConsoleColor.Red,
            ConfigurationSource.MachineUnknown => ConsoleColor.Red,
            _ => ConsoleColor.Gray
        };

        var prefix = value.Source switch
        {
            ConfigurationSource.MachineOverride => "[CHANGED]",
            ConfigurationSource.MachineNew => "[UNKNOWN]",
            ConfigurationSource.MachineUnchanged => "[override]",
            ConfigurationSource.MachineUnknown => "[UNKNOWN]",
            _ => ""
        };

        Console.ForegroundColor = ConsoleColor.Gray;
        Console.Write($"  {value.Key} = ");

        Console.ForegroundColor = color;
        // A null effective value is printed as the literal text "(null)".
        Console.Write($"{value.EffectiveValue ?? "(null)"}");

        if (!string.IsNullOrEmpty(prefix))
        {
            Console.ForegroundColor = color;
            Console.Write($" {prefix}");
        }

        // The old value is shown only for changed entries that have a base value; an entry whose
        // BaseValue is null gets no "(was: …)" suffix.
        if (value.IsChanged && value.BaseValue != null)
        {
            Console.ForegroundColor = ConsoleColor.DarkGray;
            Console.Write($" (was: {value.BaseValue})");
        }

        Console.ResetColor();
        Console.WriteLine();
    }

    /// <summary>
    /// Checks for the base file before touching the service, so a missing base returns
    /// ErrorOccurred without initialising anything.
    /// </summary>
    private MachineSettingsCommandResult ExecuteGenerateTemplate()
    {
        Console.WriteLine();
        Console.ForegroundColor = ConsoleColor.White;
        Console.WriteLine("Generating Template File");
        Console.WriteLine("════════════════════════");
        Console.ResetColor();
        Console.WriteLine();

        if (!_service.Paths.OriginalAppSettingsExists)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("Error: Base configuration not found at:");
            Console.WriteLine($"  {_service.Paths.OriginalAppSettingsPath}");
            Console.ResetColor();
            return MachineSettingsCommandResult.ErrorOccurred;
        }

        // Per the service contract, this ensures the machine settings file and directory exist
        // before the template is synced.
        _service.EnsureInitialized();
        // True means the template was written; false means it was already up to date. Both
        // outcomes return CommandsHandled.
        var updated = _service.SyncTemplate();

        if (updated)
        {
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("Template file generated/updated successfully.");
        }
        else
        {
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("Template file is already up to date.");
        }

        Console.ResetColor();
        Console.WriteLine();
        Console.WriteLine($"  Template: {_service.Paths.TemplateFilePath}");
        Console.WriteLine($"  Source:   {_service.Paths.OriginalAppSettingsPath}");
        Console.WriteLine();

        return MachineSettingsCommandResult.CommandsHandled;
    }

    /// <summary>
    /// Unlike template generation, this initialises first and only then checks the base file, so
    /// the machine settings file and directory may be created even when ErrorOccurred is returned.
    /// </summary>
    private MachineSettingsCommandResult ExecuteConfigure()
    {
        _service.EnsureInitialized();

        if (!_service.Paths.OriginalAppSettingsExists)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("Error: Base configuration not found at:");
            Console.WriteLine($"  {_service.Paths.OriginalAppSettingsPath}");
            Console.ResetColor();
            return MachineSettingsCommandResult.ErrorOccurred;
        }

        var editor = new ConsoleConfigEditor(_service);
        // The handler returns CommandsHandled once Run returns, whatever the editor session did.
        editor.Run();

        return MachineSettingsCommandResult.CommandsHandled;
    }
}
