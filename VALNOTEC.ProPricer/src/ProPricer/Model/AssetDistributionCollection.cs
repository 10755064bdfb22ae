/*
 * Declares the collection of AssetDistribution children that belongs to an AssetTable; all of its
 * behaviour comes from the generic ChildEntity collection base, and its private constructor stops
 * other classes from creating it with new.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class AssetDistributionCollection : ChildEntity<AssetTable, AssetDistributionCollection, AssetDistribution, AssetTableData.Distribution, AssetDistributionDataBuffer, BOEditContext<AssetDistributionDataBuffer>>.BMCollection
	{
		private AssetDistributionCollection()
		{
		}
	}
}
