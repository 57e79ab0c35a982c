/*
 * Wraps JsonSerializer in a try-pattern with case-insensitive property matching, reporting failure
 * as false instead of throwing.
 */
using System.Text.Json;

namespace Alvezo.GHub.Sdk.Extensions;

public static class JsonExtensions
{
    public static bool TryDeserialize<T>(this string jsonData, out T data)
    {
        data = default!;

        try
        {
            var result = JsonSerializer.Deserialize<T>(jsonData, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
            
            // The JSON text "null" deserializes without error to null, so it is also reported as
            // failure and data stays at its default.
            if (result is null)
            {
                return false;
            }
            
            data = result;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
