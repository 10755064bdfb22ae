/*
 * Binds the Library's resource group library to the generic BusinessEntity manager. Unlike the
 * table element managers it adds no unload behaviour, only the accessors for
 * parent.resourceGroups.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class ResourceGroupManager : BusinessEntity<Library, 
													   	 ResourceGroupLibrary, 
													   	 ResourceGroup, 
													   	 ResourceGroupData,
                                                       	 ResourceGroupDataBuffer,
                                                         BOEditContext<ResourceGroupDataBuffer>>.BMManager 
	{
		private ResourceGroupManager() { }
	
		/// <summary>
		/// Returns the field as stored, without creating or checking it.
		/// </summary>
		protected override ResourceGroupLibrary GetCollectionValue(Library parent) 
		{
			return parent.resourceGroups;
		}		

		protected override void SetCollectionValue(Library parent, ResourceGroupLibrary value) 
		{
			parent.resourceGroups = value;
		}
	}
}
