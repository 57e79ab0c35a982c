/*
 * Holds a dialect and a topic and joins them into one key.
 */
namespace MeldaTro.Lib.Onvif.Metadata.ContextVariables;

public class OnvifTopicVariable
{
    /// <summary>
    /// Dialect "x" and Topic "a/b" give "[x]a/b"; with both left empty the key is "[]".
    /// </summary>
    public string Key => "[" + Dialect + "]" + Topic;

    public override string ToString()
    {
        return Key;
    }

    public string Dialect { get; set; } = "";
    public string Topic { get; set; } = "";
}
