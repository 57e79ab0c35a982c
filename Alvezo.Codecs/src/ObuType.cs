/*
 * Numbers the AV1 OBU types by their header code from 0 to 15, with unused codes kept as reserved
 * members so that every four-bit value has a name.
 */
namespace Alvezo.Codecs
{
    /// <summary>
    /// https://aomediacodec.github.io/av1-spec/#obu-element
    /// </summary>
    public enum ObuType
    {
        Reserved0           = 0,
        SequenceHeader      = 1,
        TemporalDelimiter   = 2,
        FrameHeader         = 3,
        TileGroup           = 4,
        Metadata            = 5,
        Frame               = 6,
        RedundantFrameHeader= 7,
        TileList            = 8,
        Reserved9           = 9,
        Reserved10          = 10,
        Reserved11          = 11,
        Reserved12          = 12,
        Reserved13          = 13,
        Reserved14          = 14,
        Padding             = 15
    }
}
