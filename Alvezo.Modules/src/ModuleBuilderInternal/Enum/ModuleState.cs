/*
 * Names a module's lifecycle states: Initialized, Running, Stopped or Faulted.
 */
namespace Alvezo.Modules.ModuleBuilderInternal.Enum;

public enum ModuleState
{
    Initialized,
    Running,
    Stopped,
    Faulted
}
