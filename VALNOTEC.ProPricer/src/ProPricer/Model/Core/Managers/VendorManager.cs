/*
 * Binds the vendor library of a MaterialLibrary, rather than a Library, to the generic
 * BusinessEntity manager through the field parent.vendors.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class VendorManager : BusinessEntity<MaterialLibrary,
                                               VendorLibrary,
                                               Vendor,
                                               VendorData,
                                               VendorDataBuffer,
                                               BOEditContext<VendorDataBuffer>>.BMManager
	{
		private VendorManager() { }
	
		protected override VendorLibrary GetCollectionValue(MaterialLibrary parent) 
		{
			return parent.vendors;
		}		

		/// <summary>
		/// Replaces the material library's vendor collection reference outright, with no check of
		/// the old value.
		/// </summary>
		protected override void SetCollectionValue(MaterialLibrary parent, VendorLibrary value) 
		{
			parent.vendors = value;
		}
	}
}
