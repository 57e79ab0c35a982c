/*
 * Holds a parsed action mapping: an optional condition template and one template per parameter,
 * keyed by parameter name. Each parameter template carries the action's enum entries, or an empty
 * list when the parameter has none.
 */
using MeldaTro.Gateway.Protobuf;
using Scriban;

namespace MeldaTro.Gateway.SelroLix.ActionMapping;

public class SelroLixActionTemplate
{
    public Template? Condition { get; set; }
    public Dictionary<string, SelroLixActionParameterTemplate> Parameters { get; } = new();
}

public class SelroLixActionParameterTemplate
{
    public SelroLixActionParameterTemplate(Template template)
    {
        Template = template;
        EnumEntries = Array.Empty<ActionEnumEntry>();
    }

    public Template Template { get; }
    public IReadOnlyCollection<ActionEnumEntry> EnumEntries { get; set; }
}
