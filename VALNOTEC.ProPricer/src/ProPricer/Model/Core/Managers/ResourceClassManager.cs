/*
 * Connects the Library's resource class library to the generic BusinessEntity manager. All other
 * behaviour is inherited; this subclass only says where the collection lives, in
 * parent.resourceClasses.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class ResourceClassManager : BusinessEntity<Library, 
													   ResourceClassLibrary, 
													   ResourceClass, 
													   ResourceClassData,
                                                       ResourceClassDataBuffer,
                                                       BOEditContext<ResourceClassDataBuffer>>.BMManager 
	{
		/// <summary>
		/// Private, so instances cannot be made with new outside this class.
		/// </summary>
		private ResourceClassManager() { }
	
		protected override ResourceClassLibrary GetCollectionValue(Library parent) 
		{
			return parent.resourceClasses;
		}		

		protected override void SetCollectionValue(Library parent, ResourceClassLibrary value) 
		{
			parent.resourceClasses = value;
		}
	}
}
