/*
 * Ties the Library's resource set library to the generic BusinessEntity manager through the field
 * parent.resouceSets. Both accessors use that exact spelling.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class ResourceSetManager : BusinessEntity<Library, 
													   ResourceSetLibrary, 
													   ResourceSet, 
													   ResourceSetData,
                                                       ResourceSetDataBuffer,
                                                       BOEditContext<ResourceSetDataBuffer>>.BMManager 
	{
		private ResourceSetManager() { }
	
		/// <summary>
		/// Hands back the stored reference unchanged. The setter below targets the same field, so a
		/// value set is the value read back.
		/// </summary>
		protected override ResourceSetLibrary GetCollectionValue(Library parent) 
		{
			return parent.resouceSets;
		}		

		protected override void SetCollectionValue(Library parent, ResourceSetLibrary value) 
		{
			parent.resouceSets = value;
		}
	}
}
