/*
 * Manages the elements of a ScheduledRateTable through the generic BusinessEntity manager, reading
 * and replacing parent.elements. It unloads a table's content by disposing it.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class ScheduledRateTableElementManager : BusinessEntity<ScheduledRateTable, 
														  		ScheduledRateTableElementCollection, 
														  		ScheduledRateTableElement, 
                                                          		ScheduledRateTableElementData,
                                                          		ScheduledRateTableElementDataBuffer,
                                                          		BOEditContext<ScheduledRateTableElementDataBuffer>>.BMManager 
	{
		private ScheduledRateTableElementManager() { }
	
		protected override ScheduledRateTableElementCollection GetCollectionValue(ScheduledRateTable parent) 
		{
			return parent.elements;
		}		

		protected override void SetCollectionValue(ScheduledRateTable parent, ScheduledRateTableElementCollection value) 
		{
			parent.elements = value;
		}

		/// <summary>
		/// There is no call to the base, so unloading a table runs DisposeContent on it in place of
		/// the inherited behaviour. TitleManager and TMRateTableElementManager do the same for
		/// their tables.
		/// </summary>
		protected override void UnloadContent(ScheduledRateTable parent)
		{
			DisposeContent(parent);
		}
	}
}
