/*
 * Closes the DataStorageCache over pairs of strings, where keys match only when both strings are
 * equal.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Core
{
    using System;
    using DTOs;
    public sealed class TupleStringKeyDataStorageCache<TValue> : DataStorageCache<Tuple<string, string>, TValue>
        where TValue : BaseDTO, new()
    {
        public TupleStringKeyDataStorageCache()
        {
        }
    }
}
