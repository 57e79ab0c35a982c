/*
 * Defines four protocol buffer message classes for command parameters: one carries path, request
 * method, body and options values, and three each carry a single integer Speed. Serialization goes
 * through Google.Protobuf. WriteTo hands the message to the output stream, which calls back into
 * InternalWriteTo, and MergeFrom(CodedInputStream) drives InternalMergeFrom in the same way.
 * CalculateSize must agree byte for byte with what InternalWriteTo emits. Fields at their default
 * (empty string or zero) are never written and never merged, so a default cannot be told apart
 * from an absent field. Unrecognized wire fields are kept, written back out, and counted in
 * equality and hashing.
 */
using System;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using PluginLoader.Enums;

namespace PluginLoader.Modules;

//HTTPCommand Params
[DebuggerDisplay("{ToString(),nq}")]
public sealed partial class OnHTTPCommandParams : IMessage<OnHTTPCommandParams>, IEquatable<OnHTTPCommandParams>, IDeepCloneable<OnHTTPCommandParams>, IBufferMessage
{
    /// <summary>
    /// Each wire tag is the field number shifted left three bits, ORed with the wire type. So Path
    /// (1, length-delimited type 2) gives tag 10, Method (2, varint type 0) gives 16, Body gives 26
    /// and Options gives 34. These are the tags the reader and writer below use.
    /// </summary>
    public const int PathFieldNumber = 1;
    public const int MethodFieldNumber = 2;
    public const int BodyFieldNumber = 3;
    public const int OptionsFieldNumber = 4;

    /// <summary>
    /// The factory makes a fresh empty message for each parse, so parsed results never share state.
    /// </summary>
    private static readonly MessageParser<OnHTTPCommandParams> _parser = new MessageParser<OnHTTPCommandParams>(() => new OnHTTPCommandParams());
    /// <summary>
    /// Stays null until an unrecognized field is read or merged, which is why every use of it is
    /// null-checked or null-tolerant.
    /// </summary>
    private UnknownFieldSet _unknownFields;
    private string path_ = "";
    private RequestMethod method_;
    private string body_ = "";
    private string options_ = "";

    public static MessageParser<OnHTTPCommandParams> Parser => _parser;

    /// <summary>
    /// The descriptor is looked up by position in the reflection descriptor's message list, so the
    /// index must match this message's place there.
    /// </summary>
    public static MessageDescriptor Descriptor => PTZModuleCommandsReflection.Descriptor.MessageTypes[1];

    MessageDescriptor IMessage.Descriptor => Descriptor;

    public OnHTTPCommandParams()
    {
    }

