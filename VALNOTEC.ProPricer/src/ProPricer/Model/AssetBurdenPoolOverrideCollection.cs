/*
 * A sealed collection type that holds AssetBurdenPoolOverride children under an AssetTable parent.
 * It declares no members of its own, so all of its behaviour comes from the generic ChildEntity
 * BMCollection base.
 */
namespace VALNOTEC.ProPricer.Model
{
	#region Using Directives

	using Core.DataBuffers;
	using Core.EntityModels;
	using VALNOTEC.ProPricer.Data;
	using static VALNOTEC.ProPricer.Data.Core.DTO.AssetTableData;
	using General;
    using Core;
    using VALNOTEC.ProPricer.Model.General.Rules;

    #endregion

    public sealed class AssetBurdenPoolOverrideCollection : ChildEntity<AssetTable, AssetBurdenPoolOverrideCollection, AssetBurdenPoolOverride, BurdenPoolOverride, AssetBurdenPoolOverrideDataBuffer, BOEditContext<AssetBurdenPoolOverrideDataBuffer>>.BMCollection
    {
        #region Instantiations

        /// <summary>
        /// The private parameterless constructor keeps code outside this class from creating
        /// instances with new.
        /// </summary>
        private AssetBurdenPoolOverrideCollection() { }

        #endregion
    }
}
