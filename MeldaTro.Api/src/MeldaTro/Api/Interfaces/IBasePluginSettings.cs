/*
 * Settings contract: an implementer folds the values from a JSON string into itself.
 */
namespace MeldaTro.Api.Interfaces;

public interface IBasePluginSettings
{
    void MergeWithJson(string json);
}
