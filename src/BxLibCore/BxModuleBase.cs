/*
 * Base of the data modules: it passes on ClauseEQ as an inherited helper and has a Dispose that
 * does nothing unless overridden.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace BxLibCore
{
    public abstract class BxModuleBase : IDisposable
    {
        protected string ClauseEQ(DataColumn column, object value) => BxCoreUtility.ClauseEQ(column, value);

        public virtual void Dispose()
        {
        }
    }

    public class BxDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
