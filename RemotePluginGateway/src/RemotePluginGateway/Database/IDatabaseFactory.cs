/*
 * An abstraction for obtaining the LiteDB database through one call.
 */
using LiteDB;

namespace RemotePluginGateway.Database;

internal interface IDatabaseFactory
{
  ILiteDatabase GetDatabase();
}
