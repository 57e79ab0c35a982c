/*
 * Turns an incoming action into a plugin command for a camera PTZ module or a digital output
 * module, or returns null when the action is not handled. There are two overloads. The current one
 * reads an ActionString, whose name and property values are loosely typed, and the obsolete one
 * reads a GngAction, whose parameters carry a declared ParameterType. Both overloads share the
 * same two static code lists as membership gates. Each then resolves the channel's global number
 * to configured modules in PluginMapperSettings and dispatches by code to
 * CameraControlActionAnalyzer, CameraControlActionMapping or DigitalIOToGRPCMapping. Every failed
 * parse, type check or lookup ends in null, so callers must treat null as "not mapped".
 */
using ALVEZO.Gng.PLC;
using GrpcSelroLixMapper.Helper;
using static MeldaTro.Gateway.ActionStringParser;
using MediaChannel = MeldaTro.Gateway.ActionStringParser.MediaChannel;

namespace GrpcSelroLixMapper.Mapping
{
    internal static class ActionToGrpcMapping
    {
        /// <summary>
        /// Gate for the camera branch of both overloads: a code is handled as a camera action only
        /// if it is listed here and also has a case in the switch. A listed code without a case
        /// falls through to the digital check and ends as null. Membership is tested by a linear
        /// scan on each call.
        /// </summary>
        private static List<ActionCode.Code> _subscribedCameraControlActionList = new List<ActionCode.Code>()
        {
            ActionCode.Code.CodePlcRecordActionPanLeftStart,
            ActionCode.Code.CodePlcRecordActionPanRightStart,
            ActionCode.Code.CodePlcRecordActionTiltUpStart,
            ActionCode.Code.CodePlcRecordActionTiltDownStart,
            ActionCode.Code.CodePlcRecordActionZoomInStart,
            ActionCode.Code.CodePlcRecordActionZoomOutStart,
            ActionCode.Code.CodePlcRecordActionFocusNearStart,
            ActionCode.Code.CodePlcRecordActionFocusFarStart,
            ActionCode.Code.CodePlcRecordActionToggleIris,
            ActionCode.Code.CodePlcRecordActionIrisClose,
            ActionCode.Code.CodePlcRecordActionIrisOpen,
            ActionCode.Code.CodePlcRecordActionToggleLight,
            ActionCode.Code.CodePlcRecordActionToggleAUX,
            ActionCode.Code.CodePlcRecordActionToggleLock,
            ActionCode.Code.CodePlcRecordActionToggleWiper,
            ActionCode.Code.CodePlcRecordActionJumpToPreset,
            ActionCode.Code.CodePlcRecordActionTourStart,
            ActionCode.Code.CodePlcRecordActionTourStop,
            ActionCode.Code.CodePlcRecordActionGetCameraPosition,
            ActionCode.Code.CodePlcRecordActionMoveCameraTo,
            ActionCode.Code.CodePlcRecordActionSetRelativeIrisPosition,
            ActionCode.Code.CodeAnalysisMsgCameraPosition,
            ActionCode.Code.CodePlcRecordActionMoveCameraToTiltPos,
            ActionCode.Code.CodePlcRecordActionPanSmoothLeft,
            ActionCode.Code.CodePlcRecordActionPanSmoothRight,
            ActionCode.Code.CodePlcRecordActionTiltSmoothUp,
            ActionCode.Code.CodePlcRecordActionTiltSmoothDown,
            ActionCode.Code.CodePlcRecordActionFocusSmoothNear,
            ActionCode.Code.CodePlcRecordActionFocusSmoothFar,
            ActionCode.Code.CodePlcRecordActionTiltUpMax,
            ActionCode.Code.CodePlcRecordActionTiltDownMax,
            ActionCode.Code.CodePlcRecordActionSetFIWithDirectParameters,
            ActionCode.Code.CodePlcRecordActionSetFIWithDirectParameters2,
            ActionCode.Code.CodePlcRecordActionMoveFIWithDirectParameters,
            ActionCode.Code.CodePlcRecordActionMoveFIWithDirectParameters2,
            ActionCode.Code.CodePlcRecordActionEnterBackLightCompensation,
            ActionCode.Code.CodePlcRecordActionLeaveBackLightCompensation,
            ActionCode.Code.CodePlcRecordActionMoveCameraToXY,
            ActionCode.Code.CodePlcRecordActionZoomAtXY,
            ActionCode.Code.CodePlcRecordActionPanTiltAtXY,
            ActionCode.Code.CodePlcRecordActionPanTiltZoomAtXY,
            ActionCode.Code.CodePlcRecordActionPanAtPix,
            ActionCode.Code.CodePlcRecordActionTiltAtPix,
            ActionCode.Code.CodePlcRecordActionZoomAtPix,
            ActionCode.Code.CodePlcRecordActionPanTiltZoomAtPix,
            ActionCode.Code.CodePlcRecordActionStop,
            ActionCode.Code.CodePlcRecordActionJoystickChange,
            ActionCode.Code.CodeAnalysisMsgTimeDelayLimitExceeded,
            ActionCode.Code.CodePlcRecordActionSetFIFlags,
            ActionCode.Code.CodePlcRecordActionCameraApiArbitrary,
        };

