/*
 * Adapts incoming PTZ command parameter objects to protected hooks for a camera module. Each
 * public method unpacks the fields it needs, calls the matching hook and returns status PccOk. The
 * status does not depend on what the hook did. No exception is caught, so a hook that throws sends
 * the exception to the caller with no status returned. Subclasses must implement the abstract
 * movement, preset and tour hooks. The HTTP, day/night and area-zoom hooks do nothing unless
 * overridden. The module reports IPTZModule as its interface type.
 */
using PluginLoader;
using PluginLoader.Enums;
using PluginLoader.Modules;
using MeldaTro.Api.Interfaces;

namespace MeldaTro.Sdk.Modules;

public abstract class PTZModuleBase : PluginModuleBase, IPTZModule
{
    /// <summary>
    /// Speed values arrive unchanged from the parameter object; no range or sign check happens in
    /// this class.
    /// </summary>
    protected abstract void OnPan(int speed);
    protected abstract void OnTilt(int speed);
    protected abstract void ZoomInOut(int speed);
    protected abstract void FocusNearFar(int speed);
    protected abstract void IrisOpenClose(int speed);
    protected abstract void HomePos();
    /// <summary>
    /// specialKey is null when the command did not set one.
    /// </summary>
    protected abstract void SpecialFunctions(FunctionKeyType keyType, bool state, int? specialKey);
    protected abstract void OnPrePosCallUp(int position);
    protected abstract void OnPrePosSave(int position);
    protected abstract void OnPrePosClear(int position);
    protected abstract void OnDefaultPosCallUp();
    protected abstract void OnDefaultPosSave();
    protected abstract void OnDefaultPosClear();
    /// <summary>
    /// tourName is null when the command did not set one.
    /// </summary>
    protected abstract void OnCameraTourStart(int tourID, string? tourName);
    protected abstract void OnCameraTourStop();

    public PluginCommandReturnValue OnHttpCommand(OnHTTPCommandParams param)
    {
        // The body is Base64-decoded before the hook runs. Invalid Base64 throws FormatException
        // and a null body throws ArgumentNullException, so no status is returned in either case.
        OnHttpCommand(param.Path, param.Method, Convert.FromBase64String(param.Body), param.Options);
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    /// <summary>
    /// The default ignores the request; the public method still reports PccOk.
    /// </summary>
    protected virtual void OnHttpCommand(string path, RequestMethod method, byte[] body, string options)
    {
    }

    public PluginCommandReturnValue OnDayNightMode(OnDayNightModeParams param)
    {
        OnDayNightMode(param.Mode);
        return new()
            { Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk };
    }

    protected virtual void OnDayNightMode(DayNightMode mode)
    {
    }

    public PluginCommandReturnValue OnCameraAreaZoom(OnCameraAreaZoomParams param)
    {
        // All seven values pass through unchanged; x and y are not scaled against width or height
        // here.
        OnCameraAreaZoom(param.X, param.Y, param.ZoomDirection, param.RectangleWidth, param.RectangleHeight, param.Width,
            param.Height);
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    protected virtual void OnCameraAreaZoom(float x, float y, ZoomDirection direction, int rectangleWidth, int rectangleHeight, int width, int height)
    {
    }

    /// <summary>
    /// This public method and the abstract OnPan(int) share a name and are told apart by parameter
    /// type.
    /// </summary>
    public PluginCommandReturnValue OnPan(OnPanParams param)
    {
        OnPan(param.Speed);
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    public PluginCommandReturnValue OnTilt(OnTiltParams param)
    {
        OnTilt(param.Speed);
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    public PluginCommandReturnValue ZoomInOut(OnZoomInOutParams param)
    {
        ZoomInOut(param.Speed);
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    public PluginCommandReturnValue FocusNearFar(OnFocusNearFarParams param)
    {
        FocusNearFar(param.Speed);
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    public PluginCommandReturnValue IrisOpenClose(OnIrisOpenCloseParams param)
    {
        IrisOpenClose(param.Speed);
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    /// <summary>
    /// The parameter object is not read; any home-position command calls the hook the same way.
    /// </summary>
    public PluginCommandReturnValue HomePos(OnHomePosParams param)
    {
        HomePos();
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    public PluginCommandReturnValue SpecialFunctions(OnSpecialFunctionsParams param)
    {
        // HasSpecialKey is checked so an unset key reaches the hook as null, not as the field's
        // default value.
        SpecialFunctions(param.KeyType, param.State, param.HasSpecialKey ? param.SpecialKey : null);
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    public PluginCommandReturnValue OnPrePosCallUp(OnPrePosCallUpParams param)
    {
        OnPrePosCallUp(param.Position);
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    public PluginCommandReturnValue OnPrePosSave(OnPrePosSaveParams param)
    {
        OnPrePosSave(param.Position);
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    public PluginCommandReturnValue OnPrePosClear(OnPrePosClearParams param)
    {
        OnPrePosClear(param.Position);
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    /// <summary>
    /// The default-position commands, like HomePos, ignore their parameter objects.
    /// </summary>
    public PluginCommandReturnValue OnDefaultPosCallUp(OnDefaultPosCallUpParams param)
    {
        OnDefaultPosCallUp();
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    public PluginCommandReturnValue OnDefaultPosSave(OnDefaultPosSaveParams param)
    {
        OnDefaultPosSave();
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    public PluginCommandReturnValue OnDefaultPosClear(OnDefaultPosClearParams param)
    {
        OnDefaultPosClear();
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    public PluginCommandReturnValue OnCameraTourStart(OnCameraTourStartParams param)
    {
        // HasTourName decides between the name and null; TourID is passed unchanged.
        OnCameraTourStart(param.TourID, param.HasTourName ? param.TourName : null);
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    public PluginCommandReturnValue OnCameraTourStop(OnCameraTourStopParams param)
    {
        OnCameraTourStop();
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.PccOk
        };
    }

    /// <summary>
    /// Reports IPTZModule as the interface this module provides.
    /// </summary>
    public override Type GetModuleInterfaceType()
    {
        return typeof(IPTZModule);
    }
}
