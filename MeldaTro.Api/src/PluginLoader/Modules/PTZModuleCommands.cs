/*
 * Defines PTZModuleCommandParam, a Protocol Buffers message that carries at most one of eighteen
 * parameter messages in a oneof, plus a static holder for the file descriptor that the message's
 * Descriptor property indexes into. A single object slot holds whichever parameter is active, and
 * a case enum records which one it is. Each typed property reads through that pair and returns
 * null unless its case is current, and each setter replaces both values together. Writing goes
 * from WriteTo to InternalWriteTo, with CalculateSize giving the matching byte count; parsing goes
 * from Parser or MergeFrom(CodedInputStream) to InternalMergeFrom, and both sides use the tags
 * derived from the field-number constants. Fields with unrecognised tags are kept in an
 * unknown-field set so they survive a parse-and-write round trip.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace PluginLoader.Modules {

  /// <summary>Holder for reflection information generated from PTZModuleCommands.proto</summary>
  public static partial class PTZModuleCommandsReflection {
    #region Descriptor
    /// <summary>File descriptor for PTZModuleCommands.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Both this property and PTZModuleCommandParam.Descriptor read through the one static
      // backing field below, so every message descriptor lookup in this file depends on it.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;
    #endregion
  }
  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class PTZModuleCommandParam : pb::IMessage<PTZModuleCommandParam>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory returns a new, empty message for each parse, so parsed data
    /// always starts from the None case with no unknown fields before InternalMergeFrom fills it.
    /// </summary>
    private static readonly pb::MessageParser<PTZModuleCommandParam> _parser = new pb::MessageParser<PTZModuleCommandParam>(() => new PTZModuleCommandParam());
    /// <summary>
    /// Holds fields whose tags InternalMergeFrom does not recognise. It stays null until such a
    /// field is read or merged in, which is why each direct use below checks for null first and the
    /// other uses go through the static UnknownFieldSet helpers.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<PTZModuleCommandParam> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Picks the first entry of the file descriptor's message types. This message's schema is
      // found by its position in that list, not by name, so the order of messages in the
      // descriptor decides which schema is returned.
      get { return global::PluginLoader.Modules.PTZModuleCommandsReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Explicit interface member, so code that holds the message only as an IMessage reaches the
      // same static descriptor as the public property.
      get { return Descriptor; }
    }

    /// <summary>
    /// The empty constructor leaves the oneof at None and the unknown fields null. The parser's
    /// factory and the copy constructor both start from this state.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PTZModuleCommandParam() {
    }

    /// <summary>
    /// Copy constructor: it first runs the empty constructor, then takes only the source's active
    /// oneof member through that member's own Clone instead of assigning the same reference.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PTZModuleCommandParam(PTZModuleCommandParam other) : this() {
      // When the source holds None, no branch matches and the copy stays empty apart from whatever
      // unknown fields are copied below. Each branch goes through the public setter, so the case
      // field is set along with the value.
      switch (other.CommandParamsCase) {
        case CommandParamsOneofCase.OnPanParams:
          OnPanParams = other.OnPanParams.Clone();
          break;
        case CommandParamsOneofCase.OnTiltParams:
          OnTiltParams = other.OnTiltParams.Clone();
          break;
        case CommandParamsOneofCase.OnZoomInOutParams:
          OnZoomInOutParams = other.OnZoomInOutParams.Clone();
          break;
        case CommandParamsOneofCase.OnFocusNearFarParams:
          OnFocusNearFarParams = other.OnFocusNearFarParams.Clone();
          break;
        case CommandParamsOneofCase.OnIrisOpenCloseParams:
          OnIrisOpenCloseParams = other.OnIrisOpenCloseParams.Clone();
          break;
        case CommandParamsOneofCase.OnHomePosParams:
          OnHomePosParams = other.OnHomePosParams.Clone();
          break;
        case CommandParamsOneofCase.OnSpecialFunctionsParams:
          OnSpecialFunctionsParams = other.OnSpecialFunctionsParams.Clone();
          break;
        case CommandParamsOneofCase.OnPrePosCallUpParams:
          OnPrePosCallUpParams = other.OnPrePosCallUpParams.Clone();
          break;
        case CommandParamsOneofCase.OnPrePosSaveParams:
          OnPrePosSaveParams = other.OnPrePosSaveParams.Clone();
          break;
        case CommandParamsOneofCase.OnPrePosClearParams:
          OnPrePosClearParams = other.OnPrePosClearParams.Clone();
          break;
        case CommandParamsOneofCase.OnDefaultPosCallUpParams:
          OnDefaultPosCallUpParams = other.OnDefaultPosCallUpParams.Clone();
          break;
        case CommandParamsOneofCase.OnDefaultPosSaveParams:
          OnDefaultPosSaveParams = other.OnDefaultPosSaveParams.Clone();
          break;
        case CommandParamsOneofCase.OnDefaultPosClearParams:
          OnDefaultPosClearParams = other.OnDefaultPosClearParams.Clone();
          break;
        case CommandParamsOneofCase.OnCameraTourStartParams:
          OnCameraTourStartParams = other.OnCameraTourStartParams.Clone();
          break;
        case CommandParamsOneofCase.OnCameraTourStopParams:
          OnCameraTourStopParams = other.OnCameraTourStopParams.Clone();
          break;
        case CommandParamsOneofCase.OnHttpCommandParams:
          OnHttpCommandParams = other.OnHttpCommandParams.Clone();
          break;
        case CommandParamsOneofCase.OnDayNightModeParams:
          OnDayNightModeParams = other.OnDayNightModeParams.Clone();
          break;
        case CommandParamsOneofCase.OnCameraAreaZoomParams:
          OnCameraAreaZoomParams = other.OnCameraAreaZoomParams.Clone();
          break;
      }

      // Unknown fields are copied through UnknownFieldSet.Clone as well, so a copy writes the same
      // extra fields as its source when serialized.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PTZModuleCommandParam Clone() {
      // Clone is just the copy constructor, so it copies in the same per-case way.
      return new PTZModuleCommandParam(this);
    }

    /// <summary>
    /// Field 1 is sent as a length-delimited message (wire type 2), so its tag is (1 &lt;&lt; 3) |
    /// 2 = 10. That value is the one written in InternalWriteTo and matched in InternalMergeFrom.
    /// </summary>
    public const int OnPanParamsFieldNumber = 1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnPanParams OnPanParams {
      // Returns null whenever another member, or none, is active. A null here therefore does not
      // tell "unset" apart from "a different command chosen"; CommandParamsCase does.
      get { return commandParamsCase_ == CommandParamsOneofCase.OnPanParams ? (global::PluginLoader.Modules.OnPanParams) commandParams_ : null; }
      set {
        // Setting null clears the whole oneof to None. Setting a value replaces whatever other
        // member was active, because all eighteen properties share commandParams_.
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnPanParams;
      }
    }

    /// <summary>
    /// Field 2 gives tag (2 &lt;&lt; 3) | 2 = 18.
    /// </summary>
    public const int OnTiltParamsFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnTiltParams OnTiltParams {
      get { return commandParamsCase_ == CommandParamsOneofCase.OnTiltParams ? (global::PluginLoader.Modules.OnTiltParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnTiltParams;
      }
    }

    /// <summary>
    /// Field 3 gives tag (3 &lt;&lt; 3) | 2 = 26.
    /// </summary>
    public const int OnZoomInOutParamsFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnZoomInOutParams OnZoomInOutParams {
      get { return commandParamsCase_ == CommandParamsOneofCase.OnZoomInOutParams ? (global::PluginLoader.Modules.OnZoomInOutParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnZoomInOutParams;
      }
    }

    /// <summary>
    /// Field 4 gives tag (4 &lt;&lt; 3) | 2 = 34.
    /// </summary>
    public const int OnFocusNearFarParamsFieldNumber = 4;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnFocusNearFarParams OnFocusNearFarParams {
      get { return commandParamsCase_ == CommandParamsOneofCase.OnFocusNearFarParams ? (global::PluginLoader.Modules.OnFocusNearFarParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnFocusNearFarParams;
      }
    }

    /// <summary>
    /// Field 5 gives tag (5 &lt;&lt; 3) | 2 = 42.
    /// </summary>
    public const int OnIrisOpenCloseParamsFieldNumber = 5;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnIrisOpenCloseParams OnIrisOpenCloseParams {
      get { return commandParamsCase_ == CommandParamsOneofCase.OnIrisOpenCloseParams ? (global::PluginLoader.Modules.OnIrisOpenCloseParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnIrisOpenCloseParams;
      }
    }

    /// <summary>
    /// Field 6 gives tag (6 &lt;&lt; 3) | 2 = 50.
    /// </summary>
    public const int OnHomePosParamsFieldNumber = 6;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnHomePosParams OnHomePosParams {
      get { return commandParamsCase_ == CommandParamsOneofCase.OnHomePosParams ? (global::PluginLoader.Modules.OnHomePosParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnHomePosParams;
      }
    }

    /// <summary>
    /// Field 7 gives tag (7 &lt;&lt; 3) | 2 = 58.
    /// </summary>
    public const int OnSpecialFunctionsParamsFieldNumber = 7;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnSpecialFunctionsParams OnSpecialFunctionsParams {
      get { return commandParamsCase_ == CommandParamsOneofCase.OnSpecialFunctionsParams ? (global::PluginLoader.Modules.OnSpecialFunctionsParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnSpecialFunctionsParams;
      }
    }

    /// <summary>
    /// Field 8 gives tag (8 &lt;&lt; 3) | 2 = 66.
    /// </summary>
    public const int OnPrePosCallUpParamsFieldNumber = 8;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnPrePosCallUpParams OnPrePosCallUpParams {
      get { return commandParamsCase_ == CommandParamsOneofCase.OnPrePosCallUpParams ? (global::PluginLoader.Modules.OnPrePosCallUpParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnPrePosCallUpParams;
      }
    }

    /// <summary>
    /// Field 9 gives tag (9 &lt;&lt; 3) | 2 = 74.
    /// </summary>
    public const int OnPrePosSaveParamsFieldNumber = 9;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnPrePosSaveParams OnPrePosSaveParams {
      get { return commandParamsCase_ == CommandParamsOneofCase.OnPrePosSaveParams ? (global::PluginLoader.Modules.OnPrePosSaveParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnPrePosSaveParams;
      }
    }

    /// <summary>
    /// Field 10 gives tag (10 &lt;&lt; 3) | 2 = 82.
    /// </summary>
    public const int OnPrePosClearParamsFieldNumber = 10;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnPrePosClearParams OnPrePosClearParams {
      get { return commandParamsCase_ == CommandParamsOneofCase.OnPrePosClearParams ? (global::PluginLoader.Modules.OnPrePosClearParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnPrePosClearParams;
      }
    }

    /// <summary>
    /// Field 11 gives tag (11 &lt;&lt; 3) | 2 = 90.
    /// </summary>
    public const int OnDefaultPosCallUpParamsFieldNumber = 11;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnDefaultPosCallUpParams OnDefaultPosCallUpParams {
      get { return commandParamsCase_ == CommandParamsOneofCase.OnDefaultPosCallUpParams ? (global::PluginLoader.Modules.OnDefaultPosCallUpParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnDefaultPosCallUpParams;
      }
    }

    /// <summary>
    /// Field 12 gives tag (12 &lt;&lt; 3) | 2 = 98.
    /// </summary>
    public const int OnDefaultPosSaveParamsFieldNumber = 12;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnDefaultPosSaveParams OnDefaultPosSaveParams {
      get { return commandParamsCase_ == CommandParamsOneofCase.OnDefaultPosSaveParams ? (global::PluginLoader.Modules.OnDefaultPosSaveParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnDefaultPosSaveParams;
      }
    }

    /// <summary>
    /// Field 13 gives tag (13 &lt;&lt; 3) | 2 = 106.
    /// </summary>
    public const int OnDefaultPosClearParamsFieldNumber = 13;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnDefaultPosClearParams OnDefaultPosClearParams {
      get { return commandParamsCase_ == CommandParamsOneofCase.OnDefaultPosClearParams ? (global::PluginLoader.Modules.OnDefaultPosClearParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnDefaultPosClearParams;
      }
    }

    /// <summary>
    /// Field 14 gives tag (14 &lt;&lt; 3) | 2 = 114.
    /// </summary>
    public const int OnCameraTourStartParamsFieldNumber = 14;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnCameraTourStartParams OnCameraTourStartParams {
      get { return commandParamsCase_ == CommandParamsOneofCase.OnCameraTourStartParams ? (global::PluginLoader.Modules.OnCameraTourStartParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnCameraTourStartParams;
      }
    }

    /// <summary>
    /// Field 15 gives tag (15 &lt;&lt; 3) | 2 = 122. This is the last field whose tag fits in one
    /// varint byte, since 122 is below 128.
    /// </summary>
    public const int OnCameraTourStopParamsFieldNumber = 15;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnCameraTourStopParams OnCameraTourStopParams {
      get { return commandParamsCase_ == CommandParamsOneofCase.OnCameraTourStopParams ? (global::PluginLoader.Modules.OnCameraTourStopParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnCameraTourStopParams;
      }
    }

    /// <summary>
    /// Field 16 gives tag (16 &lt;&lt; 3) | 2 = 130. That is 128 or more, so it needs two varint
    /// bytes, 130 and 1, and CalculateSize counts 2 tag bytes for it.
    /// </summary>
    public const int OnHttpCommandParamsFieldNumber = 16;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnHTTPCommandParams OnHttpCommandParams {
      // The property is spelled OnHttpCommandParams while its type is OnHTTPCommandParams; the
      // enum member and all switch cases use the property spelling.
      get { return commandParamsCase_ == CommandParamsOneofCase.OnHttpCommandParams ? (global::PluginLoader.Modules.OnHTTPCommandParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnHttpCommandParams;
      }
    }

    /// <summary>
    /// Field 17 gives tag (17 &lt;&lt; 3) | 2 = 138, written as the two bytes 138 and 1.
    /// </summary>
    public const int OnDayNightModeParamsFieldNumber = 17;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnDayNightModeParams OnDayNightModeParams {
      get { return commandParamsCase_ == CommandParamsOneofCase.OnDayNightModeParams ? (global::PluginLoader.Modules.OnDayNightModeParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnDayNightModeParams;
      }
    }

    /// <summary>
    /// Field 18 gives tag (18 &lt;&lt; 3) | 2 = 146, written as the two bytes 146 and 1.
    /// </summary>
    public const int OnCameraAreaZoomParamsFieldNumber = 18;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Modules.OnCameraAreaZoomParams OnCameraAreaZoomParams {
      get { return commandParamsCase_ == CommandParamsOneofCase.OnCameraAreaZoomParams ? (global::PluginLoader.Modules.OnCameraAreaZoomParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.OnCameraAreaZoomParams;
      }
    }

    /// <summary>
    /// Each enum value equals the field number of its member, from 1 to 18, and None = 0 means no
    /// member is set. GetHashCode mixes in this numeric value.
    /// </summary>
    public enum CommandParamsOneofCase {
      None = 0,
      OnPanParams = 1,
      OnTiltParams = 2,
      OnZoomInOutParams = 3,
      OnFocusNearFarParams = 4,
      OnIrisOpenCloseParams = 5,
      OnHomePosParams = 6,
      OnSpecialFunctionsParams = 7,
      OnPrePosCallUpParams = 8,
      OnPrePosSaveParams = 9,
      OnPrePosClearParams = 10,
      OnDefaultPosCallUpParams = 11,
      OnDefaultPosSaveParams = 12,
      OnDefaultPosClearParams = 13,
      OnCameraTourStartParams = 14,
      OnCameraTourStopParams = 15,
      OnHttpCommandParams = 16,
      OnDayNightModeParams = 17,
      OnCameraAreaZoomParams = 18,
    }
    /// <summary>
    /// One slot shared by all eighteen members. It is typed as object and cast back by each getter,
    /// which works only while commandParamsCase_ is kept in step with it; every setter and
    /// ClearCommandParams write both fields.
    /// </summary>
    private object commandParams_;
    /// <summary>
    /// Starts at None, so a new message carries no command parameters until a setter or a parse
    /// chooses one.
    /// </summary>
    private CommandParamsOneofCase commandParamsCase_ = CommandParamsOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandParamsOneofCase CommandParamsCase {
      // Read-only view of the active case. It changes only through the member setters or
      // ClearCommandParams.
      get { return commandParamsCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearCommandParams() {
      // Resets both fields together, so no stale parameter object stays reachable through
      // commandParams_ once the case says None.
      commandParamsCase_ = CommandParamsOneofCase.None;
      commandParams_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The cast with "as" gives null for any object of another type, and the typed overload
      // treats null as not equal.
      return Equals(other as PTZModuleCommandParam);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(PTZModuleCommandParam other) {
      // A null argument is never equal, even to an empty message.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // The same instance is equal to itself without comparing any fields.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Each getter gives null unless its case is active. When the two messages have different
      // cases, the first pair that differs compares a value with null and returns false; when the
      // cases match, only one line compares real objects, using that member type's own Equals.
      if (!object.Equals(OnPanParams, other.OnPanParams)) return false;
      if (!object.Equals(OnTiltParams, other.OnTiltParams)) return false;
      if (!object.Equals(OnZoomInOutParams, other.OnZoomInOutParams)) return false;
      if (!object.Equals(OnFocusNearFarParams, other.OnFocusNearFarParams)) return false;
      if (!object.Equals(OnIrisOpenCloseParams, other.OnIrisOpenCloseParams)) return false;
      if (!object.Equals(OnHomePosParams, other.OnHomePosParams)) return false;
      if (!object.Equals(OnSpecialFunctionsParams, other.OnSpecialFunctionsParams)) return false;
      if (!object.Equals(OnPrePosCallUpParams, other.OnPrePosCallUpParams)) return false;
      if (!object.Equals(OnPrePosSaveParams, other.OnPrePosSaveParams)) return false;
      if (!object.Equals(OnPrePosClearParams, other.OnPrePosClearParams)) return false;
      if (!object.Equals(OnDefaultPosCallUpParams, other.OnDefaultPosCallUpParams)) return false;
      if (!object.Equals(OnDefaultPosSaveParams, other.OnDefaultPosSaveParams)) return false;
      if (!object.Equals(OnDefaultPosClearParams, other.OnDefaultPosClearParams)) return false;
      if (!object.Equals(OnCameraTourStartParams, other.OnCameraTourStartParams)) return false;
      if (!object.Equals(OnCameraTourStopParams, other.OnCameraTourStopParams)) return false;
      if (!object.Equals(OnHttpCommandParams, other.OnHttpCommandParams)) return false;
      if (!object.Equals(OnDayNightModeParams, other.OnDayNightModeParams)) return false;
      if (!object.Equals(OnCameraAreaZoomParams, other.OnCameraAreaZoomParams)) return false;
      // Compares the active cases directly as the last structural check before the unknown fields.
      if (CommandParamsCase != other.CommandParamsCase) return false;
      // Uses the static object.Equals on the two unknown-field sets, so two nulls count as equal;
      // otherwise it falls to the set's own Equals.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts from 1 and XORs in the active member's hash, then the case number, then the unknown
      // fields. For example, with OnTiltParams set and no unknown fields, hash = 1 ^
      // h(OnTiltParams) ^ 2.
      int hash = 1;
      // Only the line for the active case passes its test, so the getter it calls is not null at
      // that point.
      if (commandParamsCase_ == CommandParamsOneofCase.OnPanParams) hash ^= OnPanParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnTiltParams) hash ^= OnTiltParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnZoomInOutParams) hash ^= OnZoomInOutParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnFocusNearFarParams) hash ^= OnFocusNearFarParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnIrisOpenCloseParams) hash ^= OnIrisOpenCloseParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnHomePosParams) hash ^= OnHomePosParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnSpecialFunctionsParams) hash ^= OnSpecialFunctionsParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnPrePosCallUpParams) hash ^= OnPrePosCallUpParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnPrePosSaveParams) hash ^= OnPrePosSaveParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnPrePosClearParams) hash ^= OnPrePosClearParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnDefaultPosCallUpParams) hash ^= OnDefaultPosCallUpParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnDefaultPosSaveParams) hash ^= OnDefaultPosSaveParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnDefaultPosClearParams) hash ^= OnDefaultPosClearParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnCameraTourStartParams) hash ^= OnCameraTourStartParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnCameraTourStopParams) hash ^= OnCameraTourStopParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnHttpCommandParams) hash ^= OnHttpCommandParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnDayNightModeParams) hash ^= OnDayNightModeParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.OnCameraAreaZoomParams) hash ^= OnCameraAreaZoomParams.GetHashCode();
      // With no member and no unknown fields, this gives 1 ^ 0 = 1.
      hash ^= (int) commandParamsCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces diagnostic JSON text through the library's JsonFormatter, meant for logs and
      // debugging. It is also what the class's DebuggerDisplay attribute shows.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Goes through WriteRawMessage, which calls InternalWriteTo below with a WriteContext over
      // the stream.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // All these blocks test the same case field, so at most one runs. Each writes the field's
      // tag bytes and then the member as a length-prefixed message.
      if (commandParamsCase_ == CommandParamsOneofCase.OnPanParams) {
        output.WriteRawTag(10);
        output.WriteMessage(OnPanParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnTiltParams) {
        output.WriteRawTag(18);
        output.WriteMessage(OnTiltParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnZoomInOutParams) {
        output.WriteRawTag(26);
        output.WriteMessage(OnZoomInOutParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnFocusNearFarParams) {
        output.WriteRawTag(34);
        output.WriteMessage(OnFocusNearFarParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnIrisOpenCloseParams) {
        output.WriteRawTag(42);
        output.WriteMessage(OnIrisOpenCloseParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnHomePosParams) {
        output.WriteRawTag(50);
        output.WriteMessage(OnHomePosParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnSpecialFunctionsParams) {
        output.WriteRawTag(58);
        output.WriteMessage(OnSpecialFunctionsParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnPrePosCallUpParams) {
        output.WriteRawTag(66);
        output.WriteMessage(OnPrePosCallUpParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnPrePosSaveParams) {
        output.WriteRawTag(74);
        output.WriteMessage(OnPrePosSaveParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnPrePosClearParams) {
        output.WriteRawTag(82);
        output.WriteMessage(OnPrePosClearParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnDefaultPosCallUpParams) {
        output.WriteRawTag(90);
        output.WriteMessage(OnDefaultPosCallUpParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnDefaultPosSaveParams) {
        output.WriteRawTag(98);
        output.WriteMessage(OnDefaultPosSaveParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnDefaultPosClearParams) {
        output.WriteRawTag(106);
        output.WriteMessage(OnDefaultPosClearParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnCameraTourStartParams) {
        output.WriteRawTag(114);
        output.WriteMessage(OnCameraTourStartParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnCameraTourStopParams) {
        output.WriteRawTag(122);
        output.WriteMessage(OnCameraTourStopParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnHttpCommandParams) {
        // Field 16's tag no longer fits in one byte, so it goes out as the varint bytes 130 and 1.
        // The low 7 bits of 130 are 2, plus the continuation bit, followed by 130 >> 7 = 1.
        output.WriteRawTag(130, 1);
        output.WriteMessage(OnHttpCommandParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnDayNightModeParams) {
        output.WriteRawTag(138, 1);
        output.WriteMessage(OnDayNightModeParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnCameraAreaZoomParams) {
        output.WriteRawTag(146, 1);
        output.WriteMessage(OnCameraAreaZoomParams);
      }
      // Unknown fields are written last, after the known member, using the bytes they were read
      // with.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must match InternalWriteTo byte for byte. If one changes without the other, the length
      // prefix an enclosing message writes for this one would not match the bytes actually
      // written.
      int size = 0;
      if (commandParamsCase_ == CommandParamsOneofCase.OnPanParams) {
        // The 1 is the single tag byte used for fields 1 to 15. ComputeMessageSize adds the
        // member's length prefix and its body.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnPanParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnTiltParams) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnTiltParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnZoomInOutParams) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnZoomInOutParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnFocusNearFarParams) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnFocusNearFarParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnIrisOpenCloseParams) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnIrisOpenCloseParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnHomePosParams) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnHomePosParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnSpecialFunctionsParams) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnSpecialFunctionsParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnPrePosCallUpParams) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnPrePosCallUpParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnPrePosSaveParams) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnPrePosSaveParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnPrePosClearParams) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnPrePosClearParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnDefaultPosCallUpParams) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnDefaultPosCallUpParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnDefaultPosSaveParams) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnDefaultPosSaveParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnDefaultPosClearParams) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnDefaultPosClearParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnCameraTourStartParams) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnCameraTourStartParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnCameraTourStopParams) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnCameraTourStopParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnHttpCommandParams) {
        // Two tag bytes for fields 16 to 18, matching the two-byte tags written in
        // InternalWriteTo.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(OnHttpCommandParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnDayNightModeParams) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(OnDayNightModeParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.OnCameraAreaZoomParams) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(OnCameraAreaZoomParams);
      }
      // Unknown fields add their own encoded size, so a re-written message keeps its length
      // consistent with its content.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(PTZModuleCommandParam other) {
      // A null source is ignored rather than rejected, leaving this message unchanged.
      if (other == null) {
        return;
      }
      // Only the source's active member is merged. When the source holds None, no branch runs, the
      // oneof here is left as it was, and only unknown fields merge.
      switch (other.CommandParamsCase) {
        case CommandParamsOneofCase.OnPanParams:
          // The getter is null both when nothing is set and when a different member is active. In
          // either case a new instance is assigned, which also replaces the other member before
          // merging; when the same member is already active, the source is merged into its
          // existing value.
          if (OnPanParams == null) {
            OnPanParams = new global::PluginLoader.Modules.OnPanParams();
          }
          OnPanParams.MergeFrom(other.OnPanParams);
          break;
        case CommandParamsOneofCase.OnTiltParams:
          if (OnTiltParams == null) {
            OnTiltParams = new global::PluginLoader.Modules.OnTiltParams();
          }
          OnTiltParams.MergeFrom(other.OnTiltParams);
          break;
        case CommandParamsOneofCase.OnZoomInOutParams:
          if (OnZoomInOutParams == null) {
            OnZoomInOutParams = new global::PluginLoader.Modules.OnZoomInOutParams();
          }
          OnZoomInOutParams.MergeFrom(other.OnZoomInOutParams);
          break;
        case CommandParamsOneofCase.OnFocusNearFarParams:
          if (OnFocusNearFarParams == null) {
            OnFocusNearFarParams = new global::PluginLoader.Modules.OnFocusNearFarParams();
          }
          OnFocusNearFarParams.MergeFrom(other.OnFocusNearFarParams);
          break;
        case CommandParamsOneofCase.OnIrisOpenCloseParams:
          if (OnIrisOpenCloseParams == null) {
            OnIrisOpenCloseParams = new global::PluginLoader.Modules.OnIrisOpenCloseParams();
          }
          OnIrisOpenCloseParams.MergeFrom(other.OnIrisOpenCloseParams);
          break;
        case CommandParamsOneofCase.OnHomePosParams:
          if (OnHomePosParams == null) {
            OnHomePosParams = new global::PluginLoader.Modules.OnHomePosParams();
          }
          OnHomePosParams.MergeFrom(other.OnHomePosParams);
          break;
        case CommandParamsOneofCase.OnSpecialFunctionsParams:
          if (OnSpecialFunctionsParams == null) {
            OnSpecialFunctionsParams = new global::PluginLoader.Modules.OnSpecialFunctionsParams();
          }
          OnSpecialFunctionsParams.MergeFrom(other.OnSpecialFunctionsParams);
          break;
        case CommandParamsOneofCase.OnPrePosCallUpParams:
          if (OnPrePosCallUpParams == null) {
            OnPrePosCallUpParams = new global::PluginLoader.Modules.OnPrePosCallUpParams();
          }
          OnPrePosCallUpParams.MergeFrom(other.OnPrePosCallUpParams);
          break;
        case CommandParamsOneofCase.OnPrePosSaveParams:
          if (OnPrePosSaveParams == null) {
            OnPrePosSaveParams = new global::PluginLoader.Modules.OnPrePosSaveParams();
          }
          OnPrePosSaveParams.MergeFrom(other.OnPrePosSaveParams);
          break;
        case CommandParamsOneofCase.OnPrePosClearParams:
          if (OnPrePosClearParams == null) {
            OnPrePosClearParams = new global::PluginLoader.Modules.OnPrePosClearParams();
          }
          OnPrePosClearParams.MergeFrom(other.OnPrePosClearParams);
          break;
        case CommandParamsOneofCase.OnDefaultPosCallUpParams:
          if (OnDefaultPosCallUpParams == null) {
            OnDefaultPosCallUpParams = new global::PluginLoader.Modules.OnDefaultPosCallUpParams();
          }
          OnDefaultPosCallUpParams.MergeFrom(other.OnDefaultPosCallUpParams);
          break;
        case CommandParamsOneofCase.OnDefaultPosSaveParams:
          if (OnDefaultPosSaveParams == null) {
            OnDefaultPosSaveParams = new global::PluginLoader.Modules.OnDefaultPosSaveParams();
          }
          OnDefaultPosSaveParams.MergeFrom(other.OnDefaultPosSaveParams);
          break;
        case CommandParamsOneofCase.OnDefaultPosClearParams:
          if (OnDefaultPosClearParams == null) {
            OnDefaultPosClearParams = new global::PluginLoader.Modules.OnDefaultPosClearParams();
          }
          OnDefaultPosClearParams.MergeFrom(other.OnDefaultPosClearParams);
          break;
        case CommandParamsOneofCase.OnCameraTourStartParams:
          if (OnCameraTourStartParams == null) {
            OnCameraTourStartParams = new global::PluginLoader.Modules.OnCameraTourStartParams();
          }
          OnCameraTourStartParams.MergeFrom(other.OnCameraTourStartParams);
          break;
        case CommandParamsOneofCase.OnCameraTourStopParams:
          if (OnCameraTourStopParams == null) {
            OnCameraTourStopParams = new global::PluginLoader.Modules.OnCameraTourStopParams();
          }
          OnCameraTourStopParams.MergeFrom(other.OnCameraTourStopParams);
          break;
        case CommandParamsOneofCase.OnHttpCommandParams:
          if (OnHttpCommandParams == null) {
            OnHttpCommandParams = new global::PluginLoader.Modules.OnHTTPCommandParams();
          }
          OnHttpCommandParams.MergeFrom(other.OnHttpCommandParams);
          break;
        case CommandParamsOneofCase.OnDayNightModeParams:
          if (OnDayNightModeParams == null) {
            OnDayNightModeParams = new global::PluginLoader.Modules.OnDayNightModeParams();
          }
          OnDayNightModeParams.MergeFrom(other.OnDayNightModeParams);
          break;
        case CommandParamsOneofCase.OnCameraAreaZoomParams:
          if (OnCameraAreaZoomParams == null) {
            OnCameraAreaZoomParams = new global::PluginLoader.Modules.OnCameraAreaZoomParams();
          }
          OnCameraAreaZoomParams.MergeFrom(other.OnCameraAreaZoomParams);
          break;
      }

      // Merges the source's unknown fields into this message's set and stores the result back,
      // because the helper may return a new set when this one was null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Stream parsing goes through ReadRawMessage into InternalMergeFrom, so stream and buffer
      // parsing share one loop.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. Fields are applied in the
      // order they arrive, so when several oneof members appear, the last one read is the one that
      // stays.
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 marks the end of a group. Returning here hands control back when this
        // message is being read inside a group.
        if ((tag & 7) == 4) {
          return;
        }
        switch(tag) {
          default:
            // Any tag not listed below is kept in the unknown-field set rather than dropped,
            // including a known field number sent with a different wire type (for example field 1
            // as a varint, tag 8).
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Tag 10 is field 1 with wire type 2.
          case 10: {
            global::PluginLoader.Modules.OnPanParams subBuilder = new global::PluginLoader.Modules.OnPanParams();
            // If the same member is already active, its value is merged into the new builder
            // first, so repeated occurrences of one field combine instead of the later one
            // replacing the earlier.
            if (commandParamsCase_ == CommandParamsOneofCase.OnPanParams) {
              subBuilder.MergeFrom(OnPanParams);
            }
            // ReadMessage reads the length prefix and fills the builder from exactly that many
            // bytes.
            input.ReadMessage(subBuilder);
            // Assigning through the setter switches the case, dropping any different member that
            // was active before.
            OnPanParams = subBuilder;
            break;
          }
          case 18: {
            global::PluginLoader.Modules.OnTiltParams subBuilder = new global::PluginLoader.Modules.OnTiltParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnTiltParams) {
              subBuilder.MergeFrom(OnTiltParams);
            }
            input.ReadMessage(subBuilder);
            OnTiltParams = subBuilder;
            break;
          }
          case 26: {
            global::PluginLoader.Modules.OnZoomInOutParams subBuilder = new global::PluginLoader.Modules.OnZoomInOutParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnZoomInOutParams) {
              subBuilder.MergeFrom(OnZoomInOutParams);
            }
            input.ReadMessage(subBuilder);
            OnZoomInOutParams = subBuilder;
            break;
          }
          case 34: {
            global::PluginLoader.Modules.OnFocusNearFarParams subBuilder = new global::PluginLoader.Modules.OnFocusNearFarParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnFocusNearFarParams) {
              subBuilder.MergeFrom(OnFocusNearFarParams);
            }
            input.ReadMessage(subBuilder);
            OnFocusNearFarParams = subBuilder;
            break;
          }
          case 42: {
            global::PluginLoader.Modules.OnIrisOpenCloseParams subBuilder = new global::PluginLoader.Modules.OnIrisOpenCloseParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnIrisOpenCloseParams) {
              subBuilder.MergeFrom(OnIrisOpenCloseParams);
            }
            input.ReadMessage(subBuilder);
            OnIrisOpenCloseParams = subBuilder;
            break;
          }
          case 50: {
            global::PluginLoader.Modules.OnHomePosParams subBuilder = new global::PluginLoader.Modules.OnHomePosParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnHomePosParams) {
              subBuilder.MergeFrom(OnHomePosParams);
            }
            input.ReadMessage(subBuilder);
            OnHomePosParams = subBuilder;
            break;
          }
          case 58: {
            global::PluginLoader.Modules.OnSpecialFunctionsParams subBuilder = new global::PluginLoader.Modules.OnSpecialFunctionsParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnSpecialFunctionsParams) {
              subBuilder.MergeFrom(OnSpecialFunctionsParams);
            }
            input.ReadMessage(subBuilder);
            OnSpecialFunctionsParams = subBuilder;
            break;
          }
          case 66: {
            global::PluginLoader.Modules.OnPrePosCallUpParams subBuilder = new global::PluginLoader.Modules.OnPrePosCallUpParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnPrePosCallUpParams) {
              subBuilder.MergeFrom(OnPrePosCallUpParams);
            }
            input.ReadMessage(subBuilder);
            OnPrePosCallUpParams = subBuilder;
            break;
          }
          case 74: {
            global::PluginLoader.Modules.OnPrePosSaveParams subBuilder = new global::PluginLoader.Modules.OnPrePosSaveParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnPrePosSaveParams) {
              subBuilder.MergeFrom(OnPrePosSaveParams);
            }
            input.ReadMessage(subBuilder);
            OnPrePosSaveParams = subBuilder;
            break;
          }
          case 82: {
            global::PluginLoader.Modules.OnPrePosClearParams subBuilder = new global::PluginLoader.Modules.OnPrePosClearParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnPrePosClearParams) {
              subBuilder.MergeFrom(OnPrePosClearParams);
            }
            input.ReadMessage(subBuilder);
            OnPrePosClearParams = subBuilder;
            break;
          }
          case 90: {
            global::PluginLoader.Modules.OnDefaultPosCallUpParams subBuilder = new global::PluginLoader.Modules.OnDefaultPosCallUpParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnDefaultPosCallUpParams) {
              subBuilder.MergeFrom(OnDefaultPosCallUpParams);
            }
            input.ReadMessage(subBuilder);
            OnDefaultPosCallUpParams = subBuilder;
            break;
          }
          case 98: {
            global::PluginLoader.Modules.OnDefaultPosSaveParams subBuilder = new global::PluginLoader.Modules.OnDefaultPosSaveParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnDefaultPosSaveParams) {
              subBuilder.MergeFrom(OnDefaultPosSaveParams);
            }
            input.ReadMessage(subBuilder);
            OnDefaultPosSaveParams = subBuilder;
            break;
          }
          case 106: {
            global::PluginLoader.Modules.OnDefaultPosClearParams subBuilder = new global::PluginLoader.Modules.OnDefaultPosClearParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnDefaultPosClearParams) {
              subBuilder.MergeFrom(OnDefaultPosClearParams);
            }
            input.ReadMessage(subBuilder);
            OnDefaultPosClearParams = subBuilder;
            break;
          }
          case 114: {
            global::PluginLoader.Modules.OnCameraTourStartParams subBuilder = new global::PluginLoader.Modules.OnCameraTourStartParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnCameraTourStartParams) {
              subBuilder.MergeFrom(OnCameraTourStartParams);
            }
            input.ReadMessage(subBuilder);
            OnCameraTourStartParams = subBuilder;
            break;
          }
          case 122: {
            global::PluginLoader.Modules.OnCameraTourStopParams subBuilder = new global::PluginLoader.Modules.OnCameraTourStopParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnCameraTourStopParams) {
              subBuilder.MergeFrom(OnCameraTourStopParams);
            }
            input.ReadMessage(subBuilder);
            OnCameraTourStopParams = subBuilder;
            break;
          }
          // Tag 130 is the value ReadTag decodes from the two bytes 130 and 1: (130 & 127) | (1 <<
          // 7) = 2 | 128 = 130, which is field 16 with wire type 2.
          case 130: {
            global::PluginLoader.Modules.OnHTTPCommandParams subBuilder = new global::PluginLoader.Modules.OnHTTPCommandParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnHttpCommandParams) {
              subBuilder.MergeFrom(OnHttpCommandParams);
            }
            input.ReadMessage(subBuilder);
            OnHttpCommandParams = subBuilder;
            break;
          }
          // Tag 138 is field 17, decoded from the two bytes 138 and 1, and handled in the same
          // merge-then-replace way as the one-byte tags.
          case 138: {
            global::PluginLoader.Modules.OnDayNightModeParams subBuilder = new global::PluginLoader.Modules.OnDayNightModeParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnDayNightModeParams) {
              subBuilder.MergeFrom(OnDayNightModeParams);
            }
            input.ReadMessage(subBuilder);
            OnDayNightModeParams = subBuilder;
            break;
          }
          // Tag 146 is field 18, the highest field number this message reads; any larger field
          // number falls to the default branch and is kept as unknown.
          case 146: {
            global::PluginLoader.Modules.OnCameraAreaZoomParams subBuilder = new global::PluginLoader.Modules.OnCameraAreaZoomParams();
            if (commandParamsCase_ == CommandParamsOneofCase.OnCameraAreaZoomParams) {
              subBuilder.MergeFrom(OnCameraAreaZoomParams);
            }
            input.ReadMessage(subBuilder);
            OnCameraAreaZoomParams = subBuilder;
            break;
          }
        }
      }
    }

  }
  #endregion
}

#endregion Designer generated code
