/*
 * Closes the DataStorageCache over Tuple<Guid, string> keys, which are matched component by
 * component.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Core
{
    using System;
    using DTOs;
    public sealed class TupleKeyDataStorageCache<TValue> : DataStorageCache<Tuple<Guid, string>, TValue>
        where TValue : BaseDTO, new()
    {
        public TupleKeyDataStorageCache()
        {
        }
    }
}
