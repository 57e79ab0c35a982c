/*
 * Resolves an ONVIF video source string to a module Guid.
 */
using System;

namespace MeldaTro.Lib.Onvif.Metadata.ValueConverters;

public interface IOnvifVideoSourceMap
{
    Guid GetVideoSourceModuleId(string onvifVideoSource);
}
