/*
 * Protobuf-generated enums describing video: the codec of a stream or preview, an FPS type and a
 * frame's kind. OriginalName keeps each .proto spelling, while the numbers are what gets encoded.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Models.PluginLoader {
  #region Enums
  public enum CodecType {
    [pbr::OriginalName("RAW")] Raw = 0,
    [pbr::OriginalName("JPG")] Jpg = 1,
    [pbr::OriginalName("H264")] H264 = 2,
    [pbr::OriginalName("H265")] H265 = 3,
    /// <summary>
    /// The preview members lie apart from codecs 0 to 3, and the smallest one, PreviewGif at 71, is
    /// listed last, so declaration order is not numeric order.
    /// </summary>
    [pbr::OriginalName("Preview_JPEG")] PreviewJpeg = 74,
    [pbr::OriginalName("Preview_MP4_H264")] PreviewMp4H264 = 77,
    [pbr::OriginalName("Preview_MP4_H265")] PreviewMp4H265 = 78,
    [pbr::OriginalName("Preview_PNG")] PreviewPng = 80,
    [pbr::OriginalName("Preview_WEBP")] PreviewWebp = 87,
    [pbr::OriginalName("Preview_GIF")] PreviewGif = 71,
  }

  public enum FpsType {
    [pbr::OriginalName("Ccir")] Ccir = 0,
    [pbr::OriginalName("Eia")] Eia = 1,
    [pbr::OriginalName("Free")] Free = 2,
  }

  public enum FrameType {
    [pbr::OriginalName("I")] I = 0,
    [pbr::OriginalName("P")] P = 1,
    [pbr::OriginalName("B")] B = 2,
    /// <summary>
    /// The reserved members fill the numbers around Unknown, so each value from 0 to 6 has a name.
    /// </summary>
    [pbr::OriginalName("RESERVED_3")] Reserved3 = 3,
    [pbr::OriginalName("RESERVED_4")] Reserved4 = 4,
    [pbr::OriginalName("UNKNOWN")] Unknown = 5,
    [pbr::OriginalName("RESERVED_6")] Reserved6 = 6,
  }
  #endregion
}
#endregion Designer generated code
