using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
	public class PBSValueReader
	{
		private PBSValueReader()
		{
		}

		/// <summary>
		/// A null breakdown item reads as Empty; a field name not listed here reads as Undetermined
		/// so callers can try other readers.
		/// </summary>
		public DataValue ReadValue(DataField field, ProposalBreakdownStructure source)
		{
			if (source == null)
			{
				return DataValue.Empty;
			}
			switch (field.Name)
			{
				case "PBSName":
					return source.Name;
				case "PBSDescription":
					return source.Description;
				case "PBSSOW":
					return source.SOW ?? DataValue.Empty;
				case "PBSBOE":
					return source.BOE ?? DataValue.Empty;
			}
			return DataValue.Undetermined;
		}

		public static PBSValueReader Instance = new PBSValueReader();
	}
}
