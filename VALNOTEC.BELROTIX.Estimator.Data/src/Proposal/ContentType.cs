/*
 * Byte codes BOE 1 and SOW 2; the default 0 is unnamed.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum ContentType : byte
    {
        //--- System constants.
        BOE = 1,
        SOW = 2,
    }
}
