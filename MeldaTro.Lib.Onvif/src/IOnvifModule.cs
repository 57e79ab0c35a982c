/*
 * Adds a shared runtime-data slot to the module contract, with callbacks for when that data is
 * ready and after settings change.
 */
using MeldaTro.Api.Interfaces;
using MeldaTro.Sdk;

namespace MeldaTro.Lib.Onvif
{
    public partial interface IOnvifModule
    {
        OnvifRuntimeData RuntimeData { get; set; }

        void OnRuntimeDataReady();
        void OnAfterSettingsChanged();
    }
}
