/*
 * Stores the field data behind assignment, rate override, workflow, report, company and permission
 * business objects. Each buffer is bound to its owner in Initialize, which also creates owned
 * sub-buffers such as spreads or expense sets; InitializeClone then replaces those references with
 * the results of their own Clone calls. Several buffers copy content to and from plain data
 * structures with UpdateContent and PushContent, and compare content with equality methods. The
 * travel override keeps a sparse keyed set of per-expense rate buffers, and reads fall back to the
 * rate table source. The locked-proposal permission buffers decide per security target whether to
 * return the target's full set, defer to the user's own permissions, or compute locked permissions
 * from workspace defaults.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Security;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	// Assignment: ResourceSet
	public sealed class ResourceSetAssignmentDataBuffer : BONameDataBuffer
	{
		/// <summary>
		/// Backing field for ResourceSet; it is only written through SetReferenceField in the
		/// property setter.
		/// </summary>
		private ResourceSet resourceSet;
		
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		private ResourceSetAssignmentDataBuffer()
		{
		}
		
		[IsMasterData]
		internal ResourceSet ResourceSet
		{
			get { return resourceSet; }
			set { SetReferenceField(ref resourceSet, value); }
		}
		
		/// <summary>
		/// A direct cast, so it throws InvalidCastException if the owner is any other business
		/// object type.
		/// </summary>
		internal ResourceSetAssignment Owner => (ResourceSetAssignment)base.Owner;
		
		/// <summary>
		/// Stays null on root assignments; InitializeDefaults sets it to 1.0 only for non-root
		/// owners.
		/// </summary>
		internal double? Factor;
		/// <summary>
		/// Created in Initialize only for root owners, so on non-root assignments it remains null.
		/// </summary>
		internal SpreadBuffer Spread;

		internal override void Initialize(BusinessObject owner)
		{
			base.Initialize(owner);

			// Only root assignments get a spread; this is why InitializeClone has to null-check
			// it.
			if (Owner.IsRoot)
				Spread = new SpreadBuffer(Owner);
		}

		protected override void InitializeClone()
		{
			base.InitializeClone();

			// Non-root buffers never received a spread, so cloning unconditionally would throw a
			// NullReferenceException.
			if (Spread != null)
				Spread = Spread.Clone();
		}
		
		/// <summary>
		/// Compares Name, the ResourceSet reference with == and the nullable Factor; Spread is
		/// ignored. A null Factor equals only another null, so a root (null) and a non-root (1.0)
		/// buffer never match.
		/// </summary>
		internal bool MasterDataEquals(ResourceSetAssignmentDataBuffer other)
		{
			return Name == other.Name && this.ResourceSet == other.ResourceSet && Factor == other.Factor;
		}

		/// <summary>
		/// Call after Initialize, since it reads Owner.IsRoot. A root owner keeps Factor null.
		/// </summary>
		internal void InitializeDefaults()
		{
			if (!Owner.IsRoot)
				Factor = 1.0;
		}
	}

	// Assignment: ResourceSetResource
	public sealed class ResourceSetAssignmentResourceDataBuffer : BODataBuffer
	{
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		private ResourceSetAssignmentResourceDataBuffer()
		{
		}
		
		internal ResourceSetAssignmentResource Owner => (ResourceSetAssignmentResource)base.Owner;
		
		/// <summary>
		/// Never assigned here; Initialize, InitializeClone and Dispose all forward to it with this
		/// buffer as its parent.
		/// </summary>
		internal ResourceAssignmentInfoBuffer AssignmentInfo;
		internal double Factor;
		internal LearningCurveAssignmentData LearningCurve;

		internal override void Initialize(BusinessObject owner)
		{
			base.Initialize(owner);
			// Runs after base.Initialize so that the owner is bound before the sub-buffer is
			// attached to this buffer.
			AssignmentInfo.Initialize(this);
		}

		protected override void InitializeClone()
		{
			base.InitializeClone();
			AssignmentInfo.InitializeClone(this);
		}

		/// <summary>
		/// Sets assignment info defaults, a factor of 1.0 and a new learning curve of the given
		/// type.
		/// </summary>
		internal void InitializeDefaults(LearningCurveType CurveType)
		{
			AssignmentInfo.InitializeDefaults();
			Factor = 1.0;
			LearningCurve.InitializeNew(CurveType);
		}

		/// <summary>
		/// Copies every field from the data structure, passing CoreDataFlags.All so all assignment
		/// info flags are included. LearningCurve is assigned as a whole.
		/// </summary>
		internal void UpdateContent(ResourceSetAssignmentResourceData source)
		{
			AssignmentInfo.UpdateContent(source.AssignmentInfo, CoreDataFlags.All);
			Factor = source.Factor;
			LearningCurve = source.LearningCurve;
		}

		/// <summary>
		/// The target is taken by ref, so field writes land in the caller's own variable.
		/// </summary>
		internal void PushContent(ref ResourceSetAssignmentResourceData target)
		{
			AssignmentInfo.PushContent(ref target.AssignmentInfo, CoreDataFlags.All);
			target.Factor = Factor;
			target.LearningCurve = LearningCurve;
		}

		/// <summary>
		/// Factor is compared exactly with ==, so 1.0 and 1.0000001 count as different. The
		/// learning curves are compared by ref through the static helper.
		/// </summary>
		internal bool DataEquals(ResourceSetAssignmentResourceDataBuffer other)
		{
			return AssignmentInfo.DataEquals(other.AssignmentInfo) && this.Factor == other.Factor
				&& LearningCurveAssignmentData.DataEquals(ref this.LearningCurve, ref other.LearningCurve); ;
		}

		internal override void Dispose()
		{
			// The sub-buffer is disposed before base.Dispose, while this buffer is still intact.
			AssignmentInfo.Dispose();

			base.Dispose();
		}
	}

	// Override: Rate
	public sealed class DirectRateOverrideDataBuffer : BODataBuffer
	{
		internal string Description;
		internal DirectRateOverrideFlags OverrideFlags;

		/// <summary>
		/// Returns true if any of the given bits is set, not all of them. For example, passing A|B
		/// when only A is set returns true.
		/// </summary>
		internal bool GetOverrideFlags(DirectRateOverrideFlags flags)
		{
			return (OverrideFlags & flags) != 0;
		}

		/// <summary>
		/// Sets or clears every bit in flags together and leaves all other bits unchanged.
		/// </summary>
		internal void SetOverrideFlags(DirectRateOverrideFlags flags, bool set)
		{
			if (set)
				OverrideFlags |= flags;
			else
				OverrideFlags &= ~flags;
		}
	}
	
	// Formula
	public sealed class FormulaAssignmentDataBuffer : BOStandardDataBuffer
	{
		internal string Text;
		internal double Result;

		FormulaAssignmentDataBuffer()
		{
		}

		internal FormulaAssignment Owner => (FormulaAssignment)base.Owner;
	}

	// Formula
	public sealed class FormulaAssignmentResourceDataBuffer : BODataBuffer
	{
		FormulaAssignmentResourceDataBuffer()
		{
		}

		internal FormulaAssignmentResource Owner => (FormulaAssignmentResource)base.Owner;
		
		internal ResourceAssignmentInfoBuffer ResourceAssignmentInfo;
		internal SpreadBuffer Spread;
		
		internal override void Initialize(BusinessObject owner)
		{
			base.Initialize(owner);

			ResourceAssignmentInfo.Initialize(this);

			// Always created here, unlike the root-only spread of ResourceSetAssignment, so
			// InitializeClone can clone it without a null check.
			Spread = new SpreadBuffer(Owner);
		}

		protected override void InitializeClone()
		{
			base.InitializeClone();

			ResourceAssignmentInfo.InitializeClone(this);
			Spread = Spread.Clone();
		}

		internal override void Dispose()
		{
			ResourceAssignmentInfo.Dispose();

			base.Dispose();
		}
	}

	// Assignment: ResourceGroup
	public sealed class ResourceGroupAssignmentDataBuffer : ResourceGroupAssignmentDefinitionDataBuffer
	{
		/// <summary>
		/// Backing field for BaseFilterTaskSelection, written only through SetReferenceField.
		/// </summary>
		TaskSelection baseFilterTaskSelection;
		
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		private ResourceGroupAssignmentDataBuffer()
		{
		}
		
		[IsMasterData]
		internal string Name;
		/// <summary>
		/// Unlike Name and BaseFilterTaskSelection, this field carries no IsMasterData attribute.
		/// </summary>
		internal TimePeriod BaseFilterPeriod;
		[IsMasterData]
		internal TaskSelection BaseFilterTaskSelection
		{
			[DebuggerStepThrough]
			get { return baseFilterTaskSelection; }
			[DebuggerStepThrough]
			set { SetReferenceField(ref baseFilterTaskSelection, value); }
		}
		
		internal ResourceGroupAssignment Owner => (ResourceGroupAssignment)base.Owner;
		
		/// <summary>
		/// Extends the definition's derivative resource buffer with its own spread, created at
		/// Initialize and cloned at InitializeClone.
		/// </summary>
		public sealed class DerivativeResource : ResourceGroupAssignmentDefinitionDataBuffer.DerivativeResource
		{
			DerivativeResource()
			{
			}
			
			internal ResourceGroupAssignmentDerivativeResource Owner => (ResourceGroupAssignmentDerivativeResource)base.Owner;
			
			internal SpreadBuffer Spread;
			
			internal override void Initialize(BusinessObject owner)
			{
				base.Initialize(owner);
				Spread = new SpreadBuffer(Owner);
			}

			protected override void InitializeClone()
			{
				base.InitializeClone();
				Spread = Spread.Clone();
			}
		}
	}

	// Override: Scheduled
	public sealed class ScheduledRateOverrideDataBuffer : BODataBuffer
	{
		internal string Description;
		internal ScheduledRateOverrideFlags OverrideFlags;
		internal double? Discount;

		/// <summary>
		/// Same any-bit test as the direct override: returns true if at least one of the given bits
		/// is set.
		/// </summary>
		internal bool GetOverrideFlags(ScheduledRateOverrideFlags flags)
		{
			return (OverrideFlags & flags) != 0;
		}

		/// <summary>
		/// Sets or clears all the given bits at once and leaves the rest untouched.
		/// </summary>
		internal void SetOverrideFlags(ScheduledRateOverrideFlags flags, bool set)
		{
			if (set)
				OverrideFlags |= flags;
			else
				OverrideFlags &= ~flags;
		}
	}
	
	// Activity
	public sealed class ActivityDataBuffer : BONameDataBuffer
	{
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		private ActivityDataBuffer()
		{
		}
		
		internal TimePeriod Period;
		internal string Activities;
	}

	// Activity: Resource
	public sealed class ActivityResourceDataBuffer : ResourceAssignmentBaseDataBuffer
	{
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		private ActivityResourceDataBuffer()
		{
		}
	}

	// Product
	public sealed class ProductAssignmentDataBuffer : BODataBuffer
	{
		Product product;
		
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		private ProductAssignmentDataBuffer()
		{
		}
		
		[IsMasterData]
		internal Product Product
		{
			[DebuggerStepThrough]
			get { return product; }
			[DebuggerStepThrough]
			set { SetReferenceField(ref product, value); }
		}
	}

	// Override: Travel
	public sealed class TravelRateOverrideDataBuffer : BODataBuffer
	{
		internal string Description;
		internal TravelRateOverrideFlags OverrideFlags;
		/// <summary>
		/// A sparse set keyed by expense definition through ExpenseBuffer.KeySelector. Entries are
		/// added on demand by GetExpenseBuffer and removed by Purge, Clear or UpdateExpenseContent.
		/// </summary>
		internal KeyedSetBuffer<TravelExpenseDefinition, ExpenseBuffer> Expenses;

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		private TravelRateOverrideDataBuffer()
		{
		}

		internal override void Initialize(BusinessObject owner)
		{
			base.Initialize(owner);

			Expenses = new KeyedSetBuffer<TravelExpenseDefinition, ExpenseBuffer>(ExpenseBuffer.KeySelector);
		}

		protected override void InitializeClone()
		{
			base.InitializeClone();

			// Builds a fresh set with the same count and key extractor, then clones each item with
			// this buffer as the new parent, so the clone's items do not point back to the source
			// buffer.
			var source = this.Expenses;
			this.Expenses = new KeyedSetBuffer<TravelExpenseDefinition, ExpenseBuffer>(source.Count, source.KeyExtractor);
			foreach (var item in source)
			{
				this.Expenses.Add((ExpenseBuffer)item.Clone(this));
			}
		}

		internal override void Dispose()
		{
			// Each expense is disposed before the set is trimmed to zero and the base buffer is
			// disposed.
			foreach (var item in this.Expenses)
			{
				item.Dispose();
			}
			this.Expenses.TrimToZero();

			base.Dispose();
		}

		internal bool GetOverrideFlags(TravelRateOverrideFlags flags)
		{
			return (this.OverrideFlags & flags) != 0;
		}

		internal void SetOverrideFlags(TravelRateOverrideFlags flags, bool set)
		{
			if (set)
				this.OverrideFlags |= flags;
			else
				this.OverrideFlags &= ~flags;
		}

		internal TravelRateOverride Owner => (TravelRateOverride)base.Owner;

		internal Proposal Proposal => this.Owner.Parent;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal TravelExpenseDefinitionCollection ExpenseDefinitions => this.Proposal.Library.TravelExpenseDefinitions;

		/// <summary>
		/// Resolves the definition by its position in the library's travel expense definitions. The
		/// returned Expense is a new view on every call and does not add anything to Expenses.
		/// </summary>
		internal Expense GetExpense(int index)
		{
			return GetExpense(this.ExpenseDefinitions[index]);
		}

		internal Expense GetExpense(TravelExpenseDefinition definition)
		{
			return new Expense(this, definition);
		}

		/// <summary>
		/// Returns the existing buffer for the definition. With addIfNotExists it creates and adds
		/// one on a miss; without it, a miss yields whatever TryGetItem leaves in the out variable,
		/// which the Expense getters read through ?.
		/// </summary>
		internal ExpenseBuffer GetExpenseBuffer(TravelExpenseDefinition definition, bool addIfNotExists = false)
		{
			ExpenseBuffer buffer;
			if (!this.Expenses.TryGetItem(definition, out buffer) && addIfNotExists)
				this.Expenses.Add(buffer = new ExpenseBuffer(this, definition));
			return buffer;
		}

		/// <summary>
		/// Works in two passes. First it upserts one buffer for each incoming expense, resolving
		/// ExpenseId to a definition, and records that definition. Then it removes and disposes
		/// every buffer whose definition was not recorded. For example, buffers {A,B,C} with a
		/// source of {B,D} end as {B,D}, with A and C disposed.
		/// </summary>
		internal void UpdateExpenseContent(TravelRateOverrideData source)
		{
			var definitions = this.ExpenseDefinitions;
			var updated = new SetBuffer<TravelExpenseDefinition>(source.Expenses.Count);
			foreach (var item in source.Expenses)
			{
				var definition = definitions.Resolve(item.ExpenseId);
				GetExpenseBuffer(definition, true).UpdateContent(item);
				updated.Add(definition);
			}

			// Iterates backward so RemoveAt does not shift the indices that are still to be
			// visited.
			for (int i = this.Expenses.Count - 1; i >= 0; i--)
			{
				if (!updated.Contains(this.Expenses.GetAt(i).Definition))
					this.Expenses.RemoveAt(i).Dispose();
			}
		}

		/// <summary>
		/// Appends one data entry per buffer. Existing entries in target.Expenses are kept, so
		/// calling this twice appends everything twice.
		/// </summary>
		internal void PushExpenseContent(TravelRateOverrideData target)
		{
			foreach (var item in this.Expenses)
			{
				var expense = default(TravelRateOverrideData.Expense);
				item.PushContent(ref expense);
				target.Expenses.Add(expense);
			}
		}

		/// <summary>
		/// The counts must match, then every definition here must exist in other with equal rates.
		/// A different count returns false without looking up any items.
		/// </summary>
		internal bool ExpenseDataEquals(TravelRateOverrideDataBuffer other)
		{
			if (this.Expenses.Count != other.Expenses.Count)
				return false;

			foreach (var item in this.Expenses)
			{
				ExpenseBuffer otherItem;
				if (!other.Expenses.TryGetItem(item.Definition, out otherItem) || !ExpenseDataEquals(item, otherItem))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Compares all three nullable rates; null equals only null.
		/// </summary>
		private static bool ExpenseDataEquals(ExpenseBuffer x, ExpenseBuffer y)
		{
			return x.Rate == y.Rate && x.Rate2 == y.Rate2 && x.Rate3 == y.Rate3;
		}

		/// <summary>
		/// Holds the override rates for a single expense definition. The definition is fixed at
		/// construction and serves as its key in the parent set.
		/// </summary>
		internal sealed class ExpenseBuffer : BOSubDataBuffer
		{
			internal readonly TravelExpenseDefinition Definition;
			internal double? Rate, Rate2, Rate3;

			internal TravelExpenseType Type => this.Definition.Type;

			internal ExpenseBuffer(TravelRateOverrideDataBuffer parentDataBuffer, TravelExpenseDefinition definition)
				: base(parentDataBuffer)
			{
				this.Definition = definition;
				// Each expense buffer is flagged as master data from the moment it is created.
				this.DataFlags = CoreDataFlags.Master;
			}

			internal TravelRateOverrideDataBuffer ParentDataBuffer => (TravelRateOverrideDataBuffer)base.ParentDataBuffer;

			internal TravelRateOverride Owner => (TravelRateOverride)base.Owner;
			
			/// <summary>
			/// Indexes the owner's rate table source expenses by the definition's Index, so the two
			/// lists must line up by position.
			/// </summary>
			internal TravelRateTableElement.Expense Source => this.Owner.Source.Expenses[this.Definition.Index];

			internal void UpdateContent(TravelRateOverrideData.Expense source)
			{
				Rate = source.Rate;
				Rate2 = source.Rate2;
				Rate3 = source.Rate3;
			}

			internal void PushContent(ref TravelRateOverrideData.Expense target)
			{
				target.ExpenseId = Definition.Id;
				target.Rate = Rate;
				target.Rate2 = Rate2;
				target.Rate3 = Rate3;
			}

			internal bool HasContent()
			{
				return Rate.HasValue || Rate2.HasValue || Rate3.HasValue;
			}

			/// <summary>
			/// Removes this buffer only when all three rates are null; a buffer with any rate still
			/// set is kept.
			/// </summary>
			internal void Purge()
			{
				if (HasContent())
					return;

				Clear();
			}

			/// <summary>
			/// Removes itself from the parent set by its definition key and then disposes itself,
			/// so the instance must not be used afterwards.
			/// </summary>
			internal void Clear()
			{
				this.ParentDataBuffer.Expenses.Remove(this.Definition);
				this.Dispose();
			}

			internal static readonly IMapper<ExpenseBuffer, TravelExpenseDefinition> KeySelector =
				Mappers.Select<ExpenseBuffer, TravelExpenseDefinition>(source => source.Definition);
		}

		/// <summary>
		/// A lightweight view that holds no rates itself. Every read goes through the parent's set,
		/// so instances can be created freely. The setters acquire (create) the buffer, store the
		/// value, and purge when the value is null. For example, setting Rate to null where no
		/// buffer exists creates one and Purge removes it at once.
		/// </summary>
		internal sealed class Expense
		{
			internal TravelRateOverrideDataBuffer Owner { get; }
			internal TravelExpenseDefinition Definition { get; }

			internal Expense(TravelRateOverrideDataBuffer owner, TravelExpenseDefinition definition)
			{
				this.Owner = owner;
				this.Definition = definition;
			}

			internal TravelExpenseType Type => this.Definition.Type;
			
			internal ExpenseBuffer Buffer => this.Owner.GetExpenseBuffer(this.Definition, false);
			private ExpenseBuffer AcquireBuffer() => this.Owner.GetExpenseBuffer(this.Definition, true);
			
			internal TravelRateTableElementDataBuffer.Expense Source => this.Owner.Owner.Source.DataBuffer.GetExpense(this.Definition);

			internal double? Rate
			{
				get { return this.Buffer?.Rate; }
				set { var buffer = AcquireBuffer(); buffer.Rate = value; if (!value.HasValue) buffer.Purge(); }
			}
			/// <summary>
			/// Uses the override when present, otherwise the source rate. For example, a null
			/// override with a source Rate of 50 gives 50.
			/// </summary>
			internal double ActualRate => Rate ?? Source.Rate;

			internal double? Rate2
			{
				get { return this.Buffer?.Rate2; }
				set { var buffer = AcquireBuffer(); buffer.Rate2 = value; if (!value.HasValue) buffer.Purge(); }
			}
			internal double? ActualRate2 => Rate2 ?? Source.Rate2;
			/// <summary>
			/// Falls back from the Rate2 override, to the source Rate2, to ActualRate. For example,
			/// with both Rate2 values null and a Rate override of 40, the result is 40.
			/// </summary>
			internal double EffectiveRate2 => ActualRate2 ?? ActualRate;

			internal double? Rate3
			{
				get { return this.Buffer?.Rate3; }
				set { var buffer = AcquireBuffer(); buffer.Rate3 = value; if (!value.HasValue) buffer.Purge(); }
			}
			internal double? ActualRate3 => Rate3 ?? Source.Rate3;
			/// <summary>
			/// If neither Rate3 value is set, the fallback is EffectiveRate2 when the definition
			/// supports Rate2 for this proposal, and ActualRate otherwise.
			/// </summary>
			internal double EffectiveRate3 => ActualRate3 ?? (Definition.SupportsRate2(this.Owner.Proposal) ? this.EffectiveRate2 : this.ActualRate);
		}
	}

	// Workflow Step
	public sealed class WorkflowStepDataBuffer : BOStandardDataBuffer
	{
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		private WorkflowStepDataBuffer()
		{
		}

		internal WorkflowStep Owner => (WorkflowStep)base.Owner;

		internal bool Notify;
		internal bool AutoLock;
		internal bool RequireSignature;

		/// <summary>
		/// StepRole and Notification each hold one workflow role reference, written through
		/// SetReferenceField.
		/// </summary>
		public class StepRole : BODataBuffer
		{
			[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
			internal StepRole()
			{
			}

			WorkflowRole role;
			[IsMasterData]
			internal WorkflowRole Role { get => role; set => SetReferenceField(ref role, value); }
		}

		public class Notification : BODataBuffer
		{
			[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
			internal Notification()
			{
			}

			WorkflowRole role;
			[IsMasterData]
			internal WorkflowRole Role { get => role; set => SetReferenceField(ref role, value); }
			internal NotificationAddressBarType AddressBarType;
		}
	}

	// Report Category
	public sealed class ReportCategoryDataBuffer : BONameDataBuffer
	{
		internal ReportCategoryDataBuffer()
		{
		}
	}
	
	// Default Resource Group
	public sealed class DefaultAutogroupDataBuffer : BODataBuffer
	{
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		private DefaultAutogroupDataBuffer()
		{
		}
		
		ResourceGroup resourceGroup;
		
		[IsMasterData]
		internal ResourceGroup ResourceGroup
		{
			[DebuggerStepThrough]
			get { return resourceGroup; }
			[DebuggerStepThrough]
			set { SetReferenceField(ref resourceGroup, value); }
		}
		
		/// <summary>
		/// Packs two values: bits 0–1 hold Position and bits 2 and up hold TaskType. For example,
		/// 0b1110 reads as Position 2 and TaskType 3.
		/// </summary>
		internal byte Flags;
		
		internal AutogroupPosition Position
		{
			get { return (AutogroupPosition)(Flags & 0x3); }
			// Clears the low two bits and ORs in the value. A value above 3 would spill into the
			// TaskType bits.
			set { Flags = (byte)(Flags & ~0x03 | (byte)value); }
		}
		
		internal AutogroupTaskType TaskType
		{
			// Shifts right by two without masking, so every bit from 2 upward is read as TaskType.
			get { return (AutogroupTaskType)(Flags >> 2); }
			// Clears bits 2–3 and writes the shifted value. For example, Flags 0b0001 with
			// TaskType 2 becomes 0b1001.
			set { Flags = (byte)(Flags & ~0x0C | (byte)value << 2); }
		}
	}
	
	// Archive Job Log
	public sealed class ArchiveJobLogDataBuffer : BODataBuffer
	{
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		private ArchiveJobLogDataBuffer()
		{
		}
		
		internal string JobName;
		internal string JobDescription;
		internal string ExecutedBy;
		internal DateTime? StartTime;
		internal DateTime? EndTime;
		internal bool HasErrors;
	}

	// Default Form Info
	public sealed class DefaultFWPFormInfoDataBuffer : FWPFormInfoDataBuffer
	{
		internal DefaultFWPFormInfoDataBuffer()
		{
		}
		
		internal FWPFormProposalField WorkProposalNumber;
		internal FWPFormProposalField RevisionNumber;
		internal FWPFormProposalField WorkProposalTitle;
		internal FWPFormProposalField STARSAccountingFlexField;
		internal FWPFormProposalField HeadquartersOrganization;
		internal string DOEFieldOrganizationWorkProposalReviewerName;
		internal string DOEFieldOrganizationWorkProposalReviewerPhoneNumber;
		internal string DOEFieldOrganization;
		internal string ContractorName;
	}

	// Company Info
	public sealed class CompanyInfoDataBuffer : BONameDataBuffer
	{
		internal short Id;
		internal LocationInfoData Location;
		
		CompanyInfoDataBuffer()
		{
		}
	}
	
	// Locked Proposal - Default Permission
	internal sealed class DefaultLockedProposalPermissionInfoDataBuffer : PermissionInfoDataBuffer
	{
		internal DefaultLockedProposalPermissionInfo Owner => (DefaultLockedProposalPermissionInfo)base.Owner;

		/// <summary>
		/// With no target given, locked-proposal defaults grant item and container access.
		/// </summary>
		protected override BasePermissionSet GetDefaultBasePermissions()
		{
			return BasePermissionSet.ItemAccess | BasePermissionSet.ContainerAccess;
		}

		/// <summary>
		/// On proposal, SOW and BOE targets, any default that grants item access has its ItemEdit
		/// bit cleared. A default that already includes ItemEdit therefore loses it, and one
		/// without it stays without it.
		/// </summary>
		protected override BasePermissionSet GetDefaultBasePermissions(SecurityTargetInfo target, BasePermissionSet baseCategorySet)
		{
			var permissions = base.GetDefaultBasePermissions(target, baseCategorySet);
			switch (target.Key)
			{
				case SecurityTarget.Proposal:
				case SecurityTarget.TaskSOW:
				case SecurityTarget.TaskBOE:
					if ((permissions & BasePermissionSet.ItemAccess) != 0)
						permissions &= ~BasePermissionSet.ItemEdit;
					break;
			}
			return permissions;
		}
	}
	
	// Locked Proposal - Permission
	internal sealed class LockedProposalPermissionInfoDataBuffer : PermissionInfoDataBuffer
	{
		internal LockedProposalPermissionInfo Owner => (LockedProposalPermissionInfo)base.Owner;
		internal Workspace Workspace => this.Owner.Parent;
		internal Proposal Proposal => this.Owner.Proposal;
		internal User User => this.Owner.User;

		/// <summary>
		/// The workspace-wide locked-proposal info, used here only as the source of base permission
		/// defaults.
		/// </summary>
		private PermissionInfoDataBuffer GetDefaultInfo()
		{
			return this.Workspace.DefaultLockedProposalPermissionInfo.dataBuffer;
		}
		/// <summary>
		/// The user's own permission info, used whenever locked security does not apply.
		/// </summary>
		private PermissionInfoDataBuffer GetFallbackInfo()
		{
			return this.User.PermissionInfo.dataBuffer;
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||, so this means (Locking or (Locked and new)) together
		/// with (target defined for this type or the Algorithm target).
		/// </summary>
		private bool SuppressSecurityFor(SecurityTargetInfo target)
		{
			return (this.Proposal.StateIs(StateFlags.Locking) || this.Proposal.Locked && this.Proposal.IsNew()) && (target.IsDefinedFor(this.Type) || target.Key == SecurityTarget.Algorithm);
		}
		/// <summary>
		/// Locked security applies only while the proposal is locked and the target is defined for
		/// this type.
		/// </summary>
		private bool ProvideSecurityFor(SecurityTargetInfo target)
		{
			return this.Proposal.Locked && target.IsDefinedFor(this.Type);
		}

		/// <summary>
		/// Suppression is checked first because a locked new proposal also passes
		/// ProvideSecurityFor. Suppressed targets get the full container set. An unlocked proposal
		/// defers to the user's own permissions, and only the remaining cases reach the locked
		/// computation.
		/// </summary>
		internal override PermissionSet GetContainerPermissions(SecurityTargetInfo target)
		{
			if (this.SuppressSecurityFor(target))
				return target.ContainerSet;
			if (!this.ProvideSecurityFor(target))
				return this.GetFallbackInfo().GetContainerPermissions(target);

			return this.GetContainerPermissionsCore(target);
		}

		internal override PermissionSet GetItemPermissions(SecurityTargetInfo target)
		{
			if (this.SuppressSecurityFor(target))
				return target.ItemSet;
			if (!this.ProvideSecurityFor(target))
				return this.GetFallbackInfo().GetItemPermissions(target);

			return this.GetItemPermissionsCore(target);
		}

		internal override PermissionSet GetEntityPermissions(SecurityTargetInfo target, BusinessEntity entity)
		{
			// Under suppression, entities get the target's full item set, the same result
			// GetItemPermissions returns.
			if (this.SuppressSecurityFor(target))
				return target.ItemSet;
			if (!this.ProvideSecurityFor(target))
				return this.GetFallbackInfo().GetEntityPermissions(target, entity);

			return this.GetEntityPermissionsCore(target, entity);
		}

		protected override PermissionSet GetContainerPermissionsCore(SecurityTargetInfo target)
		{
			// Even on a locked proposal, container permissions for the Proposal target are always
			// taken from the user's own info.
			if (target.Key == SecurityTarget.Proposal)
				return this.GetFallbackInfo().GetContainerPermissions(target);

			return base.GetContainerPermissionsCore(target);
		}

		protected override PermissionSet GetItemPermissionsCore(SecurityTargetInfo target)
		{
			// Starts from the locked result, then adds Delete back for the Proposal target when
			// that result allows access and the user's own permissions allow delete. For example,
			// locked access without delete, combined with a user who may delete, gives access plus
			// delete.
			var permissions = base.GetItemPermissionsCore(target);

			if (permissions.AllowAccess() && target.Key == SecurityTarget.Proposal && this.GetFallbackInfo().GetItemPermissions(target).AllowDelete())
				permissions |= PermissionSet.Delete;

			return permissions;
		}

		/// <summary>
		/// Base defaults come from the workspace's default locked info rather than from this
		/// buffer's own overload.
		/// </summary>
		protected override BasePermissionSet GetDefaultBasePermissions(SecurityTargetInfo target)
		{
			return this.GetDefaultInfo().GetBasePermissions(target);
		}

		/// <summary>
		/// Returning false means the parent's permissions are never used as the defaults here.
		/// </summary>
		protected override bool UseParentPermissionsAsDefault()
		{
			return false;
		}
	}

	// Project - Permission
	internal sealed class ProjectPermissionInfoDataBuffer : BODataBuffer
	{
		/// <summary>
		/// The default value is true: IsEmpty treats true as the default state and Reset restores
		/// it.
		/// </summary>
		internal bool AllowView;

		internal bool Equals(ProjectPermissionInfoDataBuffer other)
		{
			return AllowView == other.AllowView;
		}

		/// <summary>Determines whether all permissions are set to their default values.</summary>
		internal bool IsEmpty()
		{
			// Returns true exactly when AllowView is true. An empty buffer therefore grants view,
			// while a false value marks a change from the default.
			return AllowView;
		}

		/// <summary>Sets all permissions to their default values. Returns false if the collection is unchanged.</summary>
		internal bool Reset()
		{
			if (IsEmpty())
				return false;

			AllowView = true;

			return true;
		}
		
		/// <summary>
		/// Returns whether the stored value changed; setting the value it already holds returns
		/// false.
		/// </summary>
		internal bool SetPermissions(bool value)
		{
			if (AllowView == value)
				return false;

			AllowView = value;

			return true;
		}
	}
	
	// Proposal - Permission
	internal sealed class ProposalPermissionInfoDataBuffer : BODataBuffer
	{
		/// <summary>
		/// ProposalPermissionSet.Empty is the default state used by IsEmpty and Reset.
		/// </summary>
		internal ProposalPermissionSet Permissions;

		internal bool Equals(ProposalPermissionInfoDataBuffer other)
		{
			return Permissions == other.Permissions;
		}

		/// <summary>Determines whether all permissions are set to their default values.</summary>
		internal bool IsEmpty()
		{
			return Permissions == ProposalPermissionSet.Empty;
		}

		/// <summary>Sets all permissions to their default values. Returns false if the collection is unchanged.</summary>
		internal bool Reset()
		{
			if (IsEmpty())
				return false;

			Permissions = ProposalPermissionSet.Empty;

			return true;
		}

		internal bool SetPermissions(ProposalPermissionSet items, bool value)
		{
			// Computes the candidate set with Apply and stores it only when it differs, so the
			// result reports whether anything changed.
			var permissions = Permissions.Apply(items, value);

			if (Permissions == permissions)
				return false;

			Permissions = permissions;

			return true;
		}
	}
}
