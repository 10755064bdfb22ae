using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
    /// <summary>
    /// Proposals are keyed by name and version together, so versions of one proposal stay separate
    /// rows.
    /// </summary>
    [DataGroupReaderNameAttribute("Proposal")]
    public class ProposalDataGroupReader
        : EstimatorDataGroupReader<Proposal>
    {
        public ProposalDataGroupReader(DataGroup group) : base(group)
        {
        }

        protected override GroupKey CreateKeyCore(Proposal source, EstimatorDataRuntimeContext context)
        {
            return new ProposalGroupKey(source.Name, source.Version);
        }
    }
}
