/*
 * Contract for a repository whose reads, writes and response parsing all use the single type TIn,
 * keyed by integer id.
 */
using System.Collections.Generic;

namespace Valribex.Api.Framework.Repository.Interfaces
{
    public interface IRepositoryBase<TIn>
    {
        IList<TIn> Get();
        TIn Get(int id);
        TIn Put(int id, TIn data);
        TIn Post(TIn data);

        TIn ProcessDatabaseResponseSingle(int returnValue, string responseData);
        IList<TIn> ProcessDatabaseResponseList(int returnValue, string responseData);
    }
}
