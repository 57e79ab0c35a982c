namespace Alvezo.Shared.Modules.Interfaces;

/// <summary>
/// Marks a default configuration object whose registration, configuration and host set-up the
/// builder adds to every application.
/// </summary>
public interface IModuleService
{
}
