#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Models {
  #region Enums
  /// <summary>Holder for enum StreamSelectionBehaviour</summary>
  public enum StreamSelectionBehaviour {
    /// <summary>The lowest resolution wins</summary>
    [pbr::OriginalName("MIN_RESOLUTION")] MinResolution = 0,
    /// <summary>The highest resolution win</summary>
    [pbr::OriginalName("MAX_RESOLUTION")] MaxResolution = 1,
    /// <summary>Force the lowest available resolution even if the requested resolution is supported</summary>
    [pbr::OriginalName("FORCE_MIN_RESOLUTION")] ForceMinResolution = 2,
    /// <summary>Force the highest available resolution even if the requested resolution is supported</summary>
    [pbr::OriginalName("FORCE_MAX_RESOLUTION")] ForceMaxResolution = 3,
    /// <summary>Select the nearest available resolution without favouring higher or lower</summary>
    [pbr::OriginalName("NEAREST_RESOLUTION")] NearestResolution = 4,
  }
  #endregion
}
#endregion Designer generated code
