/*
 * Distinguishes ordinary tasks from host tasks within the module builder internals.
 */
namespace Alvezo.Modules.ModuleBuilderInternal;

internal enum TaskType
{
    Normal,
    HostTask
}
