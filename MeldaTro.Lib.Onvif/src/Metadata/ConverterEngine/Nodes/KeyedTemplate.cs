/*
 * A Template carrying a fixed string key so LookupNode can select it.
 */
namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Nodes;

public class KeyedTemplate(string key, InstructionContainer instructionContainer)
    : Template(instructionContainer), IKeyedTemplate
{
    public object Key { get; } = key;
}
