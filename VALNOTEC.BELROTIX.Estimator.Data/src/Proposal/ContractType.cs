/*
 * Byte-backed contract type codes numbered 0 to 19, each with an explicit value, with None at 0 so
 * an unset field reads as None.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum ContractType : byte
    {
        //--- System constants.
        None   = 0,
        FFP    = 1,
        FPIF   = 2,
        CPFF   = 3,
        CPIF   = 4,
        CPAF   = 5,
        TM     = 6,
        IDIQ   = 7,
        CS     = 8,
        CPIF_PI = 9,
        FPIST = 10,
        FPIST_PI = 11,
        FPAF = 12,
        FP_EPA = 13,
        FP_PPR = 14,
        FCP_RPR = 15,
        FFP_LOET = 16,
        LC = 17,
        OC = 18,
        MC = 19
    }
}
