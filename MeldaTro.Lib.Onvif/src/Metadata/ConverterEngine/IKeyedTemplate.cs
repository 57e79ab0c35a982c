/*
 * Template with a lookup key; LookupNode picks one by Key and applies it.
 */
namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

public interface IKeyedTemplate
{
    object Key { get; }
    
    void Apply(ref ConvertContext ctx);
}