        /// <summary>
        /// Gate for the digital output branch, which only ever handles SetOutput.
        /// </summary>
        private static List<ActionCode.Code> _subscribedDigitalContactsActionList = new List<ActionCode.Code>()
        {
            ActionCode.Code.CodePlcRecordActionSetOutput
        };

        /// <summary>
        /// Parses the action name into a code, then tries the camera branch and after it the
        /// digital branch. Each branch needs its channel property to be a MediaChannel, and the
        /// lookups that follow must find matching modules. No exception path is introduced here for
        /// bad input: unknown names, wrong property types and missing modules all yield null.
        /// </summary>
        internal static PluginLoader.PluginCommandWrapper? AnalyseAndMapAction(PluginMapperSettings pluginSettings, ActionString action)
        {
            // TryParse also accepts numeric strings and returns true for numbers that have no
            // named member. Such values are then stopped by the list checks below.
            if(!Enum.TryParse<ActionCode.Code>(action.Name, out var actionCode))
            {
                return null;
            }

            if (_subscribedCameraControlActionList.Any(x => x == actionCode))
            {
                // The type pattern fails on null as well as on any other type, so a missing or
                // mistyped camera value returns null.
                if (action.Properties["Camera"] is not MediaChannel mediaChannel) { return null; }

                // An image module must exist for the channel even though only the PTZ module is
                // passed on. A camera with a PTZ module but no image module is therefore rejected.
                if (pluginSettings.FindImageModuleByGlobalNumber(mediaChannel.GlobalNo) == null) { return null; }
                var ptzModule = pluginSettings.FindPTZModuleByGlobalNumber(mediaChannel.GlobalNo);
                if (ptzModule == null) { return null; }

                // Every code in the camera list has a case here, so the default branch is not
                // reached for listed codes. A code added to the list without a case falls through
                // and returns null.
                switch (actionCode)
                {
                    // Continuous movement, toggles, iris, stop, joystick and arbitrary API codes
                    // all go to the PTZ/FI analyzer, which receives the whole action and reads its
                    // own properties.
                    case ActionCode.Code.CodePlcRecordActionPanLeftStart:
                    case ActionCode.Code.CodePlcRecordActionPanRightStart:
                    case ActionCode.Code.CodePlcRecordActionTiltUpStart:
                    case ActionCode.Code.CodePlcRecordActionTiltDownStart:
                    case ActionCode.Code.CodePlcRecordActionZoomInStart:
                    case ActionCode.Code.CodePlcRecordActionZoomOutStart:
                    case ActionCode.Code.CodePlcRecordActionFocusNearStart:
                    case ActionCode.Code.CodePlcRecordActionFocusFarStart:
                    case ActionCode.Code.CodePlcRecordActionJoystickChange:
                    case ActionCode.Code.CodePlcRecordActionToggleLight:
                    case ActionCode.Code.CodePlcRecordActionToggleAUX:
                    case ActionCode.Code.CodePlcRecordActionToggleLock:
                    case ActionCode.Code.CodePlcRecordActionToggleWiper:
                    case ActionCode.Code.CodePlcRecordActionToggleIris:
                    case ActionCode.Code.CodePlcRecordActionIrisClose:
                    case ActionCode.Code.CodePlcRecordActionIrisOpen:
                    case ActionCode.Code.CodePlcRecordActionStop:
                    case ActionCode.Code.CodeAnalysisMsgTimeDelayLimitExceeded:
                    case ActionCode.Code.CodePlcRecordActionSetFIFlags:
                    case ActionCode.Code.CodePlcRecordActionCameraApiArbitrary:
                        return CameraControlActionAnalyzer.AnalyseAndMapPTZFIAction(pluginSettings, ptzModule, action);
                    // Codes that address a stored or absolute camera position go to the preset
                    // analyzer.
                    case ActionCode.Code.CodePlcRecordActionJumpToPreset:
                    case ActionCode.Code.CodePlcRecordActionSetRelativeIrisPosition:
                    case ActionCode.Code.CodePlcRecordActionGetCameraPosition:
                    case ActionCode.Code.CodePlcRecordActionMoveCameraTo:
                    case ActionCode.Code.CodeAnalysisMsgCameraPosition:
                    case ActionCode.Code.CodePlcRecordActionMoveCameraToTiltPos:
                        return CameraControlActionAnalyzer.AnalyseAndMapPresetAction(pluginSettings, ptzModule, action);
                    //Actions with Function Keys
                    case ActionCode.Code.CodePlcRecordActionMoveCameraToXY:
                    case ActionCode.Code.CodePlcRecordActionZoomAtXY:
                    case ActionCode.Code.CodePlcRecordActionPanTiltAtXY:
                    case ActionCode.Code.CodePlcRecordActionPanTiltZoomAtXY:
                    case ActionCode.Code.CodePlcRecordActionPanAtPix:
                    case ActionCode.Code.CodePlcRecordActionTiltAtPix:
                    case ActionCode.Code.CodePlcRecordActionZoomAtPix:
                    case ActionCode.Code.CodePlcRecordActionPanTiltZoomAtPix:
                    case ActionCode.Code.CodePlcRecordActionSetFIWithDirectParameters:
                    case ActionCode.Code.CodePlcRecordActionSetFIWithDirectParameters2:
                    case ActionCode.Code.CodePlcRecordActionMoveFIWithDirectParameters:
                    case ActionCode.Code.CodePlcRecordActionMoveFIWithDirectParameters2:
                    case ActionCode.Code.CodePlcRecordActionTiltDownMax:
                    case ActionCode.Code.CodePlcRecordActionTiltUpMax:
                    case ActionCode.Code.CodePlcRecordActionEnterBackLightCompensation:
                    case ActionCode.Code.CodePlcRecordActionLeaveBackLightCompensation:
                    case ActionCode.Code.CodePlcRecordActionFocusSmoothFar:
                    case ActionCode.Code.CodePlcRecordActionFocusSmoothNear:
                    case ActionCode.Code.CodePlcRecordActionTiltSmoothDown:
                    case ActionCode.Code.CodePlcRecordActionTiltSmoothUp:
                    case ActionCode.Code.CodePlcRecordActionPanSmoothLeft:
                    case ActionCode.Code.CodePlcRecordActionPanSmoothRight:
                        return CameraControlActionAnalyzer.AnalyseAndMapFunctionKeyAction(pluginSettings, ptzModule, action);
                    case ActionCode.Code.CodePlcRecordActionTourStart:
                        {
                            var tourIDObj = action.Properties["TourID"];
                            int tourID;
                            // TourID must be a boxed int exactly. A long, a short or a numeric
                            // string fails this test and returns null, with no conversion tried.
                            if (tourIDObj is int) { tourID = (int)tourIDObj;} else {  return null; }

                            // The as cast gives null for a missing or non-string name, which is
                            // rejected. An empty string passes.
                            var tourName = action.Properties["TourName"] as string;
                            if (tourName == null) { return null; }

                            // Tours are addressed by module id, not by channel, so only
                            // ptzModule.ModuleId is passed together with the tour data.
                            return CameraControlActionMapping.MapTourStartAction(pluginSettings, ptzModule.ModuleId, tourID, tourName, true);
                        }
                    case ActionCode.Code.CodePlcRecordActionTourStop:
                        // Stopping a tour needs no properties beyond the resolved module.
                        return CameraControlActionMapping.MapTourStopAction(pluginSettings, ptzModule.ModuleId);
                    default:
                        break;
                }
            }

            // Reached only when the camera branch did not return, which in practice means the code
            // was not a camera code.
            if (_subscribedDigitalContactsActionList.Any(x => x == actionCode))
            {
                // The contact channel must be a MediaChannel, in the same way as the camera branch
                // checks its camera value.
                if(action.Properties["Contact"] is not MediaChannel mediaChannel) { return null; }

                // The module lookup is limited to output resources, so a global number that
                // belongs only to an input finds no module.
                var ioModule = pluginSettings.FindIOModuleByGlobalNumber(mediaChannel.GlobalNo, RessourceType.rtOutput);
                if(ioModule == null) { return null; }

                switch(actionCode)
                {
                    case ActionCode.Code.CodePlcRecordActionSetOutput:
                        {
                            var stateObj = action.Properties["State"];
                            // State must also be a boxed int. Its value is passed through
                            // unchecked, so any int, including a negative one, reaches the mapper.
                            int state; if (stateObj is int) { state = (int)stateObj; } else { return null; }

                            // Converts the global channel number to the module's own resource
                            // entry. Its RemoteNumber is the contact number used in the command,
                            // not the global number.
                            var physicalNumber = ioModule.FindAssignedRessourceByGlobalNo(mediaChannel.GlobalNo, RessourceType.rtOutput);
                            if(physicalNumber == null) { return null; }

                            return DigitalIOToGRPCMapping.MapSetDigitalContactAction(pluginSettings, ioModule.ModuleId, physicalNumber.RemoteNumber, state);
                        }
                    default: 
                        break;
                }
            }

            // Result for codes that are in neither list.
            return null;
        }

