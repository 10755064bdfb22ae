/*
 * Holds a proposal's name, version, lock state and period with its time unit.
 */
namespace VALNOTEC.ProPricer.Data.Core
{
    using ProPricer.Data.Core.DTO;

    internal sealed class ProposalRestoreInfo
    {
        internal string Name;
        internal string Version;
        internal bool Locked;
        internal TimeUnit PeriodUnit;
        internal PeriodData Period;
    }
}
