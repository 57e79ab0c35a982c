/*
 * Gives cheap views over UTF-8 bytes and recognises a fixed set of namespace URIs by their raw
 * bytes. Utf8String wraps a slice of a shared byte buffer and compares it byte for byte. It only
 * decodes the slice to a .NET string when Value or EqualsString needs one, and then keeps the
 * decoded text. OnvifNs turns a URI's bytes into a small integer code with Match and back into its
 * text with GetUri, so callers can compare namespaces as integers instead of strings.
 */
using System;
using System.Runtime.CompilerServices;

namespace MeldaTro.PluginLoader.Metadata.Utf8Cursor;

/// <summary>
/// Holds no copy of the bytes: Span slices the shared buffer on each use, so offset and length must
/// lie inside it or slicing throws.
/// </summary>
internal struct Utf8String : IEquatable<Utf8String>
{
    private readonly ReadOnlyMemory<byte> _memory;
    private readonly int _offset;
    private readonly int _length;
    /// <summary>
    /// Decoded text, filled on the first read of Value; because this is a struct, the cache belongs
    /// to the instance that did the read.
    /// </summary>
    private string _cached;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Utf8String(ReadOnlyMemory<byte> memory, int offset, int length)
    {
        _memory = memory;
        _offset = offset;
        _length = length;
        _cached = null;
    }

    public string Value
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get
        {
            if (_cached != null)
                return _cached;

            // An empty slice returns string.Empty without decoding and without filling the cache.
            if (_length == 0)
                return string.Empty;

            var s = System.Text.Encoding.UTF8.GetString(_memory.Span.Slice(_offset, _length));
            _cached = s;
            return s;
        }
    }

    public int Length => _length;
    public bool IsEmpty => _length == 0;
    public ReadOnlySpan<byte> Span => _memory.Span.Slice(_offset, _length);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Equals(Utf8String other)
        => _length == other._length && Span.SequenceEqual(other.Span);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool EqualsBytes(ReadOnlySpan<byte> bytes)
        => _length == bytes.Length && Span.SequenceEqual(bytes);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool EqualsString(string str)
        => _cached == str ? true : (_cached ?? (_cached = Value)) == str;

    public override string ToString() => Value;
}

internal static class OnvifNs
{
    public const int Unknown    = 0;
    public const int Schema     = 1;
    public const int Analytics  = 2;
    public const int Device     = 3;
    public const int Addressing = 4;
    public const int Envelope   = 5;
    public const int XmlnsNs    = 6;

    private static readonly byte[] SchemaBytes     = "http://www.onvif.org/ver10/schema"u8.ToArray();
    private static readonly byte[] AnalyticsBytes  = "http://www.onvif.org/ver20/analytics"u8.ToArray();
    private static readonly byte[] DeviceBytes     = "http://www.onvif.org/ver10/device/wsdl"u8.ToArray();
    private static readonly byte[] AddressingBytes = "http://schemas.xmlsoap.org/ws/2004/08/addressing"u8.ToArray();
    private static readonly byte[] EnvelopeBytes   = "http://schemas.xmlsoap.org/soap/envelope/"u8.ToArray();
    private static readonly byte[] XmlnsBytes      = "http://www.w3.org/2000/xmlns/"u8.ToArray();

    /// <summary>
    /// Each check is an exact whole-span comparison, so their order does not change the result; a
    /// prefix of a known URI, or one with trailing bytes, gives Unknown.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int Match(ReadOnlySpan<byte> bytes)
    {
        if (bytes.SequenceEqual(SchemaBytes))     return Schema;
        if (bytes.SequenceEqual(AnalyticsBytes))  return Analytics;
        if (bytes.SequenceEqual(XmlnsBytes))      return XmlnsNs;
        if (bytes.SequenceEqual(DeviceBytes))     return Device;
        if (bytes.SequenceEqual(AddressingBytes)) return Addressing;
        if (bytes.SequenceEqual(EnvelopeBytes))   return Envelope;
        return Unknown;
    }

    /// <summary>
    /// Inverse of Match for every known code; Unknown or any other number yields an empty string.
    /// </summary>
    public static string GetUri(int ns) => ns switch
    {
        Schema     => "http://www.onvif.org/ver10/schema",
        Analytics  => "http://www.onvif.org/ver20/analytics",
        Device     => "http://www.onvif.org/ver10/device/wsdl",
        Addressing => "http://schemas.xmlsoap.org/ws/2004/08/addressing",
        Envelope   => "http://schemas.xmlsoap.org/soap/envelope/",
        XmlnsNs    => "http://www.w3.org/2000/xmlns/",
        _          => string.Empty
    };
}
