namespace MeldaTro.Lib.Onvif.Metadata;

/// <summary>
/// Checks if a specified element matches a certain condition.
/// </summary>
public interface IXmlPredicate
{
    /// <summary>
    /// Tests the reader's current position in the context.
    /// </summary>
    bool Matches(ref ConvertContext ctx);
}
