/*
 * Adds the raw video source token to the event-state key even when no map is available. It then
 * resolves the token to a module id through the "OnvifVideoSourceMap" variable, giving Guid.Empty
 * when the variable is missing or of the wrong type.
 */
using System;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;
using MeldaTro.Lib.Onvif.Metadata.ContextVariables;

namespace MeldaTro.Lib.Onvif.Metadata.ValueConverters;

public class OnvifVideoSourceConverter : IValueConverter
{
    public static readonly OnvifVideoSourceConverter Instance = new ();
    public const string OnvifVideoSourceMap = nameof(OnvifVideoSourceMap);
    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        ctx.EventStateCache.AppendToKey(rawValue);
        if (!ctx.Variables.TryGetValue(OnvifVideoSourceMap, out var o) || o is not IOnvifVideoSourceMap map) return Guid.Empty;
        return map.GetVideoSourceModuleId(rawValue);
    }
    
    
}
