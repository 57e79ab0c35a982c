/*
 * Callback for an unmatched element; it gets the context by ref.
 */
namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

public interface IUnmatchedElementHandler
{
    void HandleUnmatchedElement(ref ConvertContext ctx);
}
