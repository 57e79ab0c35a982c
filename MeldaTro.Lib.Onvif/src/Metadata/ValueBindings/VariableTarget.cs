/*
 * Reads and writes a public instance property, by reflection, on an object stored in the context's
 * Variables under the given name. Set and Get both resolve it through TryGetMember and quietly do
 * nothing, or return null, when the variable or property is missing or cannot be written or read.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

namespace MeldaTro.Lib.Onvif.Metadata.ValueBindings;

/// <summary>
/// Binds the value to a variable in the converter variables context.
/// </summary>
public class VariableTarget(string name, string propertyName) : ITarget, IVariableTarget
{
    private bool TryGetMember(
        ref ConvertContext ctx,
        [MaybeNullWhen(false)] out object target,
        [MaybeNullWhen(false)] out PropertyInfo property)
    {
        target = null;
        property = null;

        if (!ctx.Variables.TryGetValue(name, out target))
        {
            return false;
        }

        var type = target.GetType();

        // Only public instance properties are found, matched by exact name.
        property = type.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);

        return property is not null;
    }

    public void Set(ref ConvertContext ctx, object rawValue)
    {
        if (!TryGetMember(ref ctx, out var target, out var property))
        {
            return;
        }

        if (!property.CanWrite)
        {
            return;
        }

        try
        {
            // Uses invariant culture, so a raw "1.5" set on a double property gives 1.5 whatever
            // the locale; conversion or setter failures are written to the console, and the
            // property keeps its old value.
            var value = Convert.ChangeType(rawValue, property.PropertyType, CultureInfo.InvariantCulture);
            
            property.SetValue(target, value);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }

    public object? Get(ref ConvertContext ctx)
    {
        if (!TryGetMember(ref ctx, out var target, out var property))
        {
            return null;
        }

        if (!property.CanRead)
        {
            return null;
        }

        return property.GetValue(target);
    }
}
