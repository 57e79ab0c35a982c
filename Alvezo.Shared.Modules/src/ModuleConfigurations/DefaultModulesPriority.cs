using Alvezo.Shared.Modules.Attributes;

namespace Alvezo.Shared.Modules.ModuleConfigurations;

/// <summary>
/// Init priorities of the framework's default modules, for modules that place themselves
/// relative to them.
/// </summary>
public enum DefaultModulesPriority
{
    HostingEnvironment = PriorityModuleInit.FrameworkHighest,
}
