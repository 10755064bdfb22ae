/*
 * Keeps one import report as text in Data, attached to a single proposal through ProposalDataId.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ImportReportData
    {
        public Guid Id { get; set; }
        public Guid ProposalDataId { get; set; }
        public string Data { get; set; }
        public ProposalData ProposalData { get; set; }
    }
}
