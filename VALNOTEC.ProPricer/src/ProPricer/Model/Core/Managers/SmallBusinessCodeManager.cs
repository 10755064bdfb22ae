/*
 * Binds the Library's small business code library to the generic BusinessEntity manager. The only
 * members it adds are a private constructor and the accessors for parent.smallBusinessCodes.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class SmallBusinessCodeManager : BusinessEntity<Library, 
													   SmallBusinessCodeLibrary, 
													   SmallBusinessCode, 
													   SmallBusinessCodeData,
                                                       SmallBusinessCodeDataBuffer,
                                                       BOEditContext<SmallBusinessCodeDataBuffer>>.BMManager 
	{
		private SmallBusinessCodeManager() { }
	
		protected override SmallBusinessCodeLibrary GetCollectionValue(Library parent) 
		{
			return parent.smallBusinessCodes;
		}		

		/// <summary>
		/// Replaces the library's collection reference in a single assignment, whether or not one
		/// was already set.
		/// </summary>
		protected override void SetCollectionValue(Library parent, SmallBusinessCodeLibrary value) 
		{
			parent.smallBusinessCodes = value;
		}
	}
}
