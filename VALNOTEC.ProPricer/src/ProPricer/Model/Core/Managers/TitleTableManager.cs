/*
 * Manages the Library's title tables through the generic BusinessEntity manager, mapped onto
 * parent.titleTables. It exposes TitleManager as the child manager for the titles in each table.
 * The two classes pair as table and element managers, as TMRateTableManager does with its
 * elements.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using System.Diagnostics;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class TitleTableManager : BusinessEntity<Library,
                                                 TitleTableCollection,
                                                 TitleTable,
                                                 TitleTableData,
                                                 TitleTableDataBuffer,
                                                 BOEditContext<TitleTableDataBuffer>>.BMManager 
	{
		/// <summary>
		/// Backing field for Element. This class only passes it by reference to GetSubManager.
		/// </summary>
		private TitleManager elementManager;

		private TitleTableManager() { }
	
		protected override TitleTableCollection GetCollectionValue(Library parent) 
		{
			return parent.titleTables;
		}		

		protected override void SetCollectionValue(Library parent, TitleTableCollection value) 
		{
			parent.titleTables = value;
		}


	
		#region Sub Managers
		/// <summary>
		/// Gives access to the Title manager. For usages see <see cref="VALNOTEC.ProPricer.Model.Core.EntityModels.Library_TitleList"/> class.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal TitleManager Element
		{
			[DebuggerStepThrough]
			get { return GetSubManager(ref elementManager); }
		}
		#endregion
	}
}
