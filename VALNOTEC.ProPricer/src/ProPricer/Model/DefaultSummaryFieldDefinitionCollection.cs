/*
 * Defines the collection of default summary field definitions, which also resolves standard values
 * for its fields. Manager retypes the base manager as a DefaultSummaryFieldDefinitionManager. One
 * ResolveStandardValue overload looks up an id in a given field's own value list, and the other
 * resolves the id through the manager's StandardValue.
 */
namespace VALNOTEC.ProPricer.Model
{
	using System.Diagnostics;
	using System.Linq;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using VALNOTEC.ProPricer.Model.Core.Managers;
	using VALNOTEC.ProPricer.Model.General;

	//*****************************************************************************
	//  Project      : ProPricer
	//  Component    : Model
	//  Class Name   : DefaultSummaryFieldDefinitionCollection
	//
	//  Description  : Business model generated for ProPricer from static data model.
	//
	//*****************************************************************************

	/// <summary>
	/// A collection of DefaultSummaryFieldDefinition instances
	/// </summary>
	public sealed class DefaultSummaryFieldDefinitionCollection : SummaryFieldDefinition<ProposalDefaults, DefaultSummaryFieldDefinitionCollection, DefaultSummaryFieldDefinition, DefaultSummaryFieldDefinitionData, DefaultSummaryFieldDefinitionDataBuffer>.BMCollection
	{
		#region Constructors

		private DefaultSummaryFieldDefinitionCollection() 
		{
			// do nothing
		}

		#endregion

		#region Methods and Functions

		#endregion

		internal new DefaultSummaryFieldDefinitionManager Manager
		{
			// The cast passes through object because the base Manager's static type does not
			// convert directly to DefaultSummaryFieldDefinitionManager.
			[DebuggerStepThrough]
			get { return (DefaultSummaryFieldDefinitionManager)(object)base.Manager; }
		}

		//-------------------------------------------
		protected override ISummaryFieldStandardValue ResolveStandardValue(ISummaryFieldDefinition field, EntityId id)
		{
			// Expects field to be a DefaultSummaryFieldDefinition and looks the id up only in that
			// field's ValueList.
			return ((object)field as DefaultSummaryFieldDefinition).ValueList.Resolve(id);
		}

		protected override ISummaryFieldStandardValue ResolveStandardValue(EntityId id)
		{
			// With no field given, the id is resolved through the manager's StandardValue instead
			// of one field's list.
			return Manager.StandardValue.Resolve(id);
		}
	}
}
