/*
 * Ways to handle a duplicate item, stored in one byte; None is value 0 and AutoAddWidthNewName is
 * value 6.
 */
namespace VALNOTEC.ProPricer.Data.Replication
{
    internal enum DuplicateAction : byte
    {
        None,
        Skip,
        Overwrite,
        AddWithNewName,
        SkipToAlternative,
        OverwriteAlternative,
        AutoAddWidthNewName
    }
}
