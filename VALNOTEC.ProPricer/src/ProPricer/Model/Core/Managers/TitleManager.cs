/*
 * Manages the titles inside a TitleTable and is reached through TitleTableManager.Element. It
 * reads and replaces parent.elements and unloads a table's content by disposing it.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class TitleManager : BusinessEntity<TitleTable,
                                             TitleCollection,
                                             Title,
                                             TitleData,
                                             TitleDataBuffer,
                                             BOEditContext<TitleDataBuffer>>.BMManager 
	{
		private TitleManager() { }
	
		protected override TitleCollection GetCollectionValue(TitleTable parent) 
		{
			return parent.elements;
		}		

		protected override void SetCollectionValue(TitleTable parent, TitleCollection value) 
		{
			parent.elements = value;
		}

		/// <summary>
		/// Replaces the inherited unload without calling it, so DisposeContent runs on the table
		/// instead.
		/// </summary>
		protected override void UnloadContent(TitleTable parent)
		{
			DisposeContent(parent);
		}
	}
}
