/*
 * Generic CRUD contract for class-typed records keyed by TPrimaryKey. Updates and deletes report
 * success as bool, UpdateMany returns a count, and FindById's result is nullable.
 */
using System.Collections.Generic;

namespace RemotePluginGateway.API.Service.Database;

public interface IBaseRepository<TElement, in TPrimaryKey>
    where TElement : class
{
    TElement Create(TElement item);
    IEnumerable<TElement> CreateMany(IEnumerable<TElement> items);

    IEnumerable<TElement> All();

    TElement? FindById(TPrimaryKey id);

    bool Update(TElement item);
    int UpdateMany(IEnumerable<TElement> items);

    bool CreateOrUpdate(TElement item);

    bool Delete(TPrimaryKey id);

    bool Clear();
}
