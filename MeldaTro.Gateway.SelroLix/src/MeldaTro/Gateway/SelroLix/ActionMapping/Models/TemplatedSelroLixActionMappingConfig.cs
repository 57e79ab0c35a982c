namespace MeldaTro.Gateway.SelroLix.ActionMapping.Models;

public class TemplatedSelroLixActionMappingConfig
{
    public Guid Id { get; set; }
    public bool IsEnabled { get; set; } 
    /// <summary>
    /// Each entry lists an extension this mapping applies to; the list is required and must be set
    /// at construction.
    /// </summary>
    public required List<string> Extensions { get; set; }
    public required string Name { get; set; }
    public string? Condition { get; set; } = null!;
    /// <summary>
    /// marks mappings builtin to the gateway (e.g. video-in/out, inputs, analytics, vmd, soa, outputs). that are not 
    /// enabled by default and exposed by triggerSets which should not be modifiable nor deletable
    /// </summary>
    public bool IsPredefined { get; set; } = false;
    
    public required string Action { get; set; } = null!;
    
    /// <summary>
    /// Maps each action parameter name to a template string; required, so never absent after
    /// construction.
    /// </summary>
    public required Dictionary<string, string> ParameterTemplates { get; set; }

}
