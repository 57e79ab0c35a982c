/*
 * Pairs a value converter with a target. Apply converts the raw XML text and writes the result to
 * the target through the same context, so any changes the converter makes to the context happen
 * before the write.
 */
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

namespace MeldaTro.Lib.Onvif.Metadata.ValueBindings;

public class ValueBinding : IValueBinding
{
    private readonly ITarget _target;
    private readonly IValueConverter _converter;

    public ValueBinding(ITarget target, IValueConverter converter)
    {
        _target = target;
        _converter = converter;
    }

    public void Apply(ref ConvertContext context, string rawValue)
    {
        var value = _converter.Convert(ref context, rawValue);
        _target.Set(ref context, value);
    }
}
