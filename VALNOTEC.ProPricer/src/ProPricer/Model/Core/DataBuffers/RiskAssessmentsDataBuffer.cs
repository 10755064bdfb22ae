using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    /// <summary>
    /// Buffers the local state of a business object derived from <see cref="RiskAssessments" />.
    /// </summary>
    public sealed class RiskAssessmentsDataBuffer : BODataBuffer
    {

        /// <summary>
        /// Plain data record held as is, with no reference tracking.
        /// </summary>
        internal CoreRiskAssessmentsData Data;

        internal RiskAssessmentsDataBuffer() { }

        internal new RiskAssessments Owner { get => (RiskAssessments)base.Owner; }
    }
}
