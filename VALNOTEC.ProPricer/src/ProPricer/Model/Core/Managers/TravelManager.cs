/*
 * Connects the Library's travel library to the generic BusinessEntity manager, supplying only the
 * read and write of parent.travels.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class TravelManager : BusinessEntity<Library, 
													 TravelLibrary, 
													 Travel, 
													 TravelData,
                                                     TravelDataBuffer,
                                                     BOEditContext<TravelDataBuffer>>.BMManager 
	{
		private TravelManager() { }
	
		protected override TravelLibrary GetCollectionValue(Library parent) 
		{
			return parent.travels;
		}		

		/// <summary>
		/// Assigns the new collection reference to the library in one step.
		/// </summary>
		protected override void SetCollectionValue(Library parent, TravelLibrary value) 
		{
			parent.travels = value;
		}
	}
}
