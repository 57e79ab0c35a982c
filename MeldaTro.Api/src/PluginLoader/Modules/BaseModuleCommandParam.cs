/*
 * Holds one module command's parameters as a protobuf message in which five parameter kinds share
 * a single slot, so at most one is set at a time. It also defines the list-submodules parameter
 * message, which carries one submodule type string. Each setter stores its value in the slot and
 * records its kind; each getter returns null unless its kind is the recorded one. Writing runs
 * through WriteTo into InternalWriteTo, and reading through MergeFrom or Parser into
 * InternalMergeFrom. Both dispatch on that recorded kind or on wire tags built from the field
 * numbers, and fields with unknown tags are kept and written back out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Google.Protobuf;
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace PluginLoader.Modules
{
    #region Messages
    /// <summary>
    /// Debugger windows show the JSON text from ToString, without surrounding quotes.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class BaseModuleCommandParam : pb::IMessage<BaseModuleCommandParam>
        , pb::IBufferMessage
    {
        /// <summary>
        /// Holds fields read from the wire whose tag this message doesn't recognise. It stays null
        /// until the first such field, and every null check below treats null as empty. The copy
        /// constructor clones these fields, MergeFrom merges them, Equals compares them and
        /// InternalWriteTo writes them after the known fields.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        /// <summary>Field number for the "list_submodules_params" field.</summary>
        public const int ListSubmodulesParamsFieldNumber = 1;

        /// <summary>Field number for the "notify_module_created_params" field.</summary>
        public const int NotifyModuleCreatedParamsFieldNumber = 2;

        /// <summary>Field number for the "report_sync_state_params" field.</summary>
        public const int ReportSyncStateParamsFieldNumber = 3;

        /// <summary>Field number for the "request_module_data_stream_params" field.</summary>
        public const int RequestModuleDataStreamParamsFieldNumber = 4;

        /// <summary>Field number for the "control_module_data_stream_params" field.</summary>
        public const int ControlModuleDataStreamParamsFieldNumber = 5;

        /// <summary>
        /// Single backing slot shared by all five parameter kinds. Its runtime type matches
        /// commandParamsCase_, which each getter checks before casting, so the two fields are
        /// always updated together.
        /// </summary>
        private object? commandParams_;

        /// <summary>Enum of possible cases for the "command_params" oneof.</summary>
        public enum CommandParamsOneofCase
        {
            /// <summary>
            /// No kind set: the state of a new instance, and the state after ClearCommandParams or
            /// after null is assigned to any parameter property.
            /// </summary>
            None = 0,
            /// <summary>
            /// Each non-None value equals its member's field number, so the case and the wire field
            /// agree: ListSubmodulesParams is 1 and is read and written as field 1.
            /// </summary>
            ListSubmodulesParams = 1,
            NotifyModuleCreatedParams = 2,
            ReportSyncStateParams = 3,
            RequestModuleDataStreamParams = 4,
            ControlModuleDataStreamParams = 5,
        }

        /// <summary>
        /// Starting at None means a new message writes no bytes for the oneof.
        /// </summary>
        private CommandParamsOneofCase commandParamsCase_ = CommandParamsOneofCase.None;

        /// <summary>
        /// Shared parser whose factory yields empty instances, which it fills by merging the parsed
        /// input.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pb::MessageParser<BaseModuleCommandParam> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pbr::MessageDescriptor Descriptor
        {
            // Index 0 relies on this message being the first type declared in the descriptor held
            // by BaseModuleCommandsReflection; ListSubmodulesParams reads index 1.
            get { return BaseModuleCommandsReflection.Descriptor.MessageTypes[0]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        pbr::MessageDescriptor pb::IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public BaseModuleCommandParam()
        {
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public BaseModuleCommandParam(BaseModuleCommandParam other)
            : this()
        {
            // Copies only the active member, deep-copying it with its own Clone so that source and
            // copy share no sub-message. When the source is None, nothing is copied and the copy
            // stays None.
            switch (other.CommandParamsCase)
            {
                case CommandParamsOneofCase.ListSubmodulesParams:
                    ListSubmodulesParams = other.ListSubmodulesParams.Clone();
                    break;
                case CommandParamsOneofCase.NotifyModuleCreatedParams:
                    NotifyModuleCreatedParams = other.NotifyModuleCreatedParams.Clone();
                    break;
                case CommandParamsOneofCase.ReportSyncStateParams:
                    ReportSyncStateParams = other.ReportSyncStateParams.Clone();
                    break;
                case CommandParamsOneofCase.RequestModuleDataStreamParams:
                    RequestModuleDataStreamParams = other.RequestModuleDataStreamParams.Clone();
                    break;
                case CommandParamsOneofCase.ControlModuleDataStreamParams:
                    ControlModuleDataStreamParams = other.ControlModuleDataStreamParams.Clone();
                    break;
            }

            // Unknown fields are cloned too, so the copy writes the same bytes as its source.
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public BaseModuleCommandParam Clone()
        {
            // Deep copy through the copy constructor above.
            return new BaseModuleCommandParam(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ListSubmodulesParams? ListSubmodulesParams
        {
            // Returns null both when nothing is set and when another kind is active. For example,
            // after ReportSyncStateParams is set, this getter yields null.
            get { return commandParamsCase_ == CommandParamsOneofCase.ListSubmodulesParams ? (ListSubmodulesParams)commandParams_ : null; }
            set
            {
                // Assigning replaces whatever kind was active, because all five properties write
                // the same slot.
                commandParams_ = value;
                // Null resets the case to None, which empties the oneof even if the active kind
                // was a different one.
                commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.ListSubmodulesParams;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public NotifyModuleCreatedParams? NotifyModuleCreatedParams
        {
            // Like the other parameter getters, the cast only runs when the recorded case matches,
            // so it cannot fail on a member of another kind.
            get { return commandParamsCase_ == CommandParamsOneofCase.NotifyModuleCreatedParams ? (NotifyModuleCreatedParams)commandParams_ : null; }
            set
            {
                commandParams_ = value;
                // For example, with ListSubmodulesParams set, assigning null here leaves nothing
                // set, and ListSubmodulesParams then reads as null too.
                commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.NotifyModuleCreatedParams;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ReportSyncStateParams? ReportSyncStateParams
        {
            get { return commandParamsCase_ == CommandParamsOneofCase.ReportSyncStateParams ? (ReportSyncStateParams)commandParams_ : null; }
            set
            {
                commandParams_ = value;
                commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.ReportSyncStateParams;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public RequestModuleDataStreamParams? RequestModuleDataStreamParams
        {
            get { return commandParamsCase_ == CommandParamsOneofCase.RequestModuleDataStreamParams ? (RequestModuleDataStreamParams)commandParams_ : null; }
            set
            {
                commandParams_ = value;
                commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.RequestModuleDataStreamParams;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ControlModuleDataStreamParams? ControlModuleDataStreamParams
        {
            get { return commandParamsCase_ == CommandParamsOneofCase.ControlModuleDataStreamParams ? (ControlModuleDataStreamParams)commandParams_ : null; }
            set
            {
                commandParams_ = value;
                commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.ControlModuleDataStreamParams;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CommandParamsOneofCase CommandParamsCase
        {
            // Tells which property currently holds a value. Switching on this avoids testing all
            // five properties for null.
            get { return commandParamsCase_; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void ClearCommandParams()
        {
            // Both fields are reset together to keep them consistent, and the old sub-message is
            // no longer referenced.
            commandParamsCase_ = CommandParamsOneofCase.None;
            commandParams_ = null;
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object? other)
        {
            // An argument of any other type becomes null through the 'as' cast and compares
            // unequal.
            return Equals(other as BaseModuleCommandParam);
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(BaseModuleCommandParam? other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            // Only the active kind is non-null on each side. These five checks therefore compare
            // the active members by value, and they fail when one side holds a member the other
            // lacks.
            if (!object.Equals(ListSubmodulesParams, other.ListSubmodulesParams)) return false;
            if (!object.Equals(NotifyModuleCreatedParams, other.NotifyModuleCreatedParams)) return false;
            if (!object.Equals(ReportSyncStateParams, other.ReportSyncStateParams)) return false;
            if (!object.Equals(RequestModuleDataStreamParams, other.RequestModuleDataStreamParams)) return false;
            if (!object.Equals(ControlModuleDataStreamParams, other.ControlModuleDataStreamParams)) return false;
            if (CommandParamsCase != other.CommandParamsCase) return false;
            // Unknown fields count toward equality: two messages with equal known content but
            // different unrecognised fields are unequal.
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            // Each member term is added only for the active kind, so at most one member hash
            // enters.
            if (commandParamsCase_ == CommandParamsOneofCase.ListSubmodulesParams) hash ^= ListSubmodulesParams.GetHashCode();
            if (commandParamsCase_ == CommandParamsOneofCase.NotifyModuleCreatedParams) hash ^= NotifyModuleCreatedParams.GetHashCode();
            if (commandParamsCase_ == CommandParamsOneofCase.ReportSyncStateParams) hash ^= ReportSyncStateParams.GetHashCode();
            if (commandParamsCase_ == CommandParamsOneofCase.RequestModuleDataStreamParams) hash ^= RequestModuleDataStreamParams.GetHashCode();
            if (commandParamsCase_ == CommandParamsOneofCase.ControlModuleDataStreamParams) hash ^= ControlModuleDataStreamParams.GetHashCode();
            // Mixes in the kind number. An empty message with no unknown fields hashes to 1 ^ 0 =
            // 1.
            hash ^= (int)commandParamsCase_;
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            // Renders the message as JSON text for diagnostics; the debugger display calls this.
            return JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output)
        {
            // Hands off to the stream, which reaches InternalWriteTo through IBufferMessage.
            output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
        {
            if (commandParamsCase_ == CommandParamsOneofCase.ListSubmodulesParams)
            {
                // Tag 10 is field 1 with wire type 2 (length-delimited): (1 << 3) | 2 = 10. Tags
                // 18, 26, 34 and 42 below follow the same rule for fields 2 to 5.
                output.WriteRawTag(10);
                // WriteMessage writes the sub-message's length prefix before its bytes.
                output.WriteMessage(ListSubmodulesParams);
            }
            if (commandParamsCase_ == CommandParamsOneofCase.NotifyModuleCreatedParams)
            {
                output.WriteRawTag(18);
                output.WriteMessage(NotifyModuleCreatedParams);
            }
            if (commandParamsCase_ == CommandParamsOneofCase.ReportSyncStateParams)
            {
                output.WriteRawTag(26);
                output.WriteMessage(ReportSyncStateParams);
            }
            if (commandParamsCase_ == CommandParamsOneofCase.RequestModuleDataStreamParams)
            {
                output.WriteRawTag(34);
                output.WriteMessage(RequestModuleDataStreamParams);
            }
            if (commandParamsCase_ == CommandParamsOneofCase.ControlModuleDataStreamParams)
            {
                output.WriteRawTag(42);
                output.WriteMessage(ControlModuleDataStreamParams);
            }
            // Unknown fields are written after the known ones, so they survive a read-then-write
            // round trip.
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (commandParamsCase_ == CommandParamsOneofCase.ListSubmodulesParams)
            {
                // The 1 is the single tag byte, which is enough because every field number here is
                // below 16. ComputeMessageSize adds the length prefix and the sub-message body.
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(ListSubmodulesParams);
            }
            if (commandParamsCase_ == CommandParamsOneofCase.NotifyModuleCreatedParams)
            {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(NotifyModuleCreatedParams);
            }
            if (commandParamsCase_ == CommandParamsOneofCase.ReportSyncStateParams)
            {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(ReportSyncStateParams);
            }
            if (commandParamsCase_ == CommandParamsOneofCase.RequestModuleDataStreamParams)
            {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(RequestModuleDataStreamParams);
            }
            if (commandParamsCase_ == CommandParamsOneofCase.ControlModuleDataStreamParams)
            {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(ControlModuleDataStreamParams);
            }
            if (_unknownFields != null)
            {
                // Unknown fields add their own encoded size, which keeps this total equal to what
                // InternalWriteTo emits.
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(BaseModuleCommandParam? other)
        {
            // Merging null changes nothing.
            if (other == null)
            {
                return;
            }
            // Only the source's active kind is merged; a source in the None state contributes only
            // its unknown fields.
            switch (other.CommandParamsCase)
            {
                case CommandParamsOneofCase.ListSubmodulesParams:
                    // The getter is null both when unset and when another kind is active. In that
                    // case a fresh instance replaces the current member and the source's member is
                    // merged into it; only a matching kind is merged field by field.
                    if (ListSubmodulesParams == null)
                    {
                        ListSubmodulesParams = new ListSubmodulesParams();
                    }
                    ListSubmodulesParams.MergeFrom(other.ListSubmodulesParams);
                    break;
                case CommandParamsOneofCase.NotifyModuleCreatedParams:
                    if (NotifyModuleCreatedParams == null)
                    {
                        NotifyModuleCreatedParams = new NotifyModuleCreatedParams();
                    }
                    NotifyModuleCreatedParams.MergeFrom(other.NotifyModuleCreatedParams);
                    break;
                case CommandParamsOneofCase.ReportSyncStateParams:
                    if (ReportSyncStateParams == null)
                    {
                        ReportSyncStateParams = new ReportSyncStateParams();
                    }
                    ReportSyncStateParams.MergeFrom(other.ReportSyncStateParams);
                    break;
                case CommandParamsOneofCase.RequestModuleDataStreamParams:
                    if (RequestModuleDataStreamParams == null)
                    {
                        RequestModuleDataStreamParams = new RequestModuleDataStreamParams();
                    }
                    RequestModuleDataStreamParams.MergeFrom(other.RequestModuleDataStreamParams);
                    break;
                case CommandParamsOneofCase.ControlModuleDataStreamParams:
                    if (ControlModuleDataStreamParams == null)
                    {
                        ControlModuleDataStreamParams = new ControlModuleDataStreamParams();
                    }
                    ControlModuleDataStreamParams.MergeFrom(other.ControlModuleDataStreamParams);
                    break;
            }          
            // Unknown fields from the source are appended to this message's set, which is created
            // if needed.
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input)
        {
            // Reads through the stream, which reaches InternalMergeFrom through IBufferMessage.
            input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
        {
            uint tag;
            // ReadTag returns 0 at the end of the input, which ends the loop.
            while ((tag = input.ReadTag()) != 0)
            {
                // The low three bits hold the wire type. Type 4 closes a group, so reading stops
                // and control returns to whoever is reading the enclosing data.
                if ((tag & 7) == 4)
                {
                    // Abort on any end group tag.
                    return;
                }
                switch (tag)
                {
                    default:
                        // Tags not listed below are stored rather than dropped, so a later write
                        // emits them again.
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        // A fresh sub-message is built each time this field appears in the input.
                        ListSubmodulesParams subBuilder = new ListSubmodulesParams();
                        // If the same kind is already set, for example from an earlier field 1 in
                        // the same input, its contents are merged in first so that repeated
                        // occurrences combine. If another kind is active, it is discarded when the
                        // setter runs.
                        if (commandParamsCase_ == CommandParamsOneofCase.ListSubmodulesParams)
                        {
                            subBuilder.MergeFrom(ListSubmodulesParams);
                        }
                        // ReadMessage reads the length prefix and then merges exactly that many
                        // bytes into subBuilder.
                        input.ReadMessage(subBuilder);
                        // Assigning through the property records the case and replaces any other
                        // active kind, so across different kinds the last one read wins.
                        ListSubmodulesParams = subBuilder;
                        break;
                    }
                    case 18:
                    {
                        NotifyModuleCreatedParams subBuilder = new NotifyModuleCreatedParams();
                        if (commandParamsCase_ == CommandParamsOneofCase.NotifyModuleCreatedParams)
                        {
                            subBuilder.MergeFrom(NotifyModuleCreatedParams);
                        }
                        input.ReadMessage(subBuilder);
                        NotifyModuleCreatedParams = subBuilder;
                        break;
                    }
                    case 26:
                    {
                        ReportSyncStateParams subBuilder = new ReportSyncStateParams();
                        if (commandParamsCase_ == CommandParamsOneofCase.ReportSyncStateParams)
                        {
                            subBuilder.MergeFrom(ReportSyncStateParams);
                        }
                        input.ReadMessage(subBuilder);
                        ReportSyncStateParams = subBuilder;
                        break;
                    }
                    case 34:
                    {
                        RequestModuleDataStreamParams subBuilder = new RequestModuleDataStreamParams();
                        if (commandParamsCase_ == CommandParamsOneofCase.RequestModuleDataStreamParams)
                        {
                            subBuilder.MergeFrom(RequestModuleDataStreamParams);
                        }
                        input.ReadMessage(subBuilder);
                        RequestModuleDataStreamParams = subBuilder;
                        break;
                    }
                    case 42:
                    {
                        ControlModuleDataStreamParams subBuilder = new ControlModuleDataStreamParams();
                        if (commandParamsCase_ == CommandParamsOneofCase.ControlModuleDataStreamParams)
                        {
                            subBuilder.MergeFrom(ControlModuleDataStreamParams);
                        }
                        input.ReadMessage(subBuilder);
                        ControlModuleDataStreamParams = subBuilder;
                        break;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Factory for empty instances, used by Parser.
        /// </summary>
        private static readonly pb::MessageParser<BaseModuleCommandParam> _parser = new pb::MessageParser<BaseModuleCommandParam>(() => new BaseModuleCommandParam());
    }

    /// <summary>
    /// Parameter für das List-Submodules-Kommando
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class ListSubmodulesParams : pb::IMessage<ListSubmodulesParams>
        , pb::IBufferMessage
    {
        /// <summary>
        /// Unrecognised fields, null until one is read; they are copied, merged, compared and
        /// written the same way as in the outer message.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pb::MessageParser<ListSubmodulesParams> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pbr::MessageDescriptor Descriptor
        {
            // Index 1 relies on this being the second message type declared in the same
            // descriptor.
            get { return BaseModuleCommandsReflection.Descriptor.MessageTypes[1]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        pbr::MessageDescriptor pb::IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ListSubmodulesParams()
        {
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ListSubmodulesParams(ListSubmodulesParams other)
            : this()
        {
            // Strings are immutable, so sharing the reference is enough for an independent copy.
            submoduleType_ = other.submoduleType_;
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ListSubmodulesParams Clone()
        {
            return new ListSubmodulesParams(this);
        }

        /// <summary>Field number for the "submodule_type" field.</summary>
        public const int SubmoduleTypeFieldNumber = 1;

        /// <summary>
        /// Defaults to empty, which is the protobuf default for strings and is never written to the
        /// wire.
        /// </summary>
        private string submoduleType_ = "";

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string SubmoduleType
        {
            get { return submoduleType_; }
            set
            {
                // Rejects null with an exception, so this field is never null and the Length
                // checks below always have a string to read.
                submoduleType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object? other)
        {
            return Equals(other as ListSubmodulesParams);
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(ListSubmodulesParams? other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            // Ordinal string comparison, so values differing only in letter case are unequal.
            if (SubmoduleType != other.SubmoduleType) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            // Skipping the empty value keeps the hash of a default instance with no unknown fields
            // at 1.
            if (SubmoduleType.Length != 0) hash ^= SubmoduleType.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
        {
            // An empty type is left out, so a default instance writes no bytes for this field.
            if (SubmoduleType.Length != 0)
            {
                // Tag 10: field 1, wire type 2 (length-delimited), followed by the UTF-8 bytes
                // with their length prefix.
                output.WriteRawTag(10);
                output.WriteString(SubmoduleType);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (SubmoduleType.Length != 0)
            {
                // For "abc": 1 tag byte, 1 length byte and 3 UTF-8 bytes, 5 in all.
                size += 1 + pb::CodedOutputStream.ComputeStringSize(SubmoduleType);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(ListSubmodulesParams? other)
        {
            if (other == null)
            {
                return;
            }
            // An empty source value leaves the current one in place, because empty cannot be told
            // apart from unset; a non-empty value overwrites it.
            if (other.SubmoduleType.Length != 0)
            {
                SubmoduleType = other.SubmoduleType;
            }
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                // The low three bits are the wire type. Type 4 ends a group and stops reading
                // here.
                if ((tag & 7) == 4)
                {
                    // Abort on any end group tag.
                    return;
                }
                switch (tag)
                {
                    default:
                        // Unrecognised tags, including field 1 sent with a wire type other than 2,
                        // are kept in the unknown set instead of being read as SubmoduleType.
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        // Each occurrence overwrites the last, so the final field 1 in the input
                        // wins. The setter's null check never fails, because ReadString returns a
                        // string.
                        SubmoduleType = input.ReadString();
                        break;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Factory for empty instances, which Parser fills from the input.
        /// </summary>
        private static readonly pb::MessageParser<ListSubmodulesParams> _parser = new pb::MessageParser<ListSubmodulesParams>(() => new ListSubmodulesParams());
    }
    #endregion
}
