/*
 * Defines the summary field definition held by ProposalDefaults, together with the rules for its
 * name and the source of its standard values. Beyond the base unique-key check, its name may not
 * equal the parent's TaskIdLabel, ignoring case. Standard values are resolved on each access
 * through the owning collection's manager. Edit tracking sets the Master flag when the buffer's
 * DataEquals differs from the original buffer.
 */
namespace VALNOTEC.ProPricer.Model
{
	using System;
	using System.Diagnostics;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using VALNOTEC.ProPricer.Model.Core.Managers;
	using VALNOTEC.ProPricer.Model.General;
	using VALNOTEC.ProPricer.Model.General.Rules;

	//*****************************************************************************
	//  Project      : ProPricer
	//  Component    : Model
	//  Class Name   : DefaultSummaryFieldDefinition
	//
	//  Description  : Business model generated for ProPricer from static data model.
	//
	//*****************************************************************************

	/// <summary>
	/// A DefaultSummaryFieldDefinition instance
	/// </summary>
	[BODescriptorType(typeof(SummaryFieldDefinition<ProposalDefaults, DefaultSummaryFieldDefinitionCollection, DefaultSummaryFieldDefinition, DefaultSummaryFieldDefinitionData, VALNOTEC.ProPricer.Model.Core.DataBuffers.DefaultSummaryFieldDefinitionDataBuffer>.BMObject.Descriptor))]
	[BMCollectionIsLockable(false)]
	public sealed class DefaultSummaryFieldDefinition : SummaryFieldDefinition<ProposalDefaults, DefaultSummaryFieldDefinitionCollection, DefaultSummaryFieldDefinition, DefaultSummaryFieldDefinitionData, VALNOTEC.ProPricer.Model.Core.DataBuffers.DefaultSummaryFieldDefinitionDataBuffer>.BMObject
	{
		internal DefaultSummaryFieldStandardValueList valueList;
		private DefaultSummaryFieldDefinition() 
		{
			// do nothing
		}

		#region Class Descriptors

		#endregion

		//*******************************************************
		//  Calculated Properties
		//*******************************************************

		#region Calculated Properties

		//-------------------------------------------------------
		internal DefaultSummaryFieldDefinitionManager SubEntityManager
		{
			// Delegates to the owning collection's Manager, so it needs parentCollection to be
			// set.
			[DebuggerStepThrough]
			get { return this.parentCollection.Manager; }
		}

		#endregion

		//*******************************************************
		//  Methods and Functions
		//*******************************************************

		#region Rules

		internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
		{
			// A base failure is returned first, leaving errorInfo as the base rule filled it.
			if (!base.ValidateUniqueKeyRule(sender, ref errorInfo))
				return false;

			// The comparison ignores case, so with a TaskIdLabel of "Task ID" a field named "task
			// id" fails the unique-key rule.
			if (dataBuffer.Name.Equals(Parent.TaskIdLabel, StringComparison.OrdinalIgnoreCase))
			{
				sender.SetErrorInfo(this, ref errorInfo);
				return false;
			}
			return true;
		}

		#endregion

		protected override void UpdateModificationFlags()
		{
			// Set when the buffer no longer matches the original buffer and cleared when it
			// matches again.
			editContext.SetModificationFlags(VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master, !dataBuffer.DataEquals(editContext.OriginalDataBuffer));
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public DefaultSummaryFieldStandardValueList ValueList
		{
			get
			{
				// Resolved through the manager's StandardValue on every access; nothing is cached
				// in this property.
				return this.SubEntityManager.StandardValue.ResolveCollection(this);
			}
		}

		/// <summary>
		/// Exposes the same list through the interface type used by the generic base.
		/// </summary>
		protected override ISummaryFieldStandardValueList<ISummaryFieldStandardValue> GetValueList()
		{
			return ValueList;
		}
	}
}
