/*
 * Protobuf-generated enum naming a plugin module's kind; Image, valued 0, is
 * default(PluginModuleType), and OriginalName keeps the .proto spellings.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Models.PluginLoader {
  #region Enums
  public enum PluginModuleType {
    [pbr::OriginalName("IMAGE")] Image = 0,
    [pbr::OriginalName("IO")] Io = 1,
    [pbr::OriginalName("PTZ")] Ptz = 2,
  }
  #endregion
}
#endregion Designer generated code
