/*
 * Handles responses like the single-type base, but results are deserialized into TOut while Put
 * and Post take TIn, so request and response shapes can differ. Because TOut is constrained to
 * class, every miss in the single form returns null, and the list form likewise returns null when
 * there are no results or no text.
 */
using System;
using System.Collections.Generic;
using Valribex.Api.Framework.Repository.Interfaces;
using Newtonsoft.Json;

namespace Valribex.Api.Framework.Repository.Implementations
{
    public class RepositoryBase<TIn, TOut> : IRepositoryBase<TIn, TOut>
        where TOut : class
    {
        public virtual IList<TOut> Get()
        {
            throw new NotImplementedException();
        }

        public virtual TOut Get(int id)
        {
            throw new NotImplementedException();
        }

        public virtual TOut Put(int id, TIn data)
        {
            throw new NotImplementedException();
        }

        public virtual TOut Post(TIn data)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A zero returnValue short-circuits before responseData is examined. A nonzero value with
        /// null or empty text falls through to the final null return.
        /// </summary>
        public virtual TOut ProcessDatabaseResponseSingle(int returnValue, string responseData)
        {
            if (returnValue == 0)
            {
                // 0 results returned
                return default(TOut);
            }

            // Return result
            if (!string.IsNullOrEmpty(responseData))
            {
                // Return data
                return JsonConvert.DeserializeObject<TOut>(responseData);
            }

            return default(TOut);
        }

        /// <summary>
        /// The text is parsed as a JSON array into a list of TOut, and zero or empty input gives
        /// null instead of an empty list.
        /// </summary>
        public virtual IList<TOut> ProcessDatabaseResponseList(int returnValue, string responseData)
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
                return JsonConvert.DeserializeObject<IList<TOut>>(responseData);
            }

            return null;
        }
    }
}