        /// <summary>
        /// Legacy path that mirrors the overload above but reads typed GngAction parameters. Its
        /// ParameterType checks stand in for the is-int and is-MediaChannel patterns.
        /// </summary>
        [Obsolete]
        internal static PluginLoader.PluginCommandWrapper? AnalyseAndMapAction(PluginMapperSettings pluginSettings, ALVEZO.Gng.Actions.GngAction action)
        {
            var actionCode = action.ActionCode;

            // Has the same effect as Any, but the Where plus Count form walks the whole list on
            // every call.
            if (_subscribedCameraControlActionList.Where(x => x == actionCode).Count() > 0)
            {
                var cameraParameter = action.Parameters["Camera"];
                // The parameter type is checked before AsMediaChannel is called, so the conversion
                // only runs on a parameter declared as a media channel.
                if (cameraParameter.ParameterType != ParameterType.ParamTypeMediaChannel) { return null; }

                var mediaChannel = cameraParameter.AsMediaChannel();
                if(pluginSettings.FindImageModuleByGlobalNumber(mediaChannel.GlobalNo) == null) { return null; }
                var ptzModule = pluginSettings.FindPTZModuleByGlobalNumber(mediaChannel.GlobalNo);
                if (ptzModule == null) { return null; }

                // Unlike the current overload, this switch has no case for Stop, JoystickChange,
                // TimeDelayLimitExceeded, SetFIFlags or CameraApiArbitrary. Those codes pass the
                // list check, reach default and end as null.
                switch (actionCode)
                {
                    case ActionCode.Code.CodePlcRecordActionPanLeftStart:
                    case ActionCode.Code.CodePlcRecordActionPanRightStart:
                    case ActionCode.Code.CodePlcRecordActionTiltUpStart:
                    case ActionCode.Code.CodePlcRecordActionTiltDownStart:
                    case ActionCode.Code.CodePlcRecordActionZoomInStart:
                    case ActionCode.Code.CodePlcRecordActionZoomOutStart:
                    case ActionCode.Code.CodePlcRecordActionFocusNearStart:
                    case ActionCode.Code.CodePlcRecordActionFocusFarStart:
                    case ActionCode.Code.CodePlcRecordActionToggleLight:
                    case ActionCode.Code.CodePlcRecordActionToggleAUX:
                    case ActionCode.Code.CodePlcRecordActionToggleLock:
                    case ActionCode.Code.CodePlcRecordActionToggleWiper:
                    case ActionCode.Code.CodePlcRecordActionToggleIris:
                    case ActionCode.Code.CodePlcRecordActionIrisClose:
                    case ActionCode.Code.CodePlcRecordActionIrisOpen:
                        return CameraControlActionAnalyzer.AnalyseAndMapPTZFIAction(pluginSettings, ptzModule, action);
                    case ActionCode.Code.CodePlcRecordActionTourStart:
                        var tourIDParameter = action.Parameters["TourID"];
                        var tourNameParameter = action.Parameters["TourName"];
                        // Both tour parameters are checked together. If either one has the wrong
                        // declared type the action is dropped before any value is read.
                        if (tourIDParameter.ParameterType != ParameterType.ParamTypeInt32 || tourNameParameter.ParameterType != ParameterType.ParamTypeString) {  return null; }

                        // AsNumeric32Bit and AsString are only called after the type check, which
                        // mirrors the int and string tests of the current overload.
                        return CameraControlActionMapping.MapTourStartAction(pluginSettings, ptzModule.ModuleId, tourIDParameter.AsNumeric32Bit(), tourNameParameter.AsString(), true);
                    case ActionCode.Code.CodePlcRecordActionTourStop:
                        return CameraControlActionMapping.MapTourStopAction(pluginSettings, ptzModule.ModuleId);
                    // This preset group is the same set of codes as in the current overload and
                    // goes to the same analyzer.
                    case ActionCode.Code.CodePlcRecordActionJumpToPreset:
                    case ActionCode.Code.CodePlcRecordActionSetRelativeIrisPosition:
                    case ActionCode.Code.CodePlcRecordActionGetCameraPosition:
                    case ActionCode.Code.CodePlcRecordActionMoveCameraTo:
                    case ActionCode.Code.CodeAnalysisMsgCameraPosition:
                    case ActionCode.Code.CodePlcRecordActionMoveCameraToTiltPos:
                        return CameraControlActionAnalyzer.AnalyseAndMapPresetAction(pluginSettings, ptzModule, action);
                    //Actions with Function Keys
                    case ActionCode.Code.CodePlcRecordActionMoveCameraToXY:
                    case ActionCode.Code.CodePlcRecordActionZoomAtXY:
                    case ActionCode.Code.CodePlcRecordActionPanTiltAtXY:
                    case ActionCode.Code.CodePlcRecordActionPanTiltZoomAtXY:
                    case ActionCode.Code.CodePlcRecordActionPanAtPix:
                    case ActionCode.Code.CodePlcRecordActionTiltAtPix:
                    case ActionCode.Code.CodePlcRecordActionZoomAtPix:
                    case ActionCode.Code.CodePlcRecordActionPanTiltZoomAtPix:
                    case ActionCode.Code.CodePlcRecordActionSetFIWithDirectParameters:
                    case ActionCode.Code.CodePlcRecordActionSetFIWithDirectParameters2:
                    case ActionCode.Code.CodePlcRecordActionMoveFIWithDirectParameters:
                    case ActionCode.Code.CodePlcRecordActionMoveFIWithDirectParameters2:
                    case ActionCode.Code.CodePlcRecordActionTiltDownMax:
                    case ActionCode.Code.CodePlcRecordActionTiltUpMax:
                    case ActionCode.Code.CodePlcRecordActionEnterBackLightCompensation:
                    case ActionCode.Code.CodePlcRecordActionLeaveBackLightCompensation:
                    case ActionCode.Code.CodePlcRecordActionFocusSmoothFar:
                    case ActionCode.Code.CodePlcRecordActionFocusSmoothNear:
                    case ActionCode.Code.CodePlcRecordActionTiltSmoothDown:
                    case ActionCode.Code.CodePlcRecordActionTiltSmoothUp:
                    case ActionCode.Code.CodePlcRecordActionPanSmoothLeft:
                    case ActionCode.Code.CodePlcRecordActionPanSmoothRight:
                        return CameraControlActionAnalyzer.AnalyseAndMapFunctionKeyAction(pluginSettings, ptzModule, action);
                    default:
                        break;
                }
            }

            if (_subscribedDigitalContactsActionList.Where(x => x == actionCode).Count() > 0)
            {
                // The Contact parameter must be declared as a media channel before it is
                // converted.
                var ioParameter = action.Parameters["Contact"];
                if (ioParameter.ParameterType != ParameterType.ParamTypeMediaChannel) { return null; }

                var mediaChannel = ioParameter.AsMediaChannel();
                var ioModule = pluginSettings.FindIOModuleByGlobalNumber(mediaChannel.GlobalNo, RessourceType.rtOutput);
                if(ioModule == null) { return null; }

                switch(actionCode)
                {
                    case ActionCode.Code.CodePlcRecordActionSetOutput:
                        // Here the resource lookup runs before the State check, which is the
                        // reverse of the current overload. Either failure returns null, so the
                        // result does not depend on the order.
                        var physicalNumber = ioModule.FindAssignedRessourceByGlobalNo(mediaChannel.GlobalNo, RessourceType.rtOutput);
                        if(physicalNumber == null) { return null;}

                        var stateParameter = action.Parameters["State"];
                        // State must be declared Int32. Its value is forwarded unchanged to the
                        // digital contact mapper.
                        if (stateParameter.ParameterType != ParameterType.ParamTypeInt32) { return null; }

                        return DigitalIOToGRPCMapping.MapSetDigitalContactAction(pluginSettings, ioModule.ModuleId, physicalNumber.RemoteNumber, stateParameter.AsNumeric32Bit());
                    default: 
                        break;
                }
            }

            // Reached for codes that are in neither list and for camera codes that have no case in
            // the switch above.
            return null;
        }
    }
}
