/*
 * Two states of making a case, in progress (0) and finished (1).
 */
namespace VALNOTEC.Core.Models
{
    public enum CaseMakeStatus
    {
        Makeing = 0,
        Makeed = 1
    }
}
