namespace Alvezo.Codecs;

/// <summary>
/// AV1 OBU (Open Bitstream Unit): header, size and payload position
/// </summary>
public class AV1Obu
{
    private bool forbiddenBit;
    private bool extensionFlag;
    private bool hasSizeField;
    private bool reservedBit;

    public ObuType ObuType { get; private set; }
    public int Offset { get; private set; }
    public long ObuSize { get; private set; }
    public long HeaderSize { get; private set; }

    public long TotalSize => HeaderSize + ObuSize;

    /// <summary>
    /// ObuSize is set to -1 when the size field is truncated or runs past the buffer, which marks
    /// the OBU invalid.
    /// </summary>
    public bool Valid => !forbiddenBit && ObuSize >= 0;

    /// <summary>
    /// Offset to payload data (after header)  
    /// </summary>
    public int PayloadOffset { get; private set; }

    public bool IsSeqHdr => ObuType == ObuType.SequenceHeader;
    public bool IsTemporalDelimiter => ObuType == ObuType.TemporalDelimiter;


    /// <summary>
    /// For Frame OBU: extract frame header OBU from payload
    /// IMPORTANT: Must check both OBU_FRAME and OBU_FRAME_HEADER types
    /// </summary>
    public bool IsKeyFrame { get; private set; } = false;
    public bool IsFrame { get; private set; } = false;
    public string Typename { get { return GetObuTypeName(ObuType); } }

    public long DataOffset => PayloadOffset;

    /// <summary>
    /// Parses the 1- or 2-byte header and the optional LEB128 size. An offset past the end returns
    /// early, with size 0 and Valid true.
    /// </summary>
    public AV1Obu(ReadOnlyMemory<byte> data, int startOffset)
    {
        int pos = startOffset;

        if (pos >= data.Length) return;

        Offset = startOffset;

        // === OBU HEADER (1 or 2 bytes) ===
        byte headerByte = data.Span[pos++];

        // Weitere Felder
        forbiddenBit = (headerByte & 0x80) != 0;
        // Header byte layout: forbidden(1) type(4) extension(1) has_size(1) reserved(1). For
        // example, 0x12 gives type 2 with the size field flag set.
        ObuType = (ObuType)((headerByte >> 3) & 0x0F);
        extensionFlag = (headerByte & 0x04) != 0;
        hasSizeField = (headerByte & 0x02) != 0;
        reservedBit = (headerByte & 0x01) != 0;

        if (extensionFlag)
        {
            // Skip extension byte (temporal_id + spatial_id)
            if (pos >= data.Length) return;
            pos++;
        }

        // === OBU SIZE (LEB128) ===
        if (hasSizeField)
        {
            ObuSize = ReadLeb128(data, ref pos);
            // This check rejects a declared size that would run past the buffer, so a Slice using
            // TotalSize stays in range.
            if (ObuSize < 0 || pos + ObuSize > data.Length)
            {
                ObuSize = -1;
                return;
            }
            
            HeaderSize = pos - startOffset;
            PayloadOffset = pos;
        }
        else
        {
            // No size field = rest of data is this OBU
            HeaderSize = pos - startOffset;
            PayloadOffset = pos;
            // Without a size field, the OBU runs to the end of the buffer, so it must be the last
            // one.
            ObuSize = data.Length - pos;
        }

        DetectFrameType(data, pos);
    }

    /// <summary>
    /// Detect frame type for OBU_FRAME and OBU_FRAME_HEADER
    /// </summary>
    private void DetectFrameType(ReadOnlyMemory<byte> data, int payloadStart)
    {
        // OBU_FRAME: frame_header is embedded at start of payload
        // OBU_FRAME_HEADER: direct frame header
        if (ObuType == ObuType.Frame)
        {
            IsFrame = true;
            // Frame contains: frame_header (variable length) + tile_group(s)
            ParseFrameHeader(data, payloadStart);
        }
        else if (ObuType == ObuType.FrameHeader)
        {
            IsFrame = true;
            ParseFrameHeader(data, payloadStart);
        }
    }

    /// <summary>
    /// Parse frame_header (simplified version)
    /// frame_header starts after show_existing_frame bit:
    /// - show_existing_frame (1 bit)
    /// - If show_existing_frame=0: frame_type (2 bits)
    /// </summary>
    private void ParseFrameHeader(ReadOnlyMemory<byte> data, int offset)
    {
        // An empty payload leaves IsKeyFrame false.
        if (offset >= data.Length || ObuSize < 1) return;

        try
        {
            // Create BitReader starting at frame_header position
            var br = new BitReader(data, offset, (int)Math.Min(ObuSize, data.Length - offset));

            // show_existing_frame: MUST be first bit
            bool show_existing = br.ReadBit();

            if (show_existing)
            {
                // Frame displays a decoded frame, no type info needed
                IsKeyFrame = false;
                return;
            }

            // If not show_existing, frame_type is next (2 bits)
            int frame_type = br.ReadBits(2);
            // 0=KEY_FRAME, 1=INTER_FRAME, 2=INTRA_ONLY_FRAME, 3=SWITCH_FRAME
            
            IsKeyFrame = (frame_type == 0);
        }
        catch
        {
            IsKeyFrame = false;
        }
    }

    /// <summary>
    /// Read LEB128 encoded integer (variable-length, little-endian, 7 bits per byte)
    /// </summary>
    private static long ReadLeb128(ReadOnlyMemory<byte> data, ref int offset)
    {
        // Reads at most 8 bytes, giving up to 56 bits. Each byte adds its low 7 bits, and a set
        // high bit means another byte follows. For example, 0xE5 0x8E 0x26 gives 0x65 + (0x0E<<7)
        // + (0x26<<14) = 624485.
        long value = 0;
        int shift = 0;

        for (int i = 0; i < 8; i++)
        {
            // Returns -1 on a truncated value; the caller treats this as invalid.
            if (offset >= data.Length) return -1;

            byte b = data.Span[offset++];
            value |= (long)(b & 0x7F) << shift;

            if ((b & 0x80) == 0) break;

            shift += 7;
        }

        return value;
    }

    /// <summary>
    /// Convert OBU type to readable name
    /// </summary>
    public static string GetObuTypeName(ObuType type)
    {
        return type switch
        {
            ObuType.SequenceHeader => "SEQ_HDR",
            ObuType.TemporalDelimiter => "TEMP_DELIM",
            ObuType.FrameHeader => "FRAME_HDR",
            ObuType.TileGroup => "TILE_GRP",
            ObuType.Metadata => "METADATA",
            ObuType.Frame => "FRAME",
            ObuType.RedundantFrameHeader => "REDUND_FRM_HDR",
            ObuType.TileList => "TILE_LIST",
            ObuType.Padding => "PADDING",
            _ => "RESERVED",
        };
    }
    /// <summary>
    /// Get detailed description of OBU type
    /// </summary>
    public static string GetObuDescription(ObuType type)
    {
        return type switch
        {
            ObuType.SequenceHeader => "Sequence Header",
            ObuType.TemporalDelimiter => "Temporal Delimiter",
            ObuType.FrameHeader => "Frame Header",
            ObuType.TileGroup => "Tile Group",
            ObuType.Metadata => "Metadata",
            ObuType.Frame => "Frame (header + tiles)",
            ObuType.RedundantFrameHeader => "Redundant Frame Header",
            ObuType.TileList => "Tile List",
            ObuType.Padding => "Padding",
            _ => "Reserved/Unknown",
        };
    }
}
