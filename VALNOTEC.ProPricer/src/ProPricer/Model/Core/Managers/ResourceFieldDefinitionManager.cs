/*
 * Manages the Library's resource field definitions on the ResourceFieldDefinition base manager
 * rather than BusinessEntity, mapped onto parent.resourceFieldDefinitions. Its Value property
 * gives the child ResourceFieldStandardValueManager for each definition's value list.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using System.Diagnostics;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class ResourceFieldDefinitionManager : ResourceFieldDefinition<Library,
																	   ResourceFieldDefinitionCollection,
																	   ResourceFieldDefinition>.BMManager 
	{
		/// <summary>
		/// Backing field for Value. It is passed by reference to GetSubManager and not assigned
		/// anywhere else here.
		/// </summary>
		private ResourceFieldStandardValueManager valueManager;

		private ResourceFieldDefinitionManager() { }

		protected override ResourceFieldDefinitionCollection GetCollectionValue(Library parent) 
		{
			return parent.resourceFieldDefinitions;
		}		

		protected override void SetCollectionValue(Library parent, ResourceFieldDefinitionCollection value) 
		{
			parent.resourceFieldDefinitions = value;
		}


		#region Sub Managers
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ResourceFieldStandardValueManager Value
		{
			get { return GetSubManager(ref valueManager); }
		}
		#endregion
	}
}
