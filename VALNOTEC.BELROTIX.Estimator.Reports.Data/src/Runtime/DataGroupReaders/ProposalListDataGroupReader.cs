/*
 * Reads the ProposalList group. Each ProposalInfo yields its id as text and its full name, and any
 * other field name gives Undetermined. Rows are keyed by proposal name and version, so keys for
 * two versions of one proposal differ in their version.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

using System;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
    [DataGroupReaderNameAttribute("ProposalList")]
    public class ProposalListDataGroupReader
        : EstimatorDataGroupReader<ProposalInfo>
    {
        public ProposalListDataGroupReader(DataGroup group) : base(group)
        {
        }

        protected override DataValue ReadValue(DataField field, ProposalInfo source, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        {
            // A null row reads as Empty for every field, not Undetermined.
            if (source == null)
            {
                return DataValue.Empty;
            }

            switch (field.Name)
            {
                case "ProposalId":
                    return source.Id.ToString();
                case "ProposalFullName":
                    return source.GetFullName();
                default:
                    break;
            }

            return DataValue.Undetermined;
        }
        
        protected override GroupKey CreateKeyCore(ProposalInfo source, EstimatorDataRuntimeContext context)
        {
            // Both name and version go into the key, so a name alone does not decide grouping.
            return new ProposalGroupKey(source.Name, source.Version);
        }
    }
}
