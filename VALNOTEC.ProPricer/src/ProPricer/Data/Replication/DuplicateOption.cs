/*
 * Public duplicate choice stored in one byte: Undefined is 0 and AddWithNewName is 3.
 */
namespace VALNOTEC.ProPricer.Data.Replication
{
    public enum DuplicateOption : byte
    {
        Undefined,
        Skip,
        Overwrite,
        AddWithNewName
    }
}
