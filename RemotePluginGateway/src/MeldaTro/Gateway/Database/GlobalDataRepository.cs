/*
 * Persists any serializable value under a string key in a LiteDB collection as gzip-compressed
 * JSON bytes, and reads it back by the same key.
 */
using LiteDB;
using RemotePluginGateway.Database;
using MeldaTro.Gateway.Api.Service.Database;
using MeldaTro.Gateway.Api.Service.Database.Models;
using System.IO.Compression;
using System.Text.Json;
using JsonSerializer = System.Text.Json.JsonSerializer;


namespace MeldaTro.Gateway.Database;

public class GlobalDataRepository : BaseRepository<DbGlobalData, string>, IGlobalDataRepository
{
  private static readonly JsonSerializerOptions _jsonOptions = new(JsonSerializerDefaults.General) { WriteIndented = false };

  public GlobalDataRepository(ILiteDatabase database)
      : base(database)
  {
    // The index is unique, so a key maps to at most one stored record.
    Collection.EnsureIndex(x => x.Key, true);
  }

  public T? GetGlobalDataModel<T>(string key)
  {
    var model = Collection.FindById(key);
    // A missing record or empty Data returns default(T) rather than attempting decompression.
    if (model is not null && model.Data is { Length: > 0 })
    {
      using var gzs1 = new GZipStream(new MemoryStream(model.Data, false), CompressionMode.Decompress, leaveOpen: false);
      var setting = JsonSerializer.Deserialize<T>(gzs1, _jsonOptions);
      return setting;
    }

    return default;
  }

  public bool SetGlobalData<T>(string key, T model)
  {
    using var bufferStream = new MemoryStream(1024);
    // leaveOpen is true, so disposing the gzip stream below does not close bufferStream before
    // ToArray reads it.
    using var gzs = new GZipStream(bufferStream, System.IO.Compression.CompressionLevel.Fastest, true);
    JsonSerializer.Serialize(gzs, model, _jsonOptions);
    // The gzip footer is written only when gzs is disposed, so it is disposed before ToArray
    // runs.
    gzs.Dispose();
    bufferStream.Flush();
    var globalData = new DbGlobalData
    {
      Key = key,
      Data = bufferStream.ToArray()
    };
    // Upsert replaces any record with the same key; true is returned unless a step throws.
    Collection.Upsert(globalData);
    return true;
  }
}
