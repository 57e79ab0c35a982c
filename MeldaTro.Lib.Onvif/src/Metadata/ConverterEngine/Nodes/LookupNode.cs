/*
 * Reads a variable and applies the keyed template registered under its value.
 */
using System.Collections.Generic;
using MeldaTro.Lib.Onvif.Metadata.ValueBindings;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Nodes;

/// <summary>
/// This node invokes the template associated with the current variable as lookup value.
/// </summary>
public class LookupNode(IVariableTarget variable, IDictionary<object, IKeyedTemplate> templates) :  ConverterNode
{
    public override bool Matches(ref ConvertContext ctx)
    {
        var candidate = variable.Get(ref ctx);
        // Matches only with input left and a registered non-null key; e.g. value "a" with
        // templates keyed {"a"} matches.
        return !ctx.Xml.EOF && candidate != null && templates.ContainsKey(candidate);
    }

    protected override void MergeInto(ref ConvertContext ctx)
    {
        // Read again here rather than taken from Matches; a null or unknown value makes the merge
        // do nothing.
        var match = variable.Get(ref ctx);
        if (match == null)
        {
            return;
        }

        if (!templates.TryGetValue(match, out var template))
        {
            return;
        }

        template.Apply(ref ctx);
    }
}
