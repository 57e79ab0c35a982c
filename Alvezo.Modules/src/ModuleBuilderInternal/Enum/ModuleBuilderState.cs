/*
 * Names the two states a module builder can be in: Created or Running.
 */
namespace Alvezo.Modules.ModuleBuilderInternal.Enum;

public enum ModuleBuilderState
{
    Created,
    Running
}
