/*
 * Manages the Library's vendor field definitions through the generic BusinessEntity manager, using
 * the shared CustomFieldDefinitionData and CustomFieldDefinitionDataBuffer types. It maps them
 * onto parent.vendorFieldDefinitions. It also exposes VendorFieldStandardValueManager as the child
 * manager for each definition's value list.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using System.Diagnostics;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class VendorFieldDefinitionManager : BusinessEntity<Library,
                                                               VendorFieldDefinitionCollection,
                                                               VendorFieldDefinition,
                                                               CustomFieldDefinitionData,
                                                               CustomFieldDefinitionDataBuffer,
                                                               BOEditContext<CustomFieldDefinitionDataBuffer>>.BMManager 
	{
		/// <summary>
		/// Backing field for StandardValue, never assigned directly here. It is only passed by
		/// reference to GetSubManager.
		/// </summary>
		private VendorFieldStandardValueManager standardValueManager;

		private VendorFieldDefinitionManager() { }
	
		protected override VendorFieldDefinitionCollection GetCollectionValue(Library parent) 
		{
			return parent.vendorFieldDefinitions;
		}		

		/// <summary>
		/// Replaces the library's definition collection reference. The value lists hang off the
		/// individual definitions through their valueList field, not off this collection.
		/// </summary>
		protected override void SetCollectionValue(Library parent, VendorFieldDefinitionCollection value) 
		{
			parent.vendorFieldDefinitions = value;
		}


		#region Sub Managers
		/// <summary>
		/// Gives access to the VendorFieldStandardValue manager. For usages see <see cref="VALNOTEC.ProPricer.Model.Core.EntityModels.Library_VendorFieldStandardValueList"/> class.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal VendorFieldStandardValueManager StandardValue
		{
			get { return GetSubManager(ref standardValueManager); }
		}
		#endregion
	}
}
