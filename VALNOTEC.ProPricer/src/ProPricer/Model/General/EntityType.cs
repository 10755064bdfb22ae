/*
 * Byte-sized three-level kind; the default zero value is RootEntity.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    internal enum EntityType : byte
    { RootEntity, TopEntity, SubEntity }
}
