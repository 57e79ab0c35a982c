/*
 * Protobuf-generated enum that sorts a plugin into a category; the OriginalName attributes keep
 * the .proto spellings, which Google.Protobuf uses for reflection and JSON names.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Models.PluginLoader {
  #region Enums
  public enum PluginCategory {
    [pbr::OriginalName("pcPlugin")] PcPlugin = 0,
    [pbr::OriginalName("pcIPCameraPlugin")] PcIpcameraPlugin = 1,
    [pbr::OriginalName("pcInterfacePlugin")] PcInterfacePlugin = 2,
    [pbr::OriginalName("pcHardwarePlugin")] PcHardwarePlugin = 3,
    [pbr::OriginalName("pcRemotePlugin")] PcRemotePlugin = 4,
    /// <summary>
    /// 2147483647 equals int.MaxValue, the largest value an int-based enum can hold.
    /// </summary>
    [pbr::OriginalName("dummy_PluginCategory")] DummyPluginCategory = 2147483647,
  }
  #endregion
}
#endregion Designer generated code
