/*
 * Contract for a repository that takes TIn for Put and Post but returns TOut, a reference type.
 * TIn is contravariant, appearing only as input.
 */
using System.Collections.Generic;

namespace Valribex.Api.Framework.Repository.Interfaces
{
    public interface IRepositoryBase<in TIn, TOut>
        where TOut : class
    {
        IList<TOut> Get();
        TOut Get(int id);
        TOut Put(int id, TIn data);
        TOut Post(TIn data);

        TOut ProcessDatabaseResponseSingle(int returnValue, string responseData);
        IList<TOut> ProcessDatabaseResponseList(int returnValue, string responseData);
    }
}
