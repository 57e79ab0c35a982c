namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Nodes;

/// <summary>
/// A <see cref="Template"/> with a selector key, stored in a <see cref="LookupNode"/>'s dict.
/// </summary>
public class KeyedTemplate : Template, IKeyedTemplate
{
    public KeyedTemplate(string key, InstructionContainer instructionContainer)
        : base(instructionContainer)
    {
        // Used as the selector compared against the variable value in a LookupNode; it must equal
        // that value's type and equality, not only its string form.
        Key = key;
    }

    public object Key { get; }
}
