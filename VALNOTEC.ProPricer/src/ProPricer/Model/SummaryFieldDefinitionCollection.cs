/*
 * Holds a proposal's summary field definitions and fills them from the workspace's proposal
 * defaults. InitializeDefaults sets the LoadingDefaults flag around ApplyDefaults and clears it in
 * a finally block, even when the copy throws. ApplyDefaults adds one definition for each default
 * definition and copies its settings and standard values. Each new item is committed with EndEdit,
 * or on failure rolled back with CancelEdit and the exception rethrown.
 */
using System.ServiceModel;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Core.Security;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class SummaryFieldDefinitionCollection : SummaryFieldDefinition<Proposal, SummaryFieldDefinitionCollection, SummaryFieldDefinition, SummaryFieldDefinitionData, SummaryFieldDefinitionDataBuffer>.BMCollection
	{
		#region Constructors
		private SummaryFieldDefinitionCollection()
		{
		}
		#endregion //Constructors

		#region Manager Event Proxies

		internal SummaryFieldDefinitionManager Manager
		{
			get
			{
				return (SummaryFieldDefinitionManager)base.Manager;
			}
		}

		#endregion //ManagerEvent

		#region SecurityDescriptorProvider

		protected override PermissionSet GetPermissionsCore()
		{
			return SecurityDescriptor.DerivePermissions
			(
				base.GetPermissionsCore(),
				ComponentContext.GetPermissions(SecurityTarget.Proposal_SummaryFieldInfo)
			);
		}
		#endregion //SecurityDescriptorProvider

		#region StateMonitor

		/// <summary>
		/// Changes are refused while the parent proposal's summary field map is in an edit.
		/// </summary>
		protected override void EnsureCanModifyCore()
		{
			base.EnsureCanModifyCore();
			//ensure that we're not in the middle of other object edit.
			this.EnsureStateCondition(!this.Parent.SummaryFieldMap.IsEditing());
		}

		#endregion //StateMonitor

		#region DataBuffer

		/// <summary>
		/// Searches only the given definition's own value list, while the overload below searches
		/// the manager's StandardValue set.
		/// </summary>
		protected override ISummaryFieldStandardValue ResolveStandardValue(ISummaryFieldDefinition field, EntityId id)
		{
			return (field as SummaryFieldDefinition).ValueList.Resolve(id);
		}

		protected override ISummaryFieldStandardValue ResolveStandardValue(EntityId id)
		{
			return this.Manager.StandardValue.Resolve(id);
		}

		#endregion //DataBuffer

		#region Defaults

		internal void InitializeDefaults()
		{
			this.SetStateFlags(StateFlags.LoadingDefaults, true);
			try
			{
				this.ApplyDefaults();
			}
			finally
			{
				this.SetStateFlags(StateFlags.LoadingDefaults, false);
			}
		}

		private void ApplyDefaults()
		{
			// Property security stays suppressed for the whole loop, so every default setting can
			// be written into the new buffers.
			using (SecurityContext.CurrentScope securityScope = SecurityContext.CurrentScope.SuppressPropertySecurity())
			{
				foreach (DefaultSummaryFieldDefinition defSrc in this.ParentWorkspace.ProposalDefaults.SummaryFieldDefinitions.items)
				{
					// A default definition that is still being edited fails this state check and
					// aborts the copy.
					defSrc.EnsureStateCondition(!defSrc.IsEditing());
					SummaryFieldDefinition definition = this.AddNew(null);
					try
					{
						DefaultSummaryFieldDefinitionDataBuffer defBuf = defSrc.DataBuffer;
						SummaryFieldDefinitionDataBuffer buffer = definition.DataBuffer;
						buffer.DataType = defBuf.DataType;
						buffer.Name = defBuf.Name;
						buffer.MaxLength = defBuf.MaxLength;
						buffer.Required = defBuf.Required;
						buffer.SortType = defBuf.SortType;
						buffer.AddToList = defBuf.AddToList;
						buffer.PromptToAdd = defBuf.PromptToAdd;

						SummaryFieldStandardValueList list = definition.ValueList;
						// Standard values and the default value are copied only when the new value
						// list is accessible; otherwise the definition is committed with just its
						// buffer settings.
						if (list.IsAccessible())
						{
							foreach (DefaultSummaryFieldStandardValue defaultValSrc in defSrc.ValueList.items)
							{
								SummaryFieldStandardValue value = list.AddNew(null);
								try
								{
									value.Value = defaultValSrc.Value;
									value.Description = defaultValSrc.Description;
									value.EndEdit(null);
								}
								catch
								{
									value.CancelEdit(null);
									throw;
								}
							}
							if (defBuf.DefaultValue != null)
							{
								// The default is found with Find in the newly filled list, so it
								// points at this definition's own standard value and not at the
								// defaults-side entry.
								buffer.DefaultValue = VALNOTEC.Core.Optional.Value(list.Find(defBuf.DefaultValue.Value));
							}
						}
						definition.EndEdit(null);
					}
					catch
					{
						definition.CancelEdit(null);
						throw;
					}
				}
			}
		}

		#endregion //Defaults
	}
}
