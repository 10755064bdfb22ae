/*
 * Names key types by fixed numeric codes; BetaLease and Commercial reuse the Lease and Full codes.
 */
namespace VALNOTEC.Registration.Key
{
    public enum KeyType
    {
        Invalid = 0,
        Evaluation = 10,
        SecureSite = 12,
        Lease = 14,
        Full = 15,
        Register = 11,
        ProPricer_Enterprise = 13,
        BetaLease = Lease,
        Commercial = Full
    }
}
