using MeldaTro.PluginLoader.Metadata.ValueBindings;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Nodes;

/// <summary>
/// A node that invokes the enter instructions of its <see cref="InstructionContainer"/>
/// and then visits its child nodes.
/// </summary>
public class Template : ConverterNode
{
    private readonly InstructionContainer _instructionContainer;

    public Template(InstructionContainer instructionContainer)
    {
        this._instructionContainer = instructionContainer;
    }
    
    public override bool Matches(ref ConvertContext ctx)
    {
        return AnyChildMatches(ref ctx);
    }

    protected override void MergeInto(ref ConvertContext ctx)
    {
        // Enter instructions run before children, so variables they set are visible to child
        // nodes.
        _instructionContainer.InvokeEnterInstructions(ref ctx);
        MergeChildConverters(ref ctx, true);
    }
}
