namespace Alvezo.Metadata.MultiFormat.Formats;

public class CodedStream
{
    // uint32 range is 0..4_294_967_295 - only 4 billion. no worries.
    public const int MaxVlqUInt32Bytes = 5;

    // returns how many bytes were written
    public static int WriteVlqUInt32BigEndian(Span<byte> target, uint v)
    {
        int c = 0;

        do
        {
            target[c++] = (byte)((v & 0b_0111_1111) | 0b_1000_0000);
            v >>= 7;
        } while (v > 0);

        // clear topmost bit of last
        target[c - 1] &= 0b0111_1111;
        return c;
    }

    // returns with bytesConsumed 0 when src ends before the value does
    public static uint ReadVlqUInt32BigEndian(ReadOnlySpan<byte> src, out int bytesConsumed)
    {
        uint v = 0;
        bytesConsumed = 0;
        byte read;
        do
        {
            if (bytesConsumed == src.Length)
            {
                bytesConsumed = 0;
                return 0;
            }
            read = src[bytesConsumed];
            v |= (uint)(read & 0b_0111_1111) << (bytesConsumed * 7);
            bytesConsumed++;
        } while ((read & 0b_1000_0000) != 0 && bytesConsumed < MaxVlqUInt32Bytes);

        return v;
    }

    public enum TypeId : byte
    {
        Bool = 1,
        Int = 2,
        Float = 3,
        String = 4,
        Buffer = 5,
        DateTime = 6,
        Uuid = 7,
        List = 8,
        Group = 9,
        TimeSpan = 10,
        DateTimeOffset = 11,
    }
}
