/*
 * Names the folders that a module environment can be asked to resolve.
 */
namespace Alvezo.Shared.Modules.Feature.ModuleEnvironment;

public enum FolderSelector
{
    SharedProgramDataAndConfig
}
