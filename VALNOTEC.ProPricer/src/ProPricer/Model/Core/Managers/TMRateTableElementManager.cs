/*
 * Manages the elements of a TMRateTable and is reached through TMRateTableManager.Element. It
 * reads and replaces parent.elements and unloads a table's content by disposing it.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class TMRateTableElementManager : BusinessEntity<TMRateTable,
																		 TMRateTableElementCollection,
                                                            			 TMRateTableElement,
                                                            			 TMRateTableElementData,
                                                                         TMRateTableElementDataBuffer,
                                                                         BOEditContext<TMRateTableElementDataBuffer>>.BMManager 
	{
		private TMRateTableElementManager() { }
	
		protected override TMRateTableElementCollection GetCollectionValue(TMRateTable parent) 
		{
			return parent.elements;
		}		

		protected override void SetCollectionValue(TMRateTable parent, TMRateTableElementCollection value) 
		{
			parent.elements = value;
		}

		/// <summary>
		/// There is no base call, so unloading a table runs DisposeContent on it in place of the
		/// inherited unload.
		/// </summary>
		protected override void UnloadContent(TMRateTable parent)
		{
			DisposeContent(parent);
		}
	}
}
