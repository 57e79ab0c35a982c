/*
 * Generic LiteDB CRUD over one collection per element type, taken from the shared database in the
 * constructor. Subclasses add indexes and queries on Collection and may override the virtual
 * members to transform items around each call.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using LiteDB;
using RemotePluginGateway.API.Service.Database;

namespace RemotePluginGateway.Database;

[SuppressMessage("ReSharper", "VirtualMemberNeverOverridden.Global")]
public abstract class BaseRepository<TElement, TPrimaryKey> : IBaseRepository<TElement, TPrimaryKey>
    where TElement : class
{
    protected readonly ILiteDatabase Db;
    protected ILiteCollection<TElement> Collection;

    protected BaseRepository(ILiteDatabase db)
    {
        Db = db;
        Collection = db.GetCollection<TElement>();
    }

    /// <summary>
    /// Reads the document back by the id Insert returned, so the result carries any id LiteDB
    /// assigned.
    /// </summary>
    public virtual TElement Create(TElement item)
    {
        var id = Collection.Insert(item);
        return Collection.FindById(id);
    }

    public virtual IEnumerable<TElement> All()
    {
        return Collection.FindAll();
    }

    public virtual TElement FindById(TPrimaryKey id)
    {
        return Collection.FindById(new BsonValue(id));
    }

    public virtual bool Update(TElement item)
    {
        return Collection.Update(item);
    }

    public virtual bool CreateOrUpdate(TElement item)
    {
        return Collection.Upsert(item);
    }

    public bool Delete(TPrimaryKey id)
    {
        return Collection.Delete(new BsonValue(id));
    }

    public virtual IEnumerable<TElement> CreateMany(IEnumerable<TElement> items)
    {
        var array = items.ToArray();
        var nItems = Collection.InsertBulk(array);

        // Returns the first nItems of the input array, in input order.
        return array.Take(nItems);
    }

    public virtual int UpdateMany(IEnumerable<TElement> items)
    {
        var array = items.ToArray();
        Collection.Upsert(array);

        // Reports the input count, not rows changed: 3 items upserted gives 3 whether each was
        // inserted or updated.
        return array.Length;
    }

    public bool Clear()
    {
        // True when the count taken first equals the number deleted; an empty collection gives 0
        // == 0, so true.
        return Collection.Count() == Collection.DeleteAll();
    }
}
