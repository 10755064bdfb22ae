/*
 * Holds an algorithm item's state: its parent folder, a formula string, six burden cost element
 * references for the totals from overhead through price, an OriginalName string and an access tag
 * set. The interface property returns the tag set by reference, so writes through
 * IAccessTagTargetDataBuffer change this field itself.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class AlgorithmDataBuffer : BOStandardDataBuffer, IFolderItemDataBuffer, IAccessTagTargetDataBuffer
	{
		public Folder ParentFolder { get; set; }

		internal string Formula;
		internal BurdenCostElement TotalOverheadElement;
		internal BurdenCostElement TotalGAElement;
		internal BurdenCostElement TotalCostElement;
		internal BurdenCostElement TotalFeeElement;
		internal BurdenCostElement TotalCASElement;
		internal BurdenCostElement TotalPriceElement;
		internal string OriginalName;
		internal AccessTagSet AccessTagSet;

		ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet => ref AccessTagSet;

		private AlgorithmDataBuffer() { }
	}
}
