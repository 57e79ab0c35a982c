/*
 * Turns camera-control requests into plugin commands by switching on a string action name
 * (ActionString) or a numeric action code (GngAction), and passing the extracted values to
 * CameraControlActionMapping. There are three request families: movement and lens, presets, and
 * function keys. Each family has one ActionString method and one obsolete GngAction method, and
 * the compiler picks between them by the type of the third argument. No state is kept between
 * calls: the plugin settings pass through unchanged, and only ModuleId is read from the remote
 * module. Every method ends in a shared null return, which is reached for an unhandled action or
 * for a required value of the wrong type.
 */
using ALVEZO.Gng;
using ALVEZO.Gng.Actions;
using ALVEZO.Gng.PLC;
using GrpcSelroLixMapper.Helper;
using PluginLoader;
using PluginLoader.Enums;
using static MeldaTro.Gateway.ActionStringParser;

namespace GrpcSelroLixMapper.Mapping
{
    /// <summary>
    /// Holds no fields, so no call depends on an earlier one or on call order. Each method is a
    /// single switch that makes at most one mapping call.
    /// </summary>
    internal static class CameraControlActionAnalyzer
    {
        // ================= GNG ACTIONS ACTION ANALYZER==============================
        internal static PluginCommandWrapper? AnalyseAndMapPTZFIAction(PluginMapperSettings pluginSettings, ModuleSettings remoteModule, ActionString actionString)
        {
            
            // Switches on the exact action name. A C# string switch compares ordinally, so a
            // differently cased name such as panleft reaches the null at the end. Each case either
            // returns the mapped command or uses break when a required property has the wrong
            // type, which also ends at that null.
            switch (actionString.Name)
            {
                // ---- MAPPING ACTION PARAMETER  HTTP COMMAND================
                case "IPCameraRawCommand":
                    {
                        // URL and POST are read through the indexer with no ContainsKey check,
                        // unlike the optional keys in CameraRAWOutput, so their presence is
                        // assumed. A present value that is null or not a string fails the pattern
                        // and breaks to null.
                        if (actionString.Properties["URL"] is not string url) break;
                        if (actionString.Properties["POST"] is not string body) break;
                        // The HTTP method is fixed to POST here, and the body comes from the
                        // property named POST. The Ex variant below lets the request pick the
                        // method.
                        return CameraControlActionMapping.MapHttpCommandAction(pluginSettings, remoteModule.ModuleId, url, "POST", body);
                    }

                // ---- MAPPING ACTION PARAMETER  HTTP COMMAND================
                case "IPCameraRawCommandEx":
                    {
                        // All three properties are required strings. The method string is passed
                        // on as given, with no check of its spelling or case.
                        if (actionString.Properties["URL"] is not string url) break;
                        if (actionString.Properties["HTTPRequestMethod"] is not string httpMethod) break;
                        if (actionString.Properties["HTTPMessageBody"] is not string body) break;
                        return CameraControlActionMapping.MapHttpCommandAction(pluginSettings, remoteModule.ModuleId, url, httpMethod, body);
                    }
                // ---- MAPPING ACTION PARAMETER  GetCameraRawHTTPRequest================
                case "CameraRAWOutput":
                    {
                        // Only Output is required; the method and body fall back to GET and an
                        // empty string.
                        if (actionString.Properties["Output"] is not string path) break;
                        var httpMethod = "GET";
                        var body = "";
                        // ContainsKey guards the indexer, and the as/?? pair also restores the
                        // default when the key exists but holds null or a non-string. For example,
                        // HTTPRequestMethod = 5 gives null from "as string", so httpMethod stays
                        // GET.
                        if (actionString.Properties.ContainsKey("HTTPRequestMethod")) { httpMethod = actionString.Properties["HTTPRequestMethod"] as string ?? "GET"; }
                        // The body follows the same rule: a missing, null or non-string
                        // HTTPMessageBody leaves it as the empty string.
                        if (actionString.Properties.ContainsKey("HTTPMessageBody")) { body = actionString.Properties["HTTPMessageBody"] as string ?? ""; }

                        // Unlike the raw command cases, this goes to MapCameraRawOutput, with the
                        // Output value passed as the path argument.
                        return CameraControlActionMapping.MapCameraRawOutput(pluginSettings, remoteModule.ModuleId, path, httpMethod, body);
                    }
                // ---- MAPPING ACTION PARAMETER -PT CONTROL-  ================

                case "PanLeft":
                    {
                        // Speed must be a boxed int. A value boxed as long, short or double fails
                        // the type pattern even when it would fit, and the action maps to null.
                        if (actionString.Properties["Speed"] is not int speed) break;
                        // Left is expressed as a negative pan speed: Speed 40 becomes -40, while
                        // PanRight below sends +40. The sign of the argument carries the direction
                        // into MapPanAction.
                        return CameraControlActionMapping.MapPanAction(pluginSettings, remoteModule.ModuleId, speed * -1);
                    }
                case "PanRight":
                    {
                        if (actionString.Properties["Speed"] is not int speed) break;
                        return CameraControlActionMapping.MapPanAction(pluginSettings, remoteModule.ModuleId, speed);
                    }
                // Stop reads no property and sends speed 0 on the pan channel, so no type check in
                // this method can turn it into null.
                case "PanStop": return CameraControlActionMapping.MapPanAction(pluginSettings, remoteModule.ModuleId, 0);

                case "TiltUp":
                    {
                        if (actionString.Properties["Speed"] is not int speed) break;
                        // TiltUp negates the speed, so Speed 25 reaches MapTiltAction as -25;
                        // TiltDown below passes +25.
                        return CameraControlActionMapping.MapTiltAction(pluginSettings, remoteModule.ModuleId, speed * -1);
                    }
                case "TiltDown":
                    {
                        if (actionString.Properties["Speed"] is not int speed) break;
                        return CameraControlActionMapping.MapTiltAction(pluginSettings, remoteModule.ModuleId, speed);
                    }
                // Tilt stop uses the same zero-speed rule as PanStop and reads no property.
                case "TiltStop": return CameraControlActionMapping.MapTiltAction(pluginSettings, remoteModule.ModuleId, 0);

                case "ZoomIn":
                    {
                        if (actionString.Properties["Speed"] is not int speed) break;
                        // ZoomIn sends the negated speed and ZoomOut the unchanged one, so Speed
                        // 10 becomes -10 or +10.
                        return CameraControlActionMapping.MapZoomInOutAction(pluginSettings, remoteModule.ModuleId, speed * -1);
                    }
                case "ZoomOut":
                    {
                        if (actionString.Properties["Speed"] is not int speed) break;
                        return CameraControlActionMapping.MapZoomInOutAction(pluginSettings, remoteModule.ModuleId, speed);
                    }
                case "ZoomStop": return CameraControlActionMapping.MapZoomInOutAction(pluginSettings, remoteModule.ModuleId, 0);
                // Area zoom needs seven values. X and Y may be of any type Convert.ToSingle
                // accepts, while the other five must be boxed ints.
                case "CameraAreaZoom":
                    {
                        // TryGetValue keeps a missing X or Y away from the indexer. If either is
                        // absent, the block is skipped and the break below yields null.
                        if (actionString.Properties.TryGetValue("X", out object? xObj) &&
                            actionString.Properties.TryGetValue("Y", out object? yObj))
                        {
                            // These five values are read through the indexer with no presence
                            // check. Any non-int value, including a long or a double, breaks to
                            // null before X and Y are converted.
                            if (actionString.Properties["ZoomDirection"] is not int zoomDirection) break;
                            if (actionString.Properties["RectangleWidth"] is not int RectangleWidth) break;
                            if (actionString.Properties["RectangleHeight"] is not int RectangleHeight) break;
                            if (actionString.Properties["Width"] is not int Width) break;
                            if (actionString.Properties["Height"] is not int Height) break;
                            // Convert.ToSingle widens whatever numeric type arrived: a double 0.25
                            // becomes 0.25f and an int 320 becomes 320f. A null object converts to
                            // 0, and a string that does not parse as a number throws
                            // FormatException out of this method instead of giving null.
                            var x = Convert.ToSingle(xObj);
                            var y = Convert.ToSingle(yObj);

                            // Arguments go in the order X, Y, direction, rectangle width and
                            // height, then Width and Height. All five ints share one type, so
                            // swapping two of them compiles and silently changes the zoom area.
                            return CameraControlActionMapping.MapCameraAreaZoom(pluginSettings, remoteModule.ModuleId, x, y, zoomDirection, RectangleWidth, RectangleHeight, Width, Height);
                        }
                        // Reached only when X or Y is missing; it leaves the switch for the final
                        // null.
                        break;
                    }
                // --- FOCUS -------------
                case "FocusFar":
                    {
                        if (actionString.Properties["Speed"] is not int speed) break;
                        // FocusFar negates the speed: Speed 30 reaches MapFocusNearFarAction as
                        // -30, while FocusNear passes +30.
                        return CameraControlActionMapping.MapFocusNearFarAction(pluginSettings, remoteModule.ModuleId, speed * -1);
                    }
                case "FocusNear":
                    {
                        if (actionString.Properties["Speed"] is not int speed) break;
                        return CameraControlActionMapping.MapFocusNearFarAction(pluginSettings, remoteModule.ModuleId, speed);
                    }
                case "FocusStop": return CameraControlActionMapping.MapFocusNearFarAction(pluginSettings, remoteModule.ModuleId, 0);

                // --- IRIS -------------
                case "IrisOpen": return CameraControlActionMapping.MapIrisOpenCloseAction(pluginSettings, remoteModule.ModuleId, -255);
                // Iris movement reads no Speed property. Open and close send a fixed magnitude of
                // 255 with opposite signs, open as -255 and close as +255, and stop sends 0.
                case "IrisClose": return CameraControlActionMapping.MapIrisOpenCloseAction(pluginSettings, remoteModule.ModuleId, 255);
                case "IrisStop": return CameraControlActionMapping.MapIrisOpenCloseAction(pluginSettings, remoteModule.ModuleId, 0);

                //-------- Day/NightMode --------
                case "CameraDayNightMode":
                    {
                        // Mode must be a boxed int and is passed on unchanged; its allowed values
                        // are not checked here.
                        if (actionString.Properties["Mode"] is not int mode) break;
                        return CameraControlActionMapping.MapDayNightMode(pluginSettings, remoteModule.ModuleId, mode);
                    }
            }

            // Shared exit for unknown names and for every case that broke on a mistyped or missing
            // value. A null result therefore does not tell the caller which of these happened.
            return null;
        }

