/*
 * Routes to a keyed template chosen by the current value of a context variable. Matches and
 * MergeInto each read the variable again, so MergeInto applies whatever template the value selects
 * at merge time.
 */
using MeldaTro.PluginLoader.Metadata.ValueBindings;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Nodes;

/// <summary>
/// A dispatch node that routes to an <see cref="IKeyedTemplate"/> based on a context variable value.
/// </summary>
public class LookupNode : ConverterNode
{
    private readonly IVariableTarget _variable;
    private readonly IDictionary<object, IKeyedTemplate> _templates;

    public LookupNode(IVariableTarget variable, IDictionary<object, IKeyedTemplate> templates)
    {
        this._variable = variable;
        this._templates = templates;
    }

    public override bool Matches(ref ConvertContext ctx)
    {
        object? current = _variable.Get(ref ctx);
        // A match needs unread input, a set variable and a template with that exact key.
        return !ctx.Xml.EOF && current is not null && _templates.ContainsKey(current);
    }

    protected override void MergeInto(ref ConvertContext ctx)
    {
        object? current = _variable.Get(ref ctx);
        if (current is null)
        {
            return;
        }
        
        if (!_templates.TryGetValue(current, out IKeyedTemplate? template))
        {
            return;
        }
        
        template.Apply(ref ctx);
    }

    public List<string> GetKeys()
    {
        // A key whose ToString returns null is listed as an empty string.
        return _templates.Keys.Select(x=>x.ToString() ?? String.Empty).ToList();
    }
}
