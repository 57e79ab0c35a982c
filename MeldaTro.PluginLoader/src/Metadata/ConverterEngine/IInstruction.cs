/*
 * Defines one step that reads or changes the conversion context, passed by reference.
 */
namespace MeldaTro.PluginLoader.Metadata.ConverterEngine;

public interface IInstruction
{
    void Invoke(ref ConvertContext context);
}
