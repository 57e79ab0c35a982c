/*
 * Opens LiteDB databases and caches each per factory instance: a file database named by the
 * DB_FILENAME environment variable or local.db, and an in-memory one over a MemoryStream.
 */
using LiteDB;

namespace RemotePluginGateway.Database;

class DatabaseFactory : IDatabaseFactory
{
    private ILiteDatabase? _db;
    private ILiteDatabase? _inMemoryDb;

    public ILiteDatabase GetDatabase()
    {
        if (_db is not null)
            return _db;

        var connectionString = Environment.GetEnvironmentVariable("DB_FILENAME") ?? "local.db";

        return _db ??= new LiteDatabase(connectionString);
    }

    public ILiteDatabase GetInMemoryDatabase()
    {
        return _inMemoryDb ??= new LiteDatabase(new MemoryStream(), null);
    }
}
