/*
 * Protobuf-generated enum for a sync result, Detected or Failed, with UnknownSyncState at 0, so
 * default(SyncState) gives the unknown state rather than either result.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Models {
  #region Enums
  public enum SyncState {
    [pbr::OriginalName("UNKNOWN_SYNC_STATE")] UnknownSyncState = 0,
    [pbr::OriginalName("DETECTED")] Detected = 1,
    [pbr::OriginalName("FAILED")] Failed = 2,
  }
  #endregion
}
#endregion Designer generated code
