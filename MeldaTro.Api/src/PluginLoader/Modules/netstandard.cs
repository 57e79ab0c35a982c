// Target framework: .NETCoreApp,Version=v10.0
namespace PluginLoader.Modules
{
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class OnFocusNearFarParams : Google.Protobuf.IMessage<OnFocusNearFarParams>, Google.Protobuf.IMessage, System.IEquatable<OnFocusNearFarParams>, Google.Protobuf.IDeepCloneable<OnFocusNearFarParams>, Google.Protobuf.IBufferMessage
    {
        private static readonly Google.Protobuf.MessageParser<OnFocusNearFarParams> _parser = new Google.Protobuf.MessageParser<OnFocusNearFarParams>(() => new OnFocusNearFarParams());
        Google.Protobuf.UnknownFieldSet? _unknownFields;
        public const int SpeedFieldNumber = 1;
        int speed_;
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.MessageParser<OnFocusNearFarParams> Parser { get { return _parser; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor { get { return PTZModuleCommandsReflection.Descriptor.MessageTypes[5]; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor { get { return Descriptor; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OnFocusNearFarParams() { }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OnFocusNearFarParams(OnFocusNearFarParams other) : this()
        {
            speed_ = other.speed_;
            _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OnFocusNearFarParams Clone() { return new OnFocusNearFarParams(this); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int Speed { get { return speed_; } set { speed_ = value; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object? other) { return Equals(other as OnFocusNearFarParams); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(OnFocusNearFarParams? other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (Speed != other.Speed) return false;
            return Equals(_unknownFields, other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Speed != 0) hash ^= Speed.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString() { return Google.Protobuf.JsonFormatter.ToDiagnosticString(this); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(Google.Protobuf.CodedOutputStream output) { output.WriteRawMessage(this); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
        {
            if (Speed != 0)
            {
                output.WriteRawTag(8);
                output.WriteInt32(Speed);
            }
            if (_unknownFields != null) _unknownFields.WriteTo(ref output);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (Speed != 0) size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(Speed);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(OnFocusNearFarParams? other)
        {
            if (other == null) return;
            if (other.Speed != 0) Speed = other.Speed;
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(Google.Protobuf.CodedInputStream input) { input.ReadRawMessage(this); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4) return;
                switch (tag)
                {
                    default:
                        _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                        Speed = input.ReadInt32();
                        break;
                }
            }
        }
    }
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class OnIrisOpenCloseParams : Google.Protobuf.IMessage<OnIrisOpenCloseParams>, Google.Protobuf.IMessage, System.IEquatable<OnIrisOpenCloseParams>, Google.Protobuf.IDeepCloneable<OnIrisOpenCloseParams>, Google.Protobuf.IBufferMessage
    {
        private static readonly Google.Protobuf.MessageParser<OnIrisOpenCloseParams> _parser = new Google.Protobuf.MessageParser<OnIrisOpenCloseParams>(() => new OnIrisOpenCloseParams());
        Google.Protobuf.UnknownFieldSet? _unknownFields;
        public const int SpeedFieldNumber = 1;
        int speed_;
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.MessageParser<OnIrisOpenCloseParams> Parser { get { return _parser; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor { get { return PTZModuleCommandsReflection.Descriptor.MessageTypes[6]; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor { get { return Descriptor; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OnIrisOpenCloseParams() { }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OnIrisOpenCloseParams(OnIrisOpenCloseParams other) : this()
        {
            speed_ = other.speed_;
            _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OnIrisOpenCloseParams Clone() { return new OnIrisOpenCloseParams(this); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int Speed { get { return speed_; } set { speed_ = value; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object? other) { return Equals(other as OnIrisOpenCloseParams); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(OnIrisOpenCloseParams? other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (Speed != other.Speed) return false;
            return Equals(_unknownFields, other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Speed != 0) hash ^= Speed.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString() { return Google.Protobuf.JsonFormatter.ToDiagnosticString(this); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(Google.Protobuf.CodedOutputStream output) { output.WriteRawMessage(this); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
        {
            if (Speed != 0)
            {
                output.WriteRawTag(8);
                output.WriteInt32(Speed);
            }
            if (_unknownFields != null) _unknownFields.WriteTo(ref output);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (Speed != 0) size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(Speed);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(OnIrisOpenCloseParams? other)
        {
            if (other == null) return;
            if (other.Speed != 0) Speed = other.Speed;
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(Google.Protobuf.CodedInputStream input) { input.ReadRawMessage(this); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4) return;
                switch (tag)
                {
                    default:
                        _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                        Speed = input.ReadInt32();
                        break;
                }
            }
        }
    }
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class OnHomePosParams : Google.Protobuf.IMessage<OnHomePosParams>, Google.Protobuf.IMessage, System.IEquatable<OnHomePosParams>, Google.Protobuf.IDeepCloneable<OnHomePosParams>, Google.Protobuf.IBufferMessage
    {
        private static readonly Google.Protobuf.MessageParser<OnHomePosParams> _parser = new Google.Protobuf.MessageParser<OnHomePosParams>(() => new OnHomePosParams());
        Google.Protobuf.UnknownFieldSet? _unknownFields;
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.MessageParser<OnHomePosParams> Parser { get { return _parser; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor { get { return PTZModuleCommandsReflection.Descriptor.MessageTypes[7]; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor { get { return Descriptor; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OnHomePosParams() { }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OnHomePosParams(OnHomePosParams other) : this()
        {
            _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OnHomePosParams Clone() { return new OnHomePosParams(this); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object? other) { return Equals(other as OnHomePosParams); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(OnHomePosParams? other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            return Equals(_unknownFields, other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString() { return Google.Protobuf.JsonFormatter.ToDiagnosticString(this); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(Google.Protobuf.CodedOutputStream output) { output.WriteRawMessage(this); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
        {
            if (_unknownFields != null) _unknownFields.WriteTo(ref output);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(OnHomePosParams? other)
        {
            if (other == null) return;
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(Google.Protobuf.CodedInputStream input) { input.ReadRawMessage(this); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4) return;
                _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            }
        }
    }
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class OnSpecialFunctionsParams : Google.Protobuf.IMessage<OnSpecialFunctionsParams>, Google.Protobuf.IMessage, System.IEquatable<OnSpecialFunctionsParams>, Google.Protobuf.IDeepCloneable<OnSpecialFunctionsParams>, Google.Protobuf.IBufferMessage
    {
        private static readonly Google.Protobuf.MessageParser<OnSpecialFunctionsParams> _parser = new Google.Protobuf.MessageParser<OnSpecialFunctionsParams>(() => new OnSpecialFunctionsParams());
        Google.Protobuf.UnknownFieldSet? _unknownFields;
        int _hasBits0;
        public const int KeyTypeFieldNumber = 1;
        global::PluginLoader.Enums.FunctionKeyType keyType_;
        public const int StateFieldNumber = 2;
        bool state_;
        public const int SpecialKeyFieldNumber = 3;
        static readonly int SpecialKeyDefaultValue = 0;
        int specialKey_;
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.MessageParser<OnSpecialFunctionsParams> Parser { get { return _parser; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor { get { return PTZModuleCommandsReflection.Descriptor.MessageTypes[8]; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor { get { return Descriptor; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OnSpecialFunctionsParams() { }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OnSpecialFunctionsParams(OnSpecialFunctionsParams other) : this()
        {
            _hasBits0 = other._hasBits0;
            keyType_ = other.keyType_;
            state_ = other.state_;
            specialKey_ = other.specialKey_;
            _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OnSpecialFunctionsParams Clone() { return new OnSpecialFunctionsParams(this); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::PluginLoader.Enums.FunctionKeyType KeyType { get { return keyType_; } set { keyType_ = value; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool State { get { return state_; } set { state_ = value; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int SpecialKey
        {
            get
            {
                if ((_hasBits0 & 1) != 0) return specialKey_;
                return SpecialKeyDefaultValue;
            }
            set
            {
                _hasBits0 |= 1;
                specialKey_ = value;
            }
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool HasSpecialKey { get { return (_hasBits0 & 1) != 0; } }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void ClearSpecialKey() { _hasBits0 &= ~1; }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object? other) { return Equals(other as OnSpecialFunctionsParams); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(OnSpecialFunctionsParams? other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (KeyType != other.KeyType) return false;
            if (State != other.State) return false;
            if (SpecialKey != other.SpecialKey) return false;
            return Equals(_unknownFields, other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (KeyType != 0) hash ^= KeyType.GetHashCode();
            if (State) hash ^= State.GetHashCode();
            if (HasSpecialKey) hash ^= SpecialKey.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString() { return Google.Protobuf.JsonFormatter.ToDiagnosticString(this); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(Google.Protobuf.CodedOutputStream output) { output.WriteRawMessage(this); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
        {
            if (KeyType != 0)
            {
                output.WriteRawTag(8);
                output.WriteEnum((int)KeyType);
            }
            if (State)
            {
                output.WriteRawTag(16);
                output.WriteBool(State);
            }
            if (HasSpecialKey)
            {
                output.WriteRawTag(24);
                output.WriteInt32(SpecialKey);
            }
            if (_unknownFields != null) _unknownFields.WriteTo(ref output);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (KeyType != 0) size += 1 + Google.Protobuf.CodedOutputStream.ComputeEnumSize((int)KeyType);
            if (State) size += 1 + 1;
            if (HasSpecialKey) size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(SpecialKey);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(OnSpecialFunctionsParams? other)
        {
            if (other == null) return;
            if (other.KeyType != 0) KeyType = other.KeyType;
            if (other.State) State = other.State;
            if (other.HasSpecialKey) SpecialKey = other.SpecialKey;
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(Google.Protobuf.CodedInputStream input) { input.ReadRawMessage(this); }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4) return;
                switch (tag)
                {
                    default:
                        _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                        KeyType = (global::PluginLoader.Enums.FunctionKeyType)input.ReadEnum();
                        break;
                    case 16:
                        State = input.ReadBool();
                        break;
                    case 24:
                        SpecialKey = input.ReadInt32();
                        break;
                }
            }
        }
    }
}
