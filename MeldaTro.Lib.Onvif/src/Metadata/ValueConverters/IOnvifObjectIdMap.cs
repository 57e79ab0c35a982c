/*
 * Resolves an ONVIF object id string to a Guid.
 */
using System;

namespace MeldaTro.Lib.Onvif.Metadata.ValueConverters;

public interface IOnvifObjectIdMap
{
    Guid GetObjectIdByOnvifId(string onvifId);
}
