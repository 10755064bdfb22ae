/*
 * Only one member, Direct, at 0, which is also the default.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum ResourceAliasType : byte
    {
        Direct = 0,
    }
}