        // ================= SELROLIX/GNG ACTION ANALYZER==============================

        [Obsolete("Use the MeldaTro.Gateway.ActionString evaluation instead")]
        internal static PluginCommandWrapper? AnalyseAndMapPTZFIAction(PluginMapperSettings pluginSettings, ModuleSettings remoteModule, GngAction action)
        {
            // Dispatches on the numeric action code of a GngAction. It covers pan, tilt, zoom,
            // focus and iris, but not the HTTP, area-zoom or day/night actions; only the
            // ActionString overload maps those.
            switch (action.ActionCode)
            {
                // ---- MAPPING GNG ACTION PARAMETER -PT CONTROL-  ================
                case ActionCode.Code.CameraTurnLeft:
                    {
                        // The parameter is looked up by name through the indexer with no presence
                        // check; only its type tag is tested before the value is read.
                        var parameter = action.Parameters["Speed"];
                        // Any parameter type other than Numeric32Bit breaks to null instead of
                        // being converted, so a speed carried as another numeric type is rejected.
                        if (parameter.ParameterType != ParameterType.Numeric32Bit) break;
                        // CameraTurnLeft negates the value, so 40 becomes -40, while
                        // CameraTurnRight passes 40 unchanged.
                        return CameraControlActionMapping.MapPanAction(pluginSettings, remoteModule.ModuleId, parameter.AsNumeric32Bit() * -1);
                    }

                case ActionCode.Code.CameraTurnRight:
                    {
                        var parameter = action.Parameters["Speed"];
                        if (parameter.ParameterType != ParameterType.Numeric32Bit) break;
                        return CameraControlActionMapping.MapPanAction(pluginSettings, remoteModule.ModuleId, parameter.AsNumeric32Bit());
                    }

                // Turn stop sends pan speed 0 without reading any parameter.
                case ActionCode.Code.CameraTurnStop: return CameraControlActionMapping.MapPanAction(pluginSettings, remoteModule.ModuleId, 0);

                case ActionCode.Code.CameraTiltDown:
                    {
                        var parameter = action.Parameters["Speed"];
                        if (parameter.ParameterType != ParameterType.Numeric32Bit) break;
                        // Here CameraTiltDown is the negated direction: a speed of 25 reaches
                        // MapTiltAction as -25, and CameraTiltUp below passes +25.
                        return CameraControlActionMapping.MapTiltAction(pluginSettings, remoteModule.ModuleId, parameter.AsNumeric32Bit() * -1);
                    }

                case ActionCode.Code.CameraTiltUp:
                    {
                        var parameter = action.Parameters["Speed"];
                        if (parameter.ParameterType != ParameterType.Numeric32Bit) break;
                        return CameraControlActionMapping.MapTiltAction(pluginSettings, remoteModule.ModuleId, parameter.AsNumeric32Bit());
                    }

                // Tilt stop sends 0 and reads no parameter.
                case ActionCode.Code.CameraTiltStop:
                    return CameraControlActionMapping.MapTiltAction(pluginSettings, remoteModule.ModuleId, 0);

                case ActionCode.Code.CameraZoomTele:
                    {
                        var parameter = action.Parameters["Speed"];
                        if (parameter.ParameterType != ParameterType.Numeric32Bit) break;
                        // CameraZoomTele negates the speed and CameraZoomWide passes it unchanged,
                        // so 10 becomes -10 or +10.
                        return CameraControlActionMapping.MapZoomInOutAction(pluginSettings, remoteModule.ModuleId, parameter.AsNumeric32Bit() * -1);
                    }

                case ActionCode.Code.CameraZoomWide:
                    {
                        var parameter = action.Parameters["Speed"];
                        if (parameter.ParameterType != ParameterType.Numeric32Bit) break;
                        return CameraControlActionMapping.MapZoomInOutAction(pluginSettings, remoteModule.ModuleId, parameter.AsNumeric32Bit());
                    }

                case ActionCode.Code.CameraZoomStop:
                    return CameraControlActionMapping.MapZoomInOutAction(pluginSettings, remoteModule.ModuleId, 0);

                case ActionCode.Code.CameraFocusNear:
                    {
                        var parameter = action.Parameters["Speed"];
                        if (parameter.ParameterType != ParameterType.Numeric32Bit) break;
                        // CameraFocusNear is negated here: 30 becomes -30, and CameraFocusFar
                        // below passes +30.
                        return CameraControlActionMapping.MapFocusNearFarAction(pluginSettings, remoteModule.ModuleId, parameter.AsNumeric32Bit() * -1);
                    }

                case ActionCode.Code.CameraFocusFar:
                    {
                        var parameter = action.Parameters["Speed"];
                        if (parameter.ParameterType != ParameterType.Numeric32Bit) break;
                        return CameraControlActionMapping.MapFocusNearFarAction(pluginSettings, remoteModule.ModuleId, parameter.AsNumeric32Bit());
                    }

                // Focus stop comes from the CameraFocusOff code and sends speed 0.
                case ActionCode.Code.CameraFocusOff:
                    return CameraControlActionMapping.MapFocusNearFarAction(pluginSettings, remoteModule.ModuleId, 0);

                // The iris codes use the same fixed -255, +255 and 0 values as the ActionString
                // overload and read no parameters.
                case ActionCode.Code.CameraIrisOpen:
                    return CameraControlActionMapping.MapIrisOpenCloseAction(pluginSettings, remoteModule.ModuleId, -255);

                case ActionCode.Code.CameraIrisClose:
                    return CameraControlActionMapping.MapIrisOpenCloseAction(pluginSettings, remoteModule.ModuleId, 255);

                case ActionCode.Code.CameraIrisStop:
                    return CameraControlActionMapping.MapIrisOpenCloseAction(pluginSettings, remoteModule.ModuleId, 0);
            }

            // Codes outside these cases return null, including codes that the preset and
            // function-key analyzers handle.
            return null;
        }

