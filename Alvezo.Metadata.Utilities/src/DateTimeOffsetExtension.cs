/*
 * Extension methods convert between DateTimeOffset and Unix epoch milliseconds, and format a
 * timestamp as UTC text to the millisecond.
 */
namespace Alvezo.Metadata.Utilities;

public static class DateTimeOffsetExtension
{
    public static long ToUnixMilliseconds(this DateTimeOffset dto)
    {
        return dto.ToUnixTimeMilliseconds();
    }

    public static DateTimeOffset FromUnixMilliseconds(this long unixMilliseconds)
    {
        return DateTimeOffset.FromUnixTimeMilliseconds(unixMilliseconds);
    }

    public static string ExcatTimeStr(this DateTimeOffset dto)
    {
        // UtcDateTime drops the offset, so 14:00 at +02:00 prints as 12:00:00.000.
        return dto.UtcDateTime.ToString("HH:mm:ss.fff");
    }

    public static string ExcatDateTimeStr(this DateTimeOffset dto)
    {
        return dto.UtcDateTime.ToString("yyyyMMdd_HHmmss.fff");
    }
}
