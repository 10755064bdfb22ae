using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class Proposal
    {
        /// <summary>
        /// What a change of the proposal's timescale information changes, and the new information.
        /// </summary>
        private struct UpdateInfo
        {
            internal TimescaleInfo newInfo;
            internal bool timescaleChanged;
            internal bool fiscalOffsetChanged;
            internal bool fiscalYearFactorsUnsupported;
        }

        /// <summary>
        /// The parts of a timescale change that make spreads be recalculated.
        /// </summary>
        private struct SpreadUpdateInfo
        {
            internal bool timescaleChanged;
            internal bool fiscalOffsetChanged;
        }

        /// <summary>
        /// The three point estimate matching an assignment, looked up once.
        /// </summary>
        private struct FindMatchingInfo
        {
            internal IResourceAssignment target;
            internal bool providerValid;
            internal ThreePointEstimate provider;
        }
    }
}
