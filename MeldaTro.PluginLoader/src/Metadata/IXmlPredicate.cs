/*
 * Defines a yes-or-no test against the conversion context's current state.
 */
namespace MeldaTro.PluginLoader.Metadata;

public interface IXmlPredicate
{
    bool Matches(ref ConvertContext ctx);
}
