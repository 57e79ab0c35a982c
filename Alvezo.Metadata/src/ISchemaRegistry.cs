/*
 * Declares registering an ExtensionSchema under a given name.
 */
namespace Alvezo.Metadata;

public interface ISchemaRegistry
{
    void Register(string name, ExtensionSchema schema);
}