        // ------ PRESET/PRE-POSITION ---    
        internal static PluginCommandWrapper? AnalyseAndMapPresetAction(PluginMapperSettings pluginSettings, ModuleSettings remoteModule, ActionString actionString)
        {
            // Maps preset actions by name. The three numbered forms need an int Position; the
            // three default forms need no properties.
            switch (actionString.Name)
            {
                // ---- MAPPING ACTION PARAMETER -PRE POSITION/PRESET  ================
                case "PrePosCallUp":
                    {
                        // Position is read through the indexer and must be a boxed int. It is
                        // passed on unchanged, so no range check on the preset number happens
                        // here.
                        if (actionString.Properties["Position"] is not int position) break;
                        return CameraControlActionMapping.MapPrePosCallUpAction(pluginSettings, remoteModule.ModuleId, position);
                    }
                case "PrePosSave":
                    {
                        if (actionString.Properties["Position"] is not int position) break;
                        return CameraControlActionMapping.MapPrePosSaveAction(pluginSettings, remoteModule.ModuleId, position);
                    }
                case "PrePosClear":
                    {
                        if (actionString.Properties["Position"] is not int position) break;
                        return CameraControlActionMapping.MapPrePosClearAction(pluginSettings, remoteModule.ModuleId, position);
                    }
                // Default-position actions carry no index, so they cannot fail a type check in
                // this method.
                case "DefaultPosCallUp":
                    return CameraControlActionMapping.MapDefaultPosCallUpAction(pluginSettings, remoteModule.ModuleId);
                case "DefaultPosSave":
                    return CameraControlActionMapping.MapDefaultPosSaveAction(pluginSettings, remoteModule.ModuleId);
                case "DefaultPosClear":
                    return CameraControlActionMapping.MapDefaultPosClearAction(pluginSettings, remoteModule.ModuleId);

            }
            // Any other name, or a mistyped Position, ends here as null.
            return null;
        }

