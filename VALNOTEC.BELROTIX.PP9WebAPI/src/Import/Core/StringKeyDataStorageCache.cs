/*
 * Closes the DataStorageCache over string keys, which compare case-sensitively, for any DTO value
 * type.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Core
{
    using DTOs;
    public sealed class StringKeyDataStorageCache<TValue> : DataStorageCache<string, TValue>
        where TValue : BaseDTO, new()
    {
        public StringKeyDataStorageCache()
        {
        }
    }
}
