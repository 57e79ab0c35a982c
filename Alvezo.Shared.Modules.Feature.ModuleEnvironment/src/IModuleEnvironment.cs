/*
 * Contract that returns the folder string chosen by a FolderSelector value.
 */
namespace Alvezo.Shared.Modules.Feature.ModuleEnvironment;

public interface IModuleEnvironment
{
    string Folder(FolderSelector which);
}
