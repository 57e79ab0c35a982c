/*
 * Stores a converted value unchanged under a fixed name in the context's variable dictionary and
 * reads it back. Get returns null when the name is absent.
 */
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

namespace MeldaTro.Lib.Onvif.Metadata.ValueBindings;

public class RawVariableTarget : ITarget, IVariableTarget
{
    private readonly string _name;

    public RawVariableTarget(string name)
    {
        _name = name;
    }

    public void Set(ref ConvertContext context, object? value)
    {
        // Overwrites any earlier value under the same name.
        context.Variables[_name] = value;
    }

    public object? Get(ref ConvertContext ctx)
    {
        return ctx.Variables.TryGetValue(_name, out var value) ? value : null;
    }
}
