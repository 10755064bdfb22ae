/*
 * Binds the Library's rate band library to the generic BusinessEntity manager. Reading and
 * replacing parent.rateBands is its only behaviour; the rest is inherited.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class RateBandManager : BusinessEntity<Library, 
													   RateBandLibrary, 
													   RateBand, 
													   RateBandData,
                                                       RateBandDataBuffer,
                                                       BOEditContext<RateBandDataBuffer>>.BMManager 
	{
		private RateBandManager() { }
	
		protected override RateBandLibrary GetCollectionValue(Library parent) 
		{
			return parent.rateBands;
		}		

		/// <summary>
		/// Assigns the new collection to the library, replacing whatever reference it held before.
		/// </summary>
		protected override void SetCollectionValue(Library parent, RateBandLibrary value) 
		{
			parent.rateBands = value;
		}
	}
}
