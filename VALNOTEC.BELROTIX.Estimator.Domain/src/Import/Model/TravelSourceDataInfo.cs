/*
 * Adds a destination to SourceDataInfo; DestinationInfo here is the ProposalManagement.Model type
 * through the alias.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using DestinationInfo = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DestinationInfo;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    public sealed class TravelSourceDataInfo : SourceDataInfo
    {
        public DestinationInfo Destination;
    }
}