        // ------ PRESET/PRE-POSITION ---    
        [Obsolete("Use the MeldaTro.Gateway.ActionString evaluation instead")]
        internal static PluginCommandWrapper? AnalyseAndMapPresetAction(PluginMapperSettings pluginSettings, ModuleSettings remoteModule, GngAction action)
        {
            // Maps preset action codes to the same six mapping methods as the ActionString
            // overload.
            switch (action.ActionCode)
            {
                // ---- MAPPING GNG ACTION PARAMETER -PRE POSITION/PRESET  ================
                case ActionCode.Code.CameraPrePosCallUp:
                    {
                        // The Position parameter must carry the Numeric32Bit type tag; otherwise
                        // the case breaks and the method returns null.
                        GngAction.TParameter parameter = action.Parameters["Position"];
                        if (parameter.ParameterType != ParameterType.Numeric32Bit) break;
                        return CameraControlActionMapping.MapPrePosCallUpAction(pluginSettings, remoteModule.ModuleId, parameter.AsNumeric32Bit());
                    }

                case ActionCode.Code.CameraPrePosSave:
                    {
                        GngAction.TParameter parameter = action.Parameters["Position"];
                        if (parameter.ParameterType != ParameterType.Numeric32Bit) break;
                        return CameraControlActionMapping.MapPrePosSaveAction(pluginSettings, remoteModule.ModuleId, parameter.AsNumeric32Bit());
                    }

                case ActionCode.Code.CameraPrePosClear:
                    {
                        GngAction.TParameter parameter = action.Parameters["Position"];
                        if (parameter.ParameterType != ParameterType.Numeric32Bit) break;
                        return CameraControlActionMapping.MapPrePosClearAction(pluginSettings, remoteModule.ModuleId, parameter.AsNumeric32Bit());
                    }

                case ActionCode.Code.CameraDefaultPosCallUp:
                    return CameraControlActionMapping.MapDefaultPosCallUpAction(pluginSettings, remoteModule.ModuleId);

                case ActionCode.Code.CameraDefaultPosSave:
                    return CameraControlActionMapping.MapDefaultPosSaveAction(pluginSettings, remoteModule.ModuleId);

                case ActionCode.Code.CameraDefaultPosClear:
                    return CameraControlActionMapping.MapDefaultPosClearAction(pluginSettings, remoteModule.ModuleId);

            }

            return null;
        }

