/*
 * Manages the TM rate tables kept in a ResourceRateTableCollection, built on the ResourceRateTable
 * base manager whose last type argument names the element collection. It maps the tables onto
 * container.tMRateTables. It also exposes TMRateTableElementManager as the child manager for each
 * table's elements.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using System.Diagnostics;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;

    internal sealed class TMRateTableManager : ResourceRateTable<TMRateTableCollection,
																   TMRateTable,
																   TMRateTableData,
                                                                   TMRateTableDataBuffer,
                                                                   BOEditContext<TMRateTableDataBuffer>,
                                                                   TMRateTableElementCollection>.BMManager 
	{
		/// <summary>
		/// Backing field for Element, reached only by reference through GetSubManager.
		/// </summary>
		private TMRateTableElementManager elementManager;

		private TMRateTableManager() { }

		/// <summary>
		/// The parent here is the shared rate table container, not a Library or Workspace, so the
		/// tables live in its tMRateTables field.
		/// </summary>
		protected override TMRateTableCollection GetCollectionValue(ResourceRateTableCollection container) 
		{
			return container.tMRateTables;
		}		

		protected override void SetCollectionValue(ResourceRateTableCollection container, TMRateTableCollection value) 
		{
			container.tMRateTables = value;
		}


		#region Sub Managers
		/// <summary>
		/// Gives access to the TMRateTableElement manager. For usages see <see cref="VALNOTEC.ProPricer.Model.Core.EntityModels.TMRateTable_ElementList"/> class.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal TMRateTableElementManager Element
		{
			[DebuggerStepThrough]
			get { return GetSubManager(ref elementManager); }
		}
		#endregion
	}
}
