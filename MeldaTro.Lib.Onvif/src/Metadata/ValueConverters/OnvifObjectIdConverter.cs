/*
 * Resolves an ONVIF object id to a Guid through the "OnvifObjectIdMap" variable. It returns
 * Guid.Empty when that variable is missing or is not an IOnvifObjectIdMap.
 */
using System;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;
using MeldaTro.Lib.Onvif.Metadata.ContextVariables;

namespace MeldaTro.Lib.Onvif.Metadata.ValueConverters;

public class OnvifObjectIdConverter : IValueConverter
{
    public static readonly OnvifObjectIdConverter Instance = new ();
    public const string OnvifObjectIdMap = nameof(OnvifObjectIdMap);
    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        if (!ctx.Variables.TryGetValue(OnvifObjectIdMap, out var o) || o is not IOnvifObjectIdMap map) return Guid.Empty;
        // Called only when the map is present, for its effect on the context; its return value is
        // discarded.
        EventSourceConverter.Instance.Convert(ref ctx, rawValue);
        return map.GetObjectIdByOnvifId(rawValue);
    }
    
    
}
