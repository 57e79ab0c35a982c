/*
 * Runs its container's enter instructions before merging its child converters, and matches when
 * any child matches.
 */
namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Nodes;

public class Template(InstructionContainer instructionContainer) : ConverterNode
{
    public override bool Matches(ref ConvertContext ctx)
    {
        return AnyChildMatches(ref ctx);
    }

    protected override void MergeInto(ref ConvertContext ctx)
    {
        instructionContainer.InvokeEnterInstructions(ref ctx);

        MergeChildConverters(ref ctx, upToMe: true);
    }
}
