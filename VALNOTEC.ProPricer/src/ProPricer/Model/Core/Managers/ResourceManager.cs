/*
 * Connects the Library's resource library to the generic BusinessEntity manager, supplying only
 * the read and write of parent.resources.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class ResourceManager : BusinessEntity<Library, 
													   ResourceLibrary, 
													   Resource, 
													   ResourceData,
                                                       ResourceDataBuffer,
                                                       BOEditContext<ResourceDataBuffer>>.BMManager 
	{
		private ResourceManager() { }
	
		protected override ResourceLibrary GetCollectionValue(Library parent) 
		{
			return parent.resources;
		}		

		/// <summary>
		/// Replaces the library's collection reference outright, with no check of the old or new
		/// value.
		/// </summary>
		protected override void SetCollectionValue(Library parent, ResourceLibrary value) 
		{
			parent.resources = value;
		}
	}
}
