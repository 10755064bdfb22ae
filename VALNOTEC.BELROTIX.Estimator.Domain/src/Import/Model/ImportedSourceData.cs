/*
 * Holds the rate tables and libraries taken from an import source, with every property settable.
 * ImportedProposalDataResult.GetRecorders adds the two rate tables only when they are set, but
 * adds all eight libraries unconditionally.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    public sealed class ImportedSourceData
    {
        public DirectRateTable DirectRateTable { get; set; }
        
        public TravelRateTable TravelRateTable { get; set; }
        
        public ResourceLibrary ResourceLibrary { get; set; }
        
        public IndirectPoolLibrary IndirectPoolLibrary { get; set; }
        
        public RateBandLibrary RateBandLibrary { get; set; }
        
        public DestinationLibrary DestinationLibrary { get; set; }
        
        public TravelExpenseLibrary TravelExpenseLibrary { get; set; }
        
        public AccountingCalendarLibrary AccountingCalendarLibrary { get; set; }
        
        public CurveLibrary CurveLibrary { get; set; }

        public ResourceFieldLibrary ResourceFieldLibrary { get; set; }
    }
}