    /// <summary>
    /// Strings are immutable and can be shared, but the unknown-field set is cloned so later merges
    /// into the copy leave the source untouched.
    /// </summary>
    public OnHTTPCommandParams(OnHTTPCommandParams other) : this()
    {
        path_ = other.path_;
        method_ = other.method_;
        body_ = other.body_;
        options_ = other.options_;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    public OnHTTPCommandParams Clone() => new OnHTTPCommandParams(this);

    public string Path
    {
        get => path_;
        // Null throws; the empty string is the unset value and is skipped when writing.
        set => path_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    public RequestMethod Method
    {
        get => method_;
        set => method_ = value;
    }

    public string Body
    {
        get => body_;
        set => body_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    public string Options
    {
        get => options_;
        set => options_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    public override bool Equals(object other) => Equals(other as OnHTTPCommandParams);

    public bool Equals(OnHTTPCommandParams other)
    {
        if (other is null)
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if (Path != other.Path || Method != other.Method || Body != other.Body || Options != other.Options)
        {
            return false;
        }
        // object.Equals treats two null sets as equal, so messages without unknown fields compare
        // by their four known fields alone.
        return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode()
    {
        // Only non-default fields are mixed in, matching what Equals and the writer consider set.
        // A message with every field at its default and no unknown fields hashes to 1.
        int hash = 1;
        if (Path.Length != 0) hash ^= Path.GetHashCode();
        if (Method != 0) hash ^= Method.GetHashCode();
        if (Body.Length != 0) hash ^= Body.GetHashCode();
        if (Options.Length != 0) hash ^= Options.GetHashCode();
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

    /// <summary>
    /// Runs when the output stream calls back after WriteTo. Unknown fields are appended after the
    /// known ones, so they survive a read-then-write round trip.
    /// </summary>
    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        if (Path.Length != 0)
        {
            output.WriteRawTag(10);
            output.WriteString(Path);
        }
        // The enum's zero member is never written and reads back as the default.
        if (Method != 0)
        {
            output.WriteRawTag(16);
            output.WriteEnum((int)Method);
        }
        if (Body.Length != 0)
        {
            output.WriteRawTag(26);
            output.WriteString(Body);
        }
        if (Options.Length != 0)
        {
            output.WriteRawTag(34);
            output.WriteString(Options);
        }
        _unknownFields?.WriteTo(ref output);
    }

    public int CalculateSize()
    {
        int size = 0;
        // Each field costs one tag byte, because field numbers below 16 fit in a single-byte tag.
        // It also costs a length prefix plus its UTF-8 bytes, so a Path of "ab" adds 1 + 1 + 2 =
        // 4.
        if (Path.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Path);
        if (Method != 0) size += 1 + CodedOutputStream.ComputeEnumSize((int)Method);
        if (Body.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Body);
        if (Options.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Options);
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    public void MergeFrom(OnHTTPCommandParams other)
    {
        // A null source leaves this message unchanged.
        if (other == null)
        {
            return;
        }
        // Only non-default source fields overwrite, so merging a source whose Body is empty keeps
        // this message's Body.
        if (other.Path.Length != 0) Path = other.Path;
        if (other.Method != 0) Method = other.Method;
        if (other.Body.Length != 0) Body = other.Body;
        if (other.Options.Length != 0) Options = other.Options;
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        // ReadTag yields 0 at the end of input, which ends the loop.
        while ((tag = input.ReadTag()) != 0)
        {
            // Wire type 4 marks an end-group tag; returning here stops at that boundary when the
            // message is nested in a group.
            if ((tag & 7) == 4)
            {
                return;
            }
            switch (tag)
            {
                // A field seen more than once is reassigned each time, so the last occurrence
                // wins.
                case 10:
                    Path = input.ReadString();
                    break;
                case 16:
                    // The integer is cast without a range check, so a number RequestMethod does
                    // not define is kept as is.
                    Method = (RequestMethod)input.ReadEnum();
                    break;
                case 26:
                    Body = input.ReadString();
                    break;
                case 34:
                    Options = input.ReadString();
                    break;
                // Any other tag is stored in the unknown-field set rather than dropped. This
                // includes a known field number arriving with an unexpected wire type.
                default:
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
            }
        }
    }
}

//OnPan Params
[DebuggerDisplay("{ToString(),nq}")]
public sealed partial class OnPanParams : IMessage<OnPanParams>, IEquatable<OnPanParams>, IDeepCloneable<OnPanParams>, IBufferMessage
{
    public const int SpeedFieldNumber = 1;

    private static readonly MessageParser<OnPanParams> _parser = new MessageParser<OnPanParams>(() => new OnPanParams());
    private UnknownFieldSet _unknownFields;
    private int speed_;

    public static MessageParser<OnPanParams> Parser => _parser;

    public static MessageDescriptor Descriptor => PTZModuleCommandsReflection.Descriptor.MessageTypes[2];

    MessageDescriptor IMessage.Descriptor => Descriptor;

    public OnPanParams()
    {
    }

    public OnPanParams(OnPanParams other) : this()
    {
        // Copying the int and cloning the unknown fields gives a copy that is independent of the
        // source.
        speed_ = other.speed_;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    public OnPanParams Clone() => new OnPanParams(this);

    public int Speed
    {
        get => speed_;
        set => speed_ = value;
    }

    public override bool Equals(object other) => Equals(other as OnPanParams);

    public bool Equals(OnPanParams other)
    {
        if (other is null)
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if (Speed != other.Speed)
        {
            return false;
        }
        return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode()
    {
        int hash = 1;
        // A Speed of 0 contributes nothing, consistent with it never being written.
        if (Speed != 0) hash ^= Speed.GetHashCode();
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        // A message with Speed 0 and no unknown fields encodes to zero bytes.
        if (Speed != 0)
        {
            // Tag 8 is field 1 with varint wire type 0.
            output.WriteRawTag(8);
            // Negative values are sign-extended, so they take a ten-byte varint.
            output.WriteInt32(Speed);
        }
        _unknownFields?.WriteTo(ref output);
    }

    public int CalculateSize()
    {
        int size = 0;
        // Speed 300 needs a two-byte varint, giving 1 + 2 = 3 bytes; Speed -1 gives 1 + 10 = 11.
        if (Speed != 0) size += 1 + CodedOutputStream.ComputeInt32Size(Speed);
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    public void MergeFrom(OnPanParams other)
    {
        if (other == null)
        {
            return;
        }
        // Because zero is skipped, a merge can never reset Speed back to 0.
        if (other.Speed != 0) Speed = other.Speed;
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
            if ((tag & 7) == 4)
            {
                return;
            }
            // Only tag 8 sets Speed; a field-1 value sent as length-delimited (tag 10) lands in
            // the unknown fields instead.
            if (tag == 8)
            {
                Speed = input.ReadInt32();
            }
            else
            {
                _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            }
        }
    }
}

//OnTilt Params
[DebuggerDisplay("{ToString(),nq}")]
public sealed partial class OnTiltParams : IMessage<OnTiltParams>, IEquatable<OnTiltParams>, IDeepCloneable<OnTiltParams>, IBufferMessage
{
    public const int SpeedFieldNumber = 1;

    private static readonly MessageParser<OnTiltParams> _parser = new MessageParser<OnTiltParams>(() => new OnTiltParams());
    private UnknownFieldSet _unknownFields;
    private int speed_;

    public static MessageParser<OnTiltParams> Parser => _parser;

    /// <summary>
    /// Position 3 in the reflection descriptor's message list; it must stay in step with that list.
    /// </summary>
    public static MessageDescriptor Descriptor => PTZModuleCommandsReflection.Descriptor.MessageTypes[3];

    MessageDescriptor IMessage.Descriptor => Descriptor;

    public OnTiltParams()
    {
    }

    public OnTiltParams(OnTiltParams other) : this()
    {
        speed_ = other.speed_;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    public OnTiltParams Clone() => new OnTiltParams(this);

    public int Speed
    {
        get => speed_;
        set => speed_ = value;
    }

    public override bool Equals(object other) => Equals(other as OnTiltParams);

    public bool Equals(OnTiltParams other)
    {
        if (other is null)
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if (Speed != other.Speed)
        {
            return false;
        }
        return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode()
    {
        int hash = 1;
        // The hash starts at 1 and XORs in only non-default parts, so equal messages always hash
        // alike.
        if (Speed != 0) hash ^= Speed.GetHashCode();
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        // Zero is omitted, so reading an empty buffer produces an equal message with Speed 0.
        if (Speed != 0)
        {
            output.WriteRawTag(8);
            output.WriteInt32(Speed);
        }
        _unknownFields?.WriteTo(ref output);
    }

    public int CalculateSize()
    {
        int size = 0;
        // Positive speeds below 128 fit in one varint byte, so they total 2 bytes with the tag.
        if (Speed != 0) size += 1 + CodedOutputStream.ComputeInt32Size(Speed);
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    public void MergeFrom(OnTiltParams other)
    {
        if (other == null)
        {
            return;
        }
        // Fields are merged rather than replaced, so unknown fields from both messages are
        // combined.
        if (other.Speed != 0) Speed = other.Speed;
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
            if ((tag & 7) == 4)
            {
                return;
            }
            // The tag compared here must equal the one InternalWriteTo writes, or Speed would
            // round-trip into the unknown fields.
            if (tag == 8)
            {
                Speed = input.ReadInt32();
            }
            else
            {
                _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            }
        }
    }
}

//OnZoomInOut Params
[DebuggerDisplay("{ToString(),nq}")]
public sealed partial class OnZoomInOutParams : IMessage<OnZoomInOutParams>, IEquatable<OnZoomInOutParams>, IDeepCloneable<OnZoomInOutParams>, IBufferMessage
{
    public const int SpeedFieldNumber = 1;

    private static readonly MessageParser<OnZoomInOutParams> _parser = new MessageParser<OnZoomInOutParams>(() => new OnZoomInOutParams());
    private UnknownFieldSet _unknownFields;
    private int speed_;

    public static MessageParser<OnZoomInOutParams> Parser => _parser;

    /// <summary>
    /// Position 4 in the same descriptor list.
    /// </summary>
    public static MessageDescriptor Descriptor => PTZModuleCommandsReflection.Descriptor.MessageTypes[4];

    MessageDescriptor IMessage.Descriptor => Descriptor;

    public OnZoomInOutParams()
    {
    }

    public OnZoomInOutParams(OnZoomInOutParams other) : this()
    {
        speed_ = other.speed_;
        // The clone keeps unknown fields, so re-serializing the copy reproduces them.
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    public OnZoomInOutParams Clone() => new OnZoomInOutParams(this);

    public int Speed
    {
        get => speed_;
        set => speed_ = value;
    }

    public override bool Equals(object other) => Equals(other as OnZoomInOutParams);

    public bool Equals(OnZoomInOutParams other)
    {
        if (other is null)
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if (Speed != other.Speed)
        {
            return false;
        }
        return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode()
    {
        int hash = 1;
        // Unknown fields take part in the hash just as they do in Equals.
        if (Speed != 0) hash ^= Speed.GetHashCode();
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        // Same single-field encoding as the other speed messages: tag 8 followed by a varint.
        if (Speed != 0)
        {
            output.WriteRawTag(8);
            output.WriteInt32(Speed);
        }
        _unknownFields?.WriteTo(ref output);
    }

    public int CalculateSize()
    {
        int size = 0;
        // Kept in step with InternalWriteTo so the length the stream expects matches what is
        // written.
        if (Speed != 0) size += 1 + CodedOutputStream.ComputeInt32Size(Speed);
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    public void MergeFrom(OnZoomInOutParams other)
    {
        if (other == null)
        {
            return;
        }
        // A null source returns early, before the unknown-field merge.
        if (other.Speed != 0) Speed = other.Speed;
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
            if ((tag & 7) == 4)
            {
                return;
            }
            // Any tag other than 8 is preserved through UnknownFieldSet.MergeFieldFrom, which
            // reads past the field's bytes.
            if (tag == 8)
            {
                Speed = input.ReadInt32();
            }
            else
            {
                _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            }
        }
    }
}
