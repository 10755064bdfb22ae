/*
 * Holds the state of a task, including references that are released through SetReferenceField. The
 * two nested structs store nothing but their owning buffer. The task's workflow role users and
 * summary field values live in each role's RoleUserBuffer and each definition's ValueBuffer, both
 * keyed by this TaskDataBuffer. Initialize binds the structs to their owner, InitializeClone
 * copies the entries keyed by the source buffer to the clone, and Dispose removes this buffer's
 * entries. Their UpdateContent and PushContent are gated by the Master2 and CustomFields data
 * flags.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class TaskDataBuffer : BOStandardDataBuffer
	{
		internal TaskType Type;

		internal TimePeriod Period;

		private BurdenPool burdenPool;

		internal BurdenPool BurdenPool
		{
			get
			{
				return this.burdenPool;
			}
			set
			{
				this.SetReferenceField<BurdenPool>(ref this.burdenPool, value);
			}
		}

		internal short BurdenMask;

		internal int Quantity;

		internal double? Fee;

		internal double? TPEWorstCaseFactor;

		internal double? TPEBestCaseFactor;

		internal LaborResDisplay LaborResDisplay;

		internal TimeFrame? WorkflowDueDate;

		internal WorkflowRoleUserCollection WorkflowRoleUsers;

		private WorkflowStep workflowStep;

		internal WorkflowStep WorkflowStep
		{
			get
			{
				return this.workflowStep;
			}
			set
			{
				this.SetReferenceField<WorkflowStep>(ref this.workflowStep, value);
			}
		}

		internal bool WorkflowStepOverridden;

		internal WorkflowBreakStatus WorkflowState;

		internal WorkflowStatus WorkflowStatus
		{
			get
			{
				// A new WorkflowStatus is built from the three workflow fields on each read.
				return new WorkflowStatus(this.WorkflowStep, this.WorkflowState, this.WorkflowStepOverridden);
			}
		}

		internal SummaryFieldCollection SummaryFields;

		private TaskDataBuffer()
		{
		}

		/// <summary>
		/// The structs need their owner bound before any call that reaches this.owner.Owner.
		/// </summary>
		internal override void Initialize(BusinessObject owner)
		{
			base.Initialize(owner);
			this.WorkflowRoleUsers.Initialize(this);
			this.SummaryFields.Initialize(this);
		}

		protected override void InitializeClone()
		{
			// Each struct's InitializeClone reads the entries keyed by its current owner, then
			// rebinds to this buffer as the new key.
			base.InitializeClone();
			this.WorkflowRoleUsers.InitializeClone(this);
			this.SummaryFields.InitializeClone(this);
		}

		internal override void Dispose()
		{
			this.WorkflowRoleUsers.Dispose();
			this.SummaryFields.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// A view over per-role storage: each WorkflowRole keeps the chosen user for every task
		/// buffer in its RoleUserBuffer.
		/// </summary>
		internal struct WorkflowRoleUserCollection
		{
			private TaskDataBuffer owner;

			private WorkflowRoleCollection Roles
			{
				get
				{
					return this.owner.Owner.ParentProposal.WorkflowRoles;
				}
			}

			internal WorkflowRoleUser GetValue(WorkflowRole role)
			{
				return role.GetRoleUser(this.owner);
			}

			internal void SetValue(WorkflowRole role, WorkflowRoleUser value)
			{
				role.SetRoleUser(this.owner, value);
			}

			/// <summary>
			/// Sets null on every role, which clears this task's user for each of them.
			/// </summary>
			internal void Clear()
			{
				foreach (WorkflowRole workflowRole in this.Roles.GetInternalIterator())
				{
					workflowRole.SetRoleUser(this.owner, null);
				}
			}

			internal void Initialize(TaskDataBuffer owner)
			{
				this.owner = owner;
			}

			internal void InitializeClone(TaskDataBuffer newOwner)
			{
				foreach (WorkflowRole workflowRole in this.Roles.GetInternalIterator())
				{
					WorkflowRoleUser value;
					if (workflowRole.RoleUserBuffer.TryGetValue(this.owner, out value))
					{
						workflowRole.RoleUserBuffer.Add(newOwner, value);
					}
				}
				this.owner = newOwner;
			}

			internal void Dispose()
			{
				bool flag = this.owner == null;
				if (!flag)
				{
					// Reads the workflowRoles field rather than the Roles property, and skips
					// cleanup when the proposal has no role collection.
					WorkflowRoleCollection workflowRoleCollection = this.owner.Owner.ParentProposal.workflowRoles;
					if (workflowRoleCollection != null)
					{
						foreach (WorkflowRole workflowRole in workflowRoleCollection.items)
						{
							workflowRole.RoleUserBuffer.Remove(this.owner);
						}
					}
					this.owner = null;
				}
			}

			internal void UpdateContent(TaskData source)
			{
				// Runs only when the DTO carries Master2 data.
				bool flag = !source.dataFlags[CoreDataFlags.Master2];
				if (!flag)
				{
					WorkflowRoleCollection roles = this.Roles;
					SetBuffer<WorkflowRole> setBuffer = new SetBuffer<WorkflowRole>(source.WorkflowRoleUsers.Count);
					foreach (EntityId entityId in source.WorkflowRoleUsers)
					{
						WorkflowRoleUser workflowRoleUser = this.owner.Owner.ProposalEntityManager.WorkflowRole.User.Resolve(entityId);
						WorkflowRole parent = workflowRoleUser.Parent;
						// Each listed user is set on its own parent role, and that role is
						// recorded as set.
						parent.SetRoleUser(this.owner, workflowRoleUser);
						setBuffer.Add(parent);
					}
					// If the recorded roles do not match the role count, each role not listed is
					// cleared. For example, with 3 roles and users for 2, the count is 2, not 3,
					// so the third role gets null.
					if (roles.CoreCount != setBuffer.Count)
					{
						for (int i = roles.CoreCount - 1; i >= 0; i--)
						{
							WorkflowRole workflowRole = roles.CoreGetAt(i);
							if (!setBuffer.Contains(workflowRole))
							{
								workflowRole.SetRoleUser(this.owner, null);
							}
						}
					}
				}
			}

			internal void PushContent(TaskData target)
			{
				bool flag = !target.dataFlags[CoreDataFlags.Master2];
				if (!flag)
				{
					WorkflowRoleCollection roles = this.Roles;
					// The container is sized to the role count, and roles with no entry for this
					// task are left out.
					target.WorkflowRoleUsers = new DataContainer<EntityId>(roles.CoreCount);
					foreach (WorkflowRole workflowRole in roles.GetInternalIterator())
					{
						WorkflowRoleUser workflowRoleUser;
						if (workflowRole.RoleUserBuffer.TryGetValue(this.owner, out workflowRoleUser))
						{
							target.WorkflowRoleUsers.Add(workflowRoleUser.Id);
						}
					}
				}
			}

			internal bool DataEquals(WorkflowRoleUserCollection other)
			{
				// Buffers from different role collections never match. The same owner matches
				// without comparing roles, and otherwise each role's user must be the same object.
				if (!object.ReferenceEquals(this.Roles, other.Roles))
				{
					return false;
				}
				if (!object.ReferenceEquals(this.owner, other.owner))
				{
					foreach (WorkflowRole workflowRole in this.Roles.GetInternalIterator())
					{
						if (!object.ReferenceEquals(workflowRole.GetRoleUser(this.owner), workflowRole.GetRoleUser(other.owner)))
						{
							return false;
						}
					}
				}
				return true;
			}
		}

		/// <summary>
		/// A view over per-definition storage: each SummaryFieldDefinition keeps this task's value
		/// in its ValueBuffer.
		/// </summary>
		internal struct SummaryFieldCollection
		{
			private TaskDataBuffer owner;

			private SummaryFieldDefinitionCollection Definitions
			{
				[DebuggerStepThrough]
				get
				{
					return this.owner.Owner.ParentProposal.summaryFieldDefinitions;
				}
			}

			/// <summary>
			/// fieldIndex is a core position in the proposal's summary field definitions.
			/// </summary>
			internal SummaryFieldValue? GetValue(int fieldIndex)
			{
				return this.Definitions.CoreGetAt(fieldIndex).GetValue(this.owner);
			}

			internal void SetValue(int fieldIndex, SummaryFieldValue? value)
			{
				this.Definitions.CoreGetAt(fieldIndex).SetValue(this.owner, value);
			}

			internal void Clear()
			{
				foreach (SummaryFieldDefinition summaryFieldDefinition in this.Definitions.GetInternalIterator())
				{
					summaryFieldDefinition.SetValue(this.owner, null);
				}
			}

			internal void Initialize(TaskDataBuffer owner)
			{
				this.owner = owner;
			}

			internal void InitializeClone(TaskDataBuffer newOwner)
			{
				foreach (SummaryFieldDefinition summaryFieldDefinition in this.Definitions.GetInternalIterator())
				{
					SummaryFieldValue value;
					if (summaryFieldDefinition.ValueBuffer.TryGetValue(this.owner, out value))
					{
						summaryFieldDefinition.ValueBuffer.Add(newOwner, value);
					}
				}
				this.owner = newOwner;
			}

			internal void Dispose()
			{
				if (this.owner != null)
				{
					SummaryFieldDefinitionCollection definitions = this.Definitions;
					if (definitions != null)
					{
						foreach (SummaryFieldDefinition summaryFieldDefinition in definitions.items)
						{
							summaryFieldDefinition.ValueBuffer.Remove(this.owner);
						}
					}
					this.owner = null;
				}
			}

			internal void UpdateContent(TaskData source)
			{
				// Runs only when the DTO carries CustomFields data.
				bool flag = !source.dataFlags[CoreDataFlags.CustomFields];
				if (!flag)
				{
					SummaryFieldDefinitionCollection definitions = this.Definitions;
					SetBuffer<SummaryFieldDefinition> setBuffer = new SetBuffer<SummaryFieldDefinition>(source.SummaryFields.Count);
					foreach (DataRecord<SummaryFieldData> dataRecord in source.SummaryFields)
					{
						SummaryFieldValueType type = dataRecord.Data.Type;
						// Empty records are not recorded, so the clearing pass below sets their
						// fields to null.
						if (type != SummaryFieldValueType.Empty)
						{
							SummaryFieldDefinition summaryFieldDefinition = definitions.Resolve(dataRecord.Id);
							SummaryFieldValue value;
							switch (type)
							{
							case SummaryFieldValueType.Title:
								value = summaryFieldDefinition.TitleTable.Elements.Resolve(dataRecord.Data.TitleId.Value);
								break;
							case SummaryFieldValueType.StandardValue:
								value = summaryFieldDefinition.ValueList.Resolve(dataRecord.Data.ValueId.Value);
								break;
							case SummaryFieldValueType.Text:
							{
								SummaryFieldData data = dataRecord.Data;
								string name = (string)data.Value;
								// For List fields, stored text is looked up by name in the value
								// list instead of being kept as plain text.
								if (summaryFieldDefinition.DataBuffer.DataType == SummaryFieldDataType.List)
								{
									value = summaryFieldDefinition.ValueList.Find(name);
								}
								else
								{
									value = name;
								}
								break;
							}
							case SummaryFieldValueType.Number:
							{
								SummaryFieldData data = dataRecord.Data;
								value = (double)data.Value;
								break;
							}
							case SummaryFieldValueType.Date:
							{
								SummaryFieldData data = dataRecord.Data;
								// Dates are stored as a TimeFrame at Day unit.
								value = ((DateTime)data.Value).ToTimeFrame(TimeUnit.Day);
								break;
							}
							default:
								// Any other value type throws InvalidCastException.
								throw new InvalidCastException();
							}
							summaryFieldDefinition.SetValue(this.owner, new SummaryFieldValue?(value));
							setBuffer.Add(summaryFieldDefinition);
						}
					}
					// Same trimming as for role users: definitions missing from the DTO lose this
					// task's value.
					if (definitions.CoreCount != setBuffer.Count)
					{
						for (int i = definitions.CoreCount - 1; i >= 0; i--)
						{
							SummaryFieldDefinition summaryFieldDefinition2 = definitions.CoreGetAt(i);
							if (!setBuffer.Contains(summaryFieldDefinition2))
							{
								summaryFieldDefinition2.SetValue(this.owner, null);
							}
						}
					}
				}
			}

			internal void PushContent(TaskData target)
			{
				bool dataFlags = target.GetDataFlags(CoreDataFlags.CustomFields);
				if (dataFlags)
				{
					SummaryFieldDefinitionCollection definitions = this.Definitions;
					target.SummaryFields = new DataContainer<DataRecord<SummaryFieldData>>(definitions.CoreCount);
					foreach (SummaryFieldDefinition summaryFieldDefinition in definitions.GetInternalIterator())
					{
						SummaryFieldValue value;
						if (summaryFieldDefinition.ValueBuffer.TryGetValue(this.owner, out value))
						{
							// Each value is written as a record keyed by its definition's id, and
							// definitions with no value are omitted.
							target.SummaryFields.Add(new SummaryFieldData(value).ToDataRecord(summaryFieldDefinition.Id));
						}
					}
				}
			}

			internal bool DataEquals(SummaryFieldCollection other)
			{
				if (!object.ReferenceEquals(this.Definitions, other.Definitions))
				{
					return false;
				}
				if (!object.ReferenceEquals(this.owner, other.owner))
				{
					foreach (SummaryFieldDefinition summaryFieldDefinition in this.Definitions.GetInternalIterator())
					{
						SummaryFieldValue? value = summaryFieldDefinition.GetValue(this.owner);
						SummaryFieldValue? value2 = summaryFieldDefinition.GetValue(other.owner);
						// Two missing values are equal and one missing value is not. When both are
						// present they are compared with !=.
						if (value.HasValue != value2.HasValue || (value.HasValue && value.GetValueOrDefault() != value2.GetValueOrDefault()))
						{
							return false;
						}
					}
				}
				return true;
			}
		}
	}
}
