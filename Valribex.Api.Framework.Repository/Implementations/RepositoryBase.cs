/*
 * Turns a database call's integer return value and JSON text into objects of the single type TIn,
 * which serves as both input and output of the repository operations. A return value of zero or
 * empty text yields default(TIn) for one item and null for a list. Otherwise Json.NET deserializes
 * the text, so derived repositories can run a query and pass both results here.
 */
using System;
using System.Collections.Generic;
using Valribex.Api.Framework.Repository.Interfaces;
using Newtonsoft.Json;

namespace Valribex.Api.Framework.Repository.Implementations
{
    public class RepositoryBase<TIn> : IRepositoryBase<TIn>
    {
        public virtual IList<TIn> Get()
        {
            throw new NotImplementedException();
        }

        public virtual TIn Get(int id)
        {
            throw new NotImplementedException();
        }

        public virtual TIn Put(int id, TIn data)
        {
            throw new NotImplementedException();
        }

        public virtual TIn Post(TIn data)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Any nonzero returnValue, negative ones included, goes on to parsing. For example (1, "")
        /// gives default, and (0, valid JSON) also gives default because the JSON is never read.
        /// </summary>
        public virtual TIn ProcessDatabaseResponseSingle(int returnValue, string responseData)
        {
            if (returnValue == 0)
            {
                // 0 results returned
                return default(TIn);
            }

            // Return result
            if (!string.IsNullOrEmpty(responseData))
            {
                // Return data
                return JsonConvert.DeserializeObject<TIn>(responseData);
            }

            return default(TIn);
        }

        /// <summary>
        /// Uses the same checks as the single form, but a miss gives null rather than an empty
        /// list, so callers must test for null before iterating.
        /// </summary>
        public virtual IList<TIn> ProcessDatabaseResponseList(int returnValue, string responseData)
        {
            if (returnValue == 0)
            {
                // 0 results returned
                return null;
            }

            // Return result
            if (!string.IsNullOrEmpty(responseData))
            {
                // Return data
                return JsonConvert.DeserializeObject<IList<TIn>>(responseData);
            }

            return null;
        }
    }
}