        /// <summary>
        /// Maps on/off function-key names to a key type, an on/off flag and a trailing int. Each
        /// On/Off pair shares one key type and differs only in the flag, so CameraOff is sent as
        /// key type CameraOn with false.
        /// </summary>
        internal static PluginCommandWrapper? AnalyseAndMapFunctionKeyAction(PluginMapperSettings pluginSettings, ModuleSettings remoteModule, ActionString actionString)
        {
            switch (actionString.Name)
            {
                // None of these cases read properties, so every listed name reaches the mapping
                // call.
                case "CameraOn": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraOn, true, -1);
                case "CameraOff": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraOn, false, -1);

                case "CameraLightOn": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraLight, true, -1);
                case "CameraLightOff": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraLight, false, -1);

                case "CameraWashOn": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraWash, true, -1);
                case "CameraWashOff": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraWash, false, -1);

                case "CameraPumpOn": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraPump, true, -1);
                case "CameraPumpOff": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraPump, false, -1);

                case "CameraTextOn": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraText, true, -1);
                case "CameraTextOff": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraText, false, -1);

                case "AutoFocusOn": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.AutoFocus, true, -1);
                case "AutoFocusOff": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.AutoFocus, false, -1);

                case "CameraManualIrisOn": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraManualIris, true, -1);
                case "CameraManualIrisOff": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraManualIris, false, -1);

                // The four special-function letters share the CameraSpecFunc key type and are told
                // apart by the last argument: U as 0, V as 1, X as 2 and Y as 3. Every other key
                // passes -1 there.
                case "CameraSpecFuncUOn": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraSpecFunc, true, 0);
                case "CameraSpecFuncUOff": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraSpecFunc, false, 0);
                case "CameraSpecFuncVOn": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraSpecFunc, true, 1);
                case "CameraSpecFuncVOff": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraSpecFunc, false, 1);
                case "CameraSpecFuncXOn": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraSpecFunc, true, 2);
                case "CameraSpecFuncXOff": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraSpecFunc, false, 2);
                case "CameraSpecFuncYOn": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraSpecFunc, true, 3);
                case "CameraSpecFuncYOff": return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraSpecFunc, false, 3);
            }
            // Names outside this list return null, including motion and preset names.
            return null;
        }

        /// <summary>
        /// Maps function-key action codes. Every code here produces the same key type, flag and
        /// trailing int as the same-named case in the ActionString overload.
        /// </summary>
        [Obsolete("Use the MeldaTro.Gateway.ActionString evaluation instead")]
        internal static PluginCommandWrapper? AnalyseAndMapFunctionKeyAction(PluginMapperSettings pluginSettings, ModuleSettings remoteModule, GngAction action)
        {
            switch (action.ActionCode)
            {
                // These codes read no parameters, so each listed code always reaches the mapping
                // call.
                case ActionCode.Code.CameraOn: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraOn, true, -1);
                case ActionCode.Code.CameraOff: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraOn, false, -1);

                case ActionCode.Code.CameraLightOn: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraLight, true, -1);
                case ActionCode.Code.CameraLightOff: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraLight, false, -1);

                case ActionCode.Code.CameraWashOn: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraWash, true, -1);
                case ActionCode.Code.CameraWashOff: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraWash, false, -1);

                case ActionCode.Code.CameraPumpOn: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraPump, true, -1);
                case ActionCode.Code.CameraPumpOff: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraPump, false, -1);

                case ActionCode.Code.CameraTextOn: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraText, true, -1);
                case ActionCode.Code.CameraTextOff: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraText, false, -1);

                case ActionCode.Code.AutoFocusOn: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.AutoFocus, true, -1);
                case ActionCode.Code.AutoFocusOff: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.AutoFocus, false, -1);

                case ActionCode.Code.CameraManualIrisOn: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraManualIris, true, -1);
                case ActionCode.Code.CameraManualIrisOff: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraManualIris, false, -1);
                // As in the name-based overload, the special-function codes U, V, X and Y map to
                // 0, 1, 2 and 3 in the trailing argument.
                case ActionCode.Code.CameraSpecFuncUOn: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraSpecFunc, true, 0);
                case ActionCode.Code.CameraSpecFuncUOff: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraSpecFunc, false, 0);
                case ActionCode.Code.CameraSpecFuncVOn: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraSpecFunc, true, 1);
                case ActionCode.Code.CameraSpecFuncVOff: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraSpecFunc, false, 1);
                case ActionCode.Code.CameraSpecFuncXOn: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraSpecFunc, true, 2);
                case ActionCode.Code.CameraSpecFuncXOff: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraSpecFunc, false, 2);
                case ActionCode.Code.CameraSpecFuncYOn: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraSpecFunc, true, 3);
                case ActionCode.Code.CameraSpecFuncYOff: return CameraControlActionMapping.MapFunctionKeyAction(pluginSettings, remoteModule.ModuleId, FunctionKeyType.CameraSpecFunc, false, 3);
            }

            // Unlisted codes return null.
            return null;
        }
    }
}
