/*
 * Reader for the report group registered as DisclosureCostList. Each ProposalDisclosureCostItem
 * becomes a row whose display name, level and proposal id are read by field name. Its group key
 * pairs the proposal id with the display text, so items with the same text under different
 * proposals form separate groups.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
	[DataGroupReaderName("DisclosureCostList")]
	public class DisclosureCostListDataGroupReader : EstimatorDataGroupReader<ProposalDisclosureCostItem>
	{
		public DisclosureCostListDataGroupReader(DataGroup group) : base(group)
		{
		}

		protected override DataValue ReadValue(DataField field, ProposalDisclosureCostItem source, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
		{
			if(source == null)
			{
				return DataValue.Empty;
			}
			switch(field.Name)
			{
				case "DisclosureCostName":
					return source.Display;
				case "DisclosureCostLevel":
					return source.Level;
				case "DisclosureCostProposalId":
					return source.ProposalId.ToString();
			}
			// Field names not listed here read as Undetermined rather than Empty, which keeps them
			// apart from the null-item case above.
			return DataValue.Undetermined;
		}

		protected override GroupKey CreateKeyCore(ProposalDisclosureCostItem source, EstimatorDataRuntimeContext context)
		{
			return new DisclosureCostGroupKey(source.ProposalId, source.Display);
		}
	}
}
