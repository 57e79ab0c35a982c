/*
 * Stores an SKColor as a hexadecimal string of its packed ARGB value and parses it back. Write
 * uses uppercase with no padding, so opaque red gives "FFFF0000" and transparent black gives "0".
 * Any string that fails to parse reads as SKColor.Empty instead of throwing.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using MeldaTroSkia = SkiaSharp;

namespace MeldaTro.Sdk.Utils;

public class JsonStringSKColorConverter : JsonConverter<MeldaTroSkia.SKColor>
{
    public override MeldaTroSkia.SKColor Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var jsonColorString = reader.GetString() ?? string.Empty;
        try
        {
            return new MeldaTroSkia.SKColor(Convert.ToUInt32(jsonColorString, 16));
        }
        catch (Exception ex)
        {
            return MeldaTroSkia.SKColor.Empty;
        }
    }

    public override void Write(Utf8JsonWriter writer, MeldaTroSkia.SKColor value, JsonSerializerOptions options)
    {
        var valueString = ((uint)value).ToString("X");
        writer.WriteStringValue(valueString);
    }
}
