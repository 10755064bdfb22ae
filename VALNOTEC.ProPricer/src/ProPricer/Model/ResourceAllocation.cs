/*
 * Models a named resource allocation inside a proposal. It keeps a position, an
 * exclude-allocations flag, comments and a child collection of allocation items. Content moves
 * between the data buffer and the data transfer object in UpdateContent and PushContent, where the
 * Master flag gates the scalar fields and the Detail1 flag gates the items. Each property reads
 * and writes the data buffer through a shared descriptor singleton, and the nested Descriptor maps
 * property ids onto those singletons. The currency-change, library-reference, algorithm-change and
 * flex-shift interfaces are handled by visiting the items one by one.
 */
using System;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Security;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(Descriptor))]
	public sealed class ResourceAllocation : UniqueNamedEntity<Proposal, ResourceAllocationCollection, ResourceAllocation, ResourceAllocationData, 
		ResourceAllocationDataBuffer, BOEditContext<ResourceAllocationDataBuffer>>.BMObject, 
		IStandardObject, IResourceAssignmentSource, ILibraryReferenceContainer, IProposalCurrencyChangeTarget, IAlgorithmChangeHandler, IFlexShiftTarget
	{
		/// <summary>
		/// Created in OnPreInitialize and released in DisposeChildContent. OnDetached and the
		/// algorithm-change handler check it for null, while the other members use it directly.
		/// </summary>
		internal ResourceAllocationItemCollection items;

		#region "{Creation}"
		private ResourceAllocation()
		{
		}
		#endregion

		#region "{Permissions}"
		protected override VALNOTEC.ProPricer.Data.PermissionSet GetPermissionsCore()
		{
			// Merges the base permissions with those granted for the resource allocation info
			// target, so both sources feed the effective permission set.
			return SecurityDescriptor.DerivePermissions(base.GetPermissionsCore(), ComponentContext.GetPermissions(SecurityTarget.Proposal_ResourceAllocationInfo));
		}
		#endregion

		#region "{ContentHandling}"
		/// <summary>
		/// Standard fields are always copied first. After that, only the sections flagged in the
		/// source are applied, so a source carrying only Master leaves the current items untouched.
		/// </summary>
		protected sealed override void UpdateContent(ResourceAllocationData source)
		{
			BOStandardDataBuffer.UpdateContent(dataBuffer, source);
			if (source.dataFlags[CoreDataFlags.Master])
			{
				dataBuffer.Position            = source.Position;
				dataBuffer.ExcludeAllocations  = source.ExcludeAllocations;
				dataBuffer.Comments            = source.Comments;
			}
			if (source.dataFlags[CoreDataFlags.Detail1])
			{
				items.UpdateContent(source.Items);
			}
		}

		/// <summary>
		/// The target's own flags decide which sections get filled, so the caller must set
		/// dataFlags before pushing. Items are copied only when Detail1 is set.
		/// </summary>
		protected sealed override void PushContent(ResourceAllocationData target)
		{
			BOStandardDataBuffer.PushContent(dataBuffer, target);
			if (target.dataFlags[CoreDataFlags.Master])
			{
				target.Position            = dataBuffer.Position;
				target.ExcludeAllocations  = dataBuffer.ExcludeAllocations;
				target.Comments            = dataBuffer.Comments;
			}
			if (target.dataFlags[CoreDataFlags.Detail1])
			{
				target.Items = items.GetContent();
			}
		}
		#endregion

		#region "{Properties}"
		#region "{Name}"
		public string Name
		{
			get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
			set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
		}
		#endregion

		#region "{Description}"
		public string Description
		{
			get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
			set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
		}
		#endregion

		#region "{Position}"
		public ResourceAllocationPosition Position
		{
			get { return Properties.PositionProperty.GetDescriptor().GetValue(this); }
			set { Properties.PositionProperty.GetDescriptor().SetValue(this, value); }
		}
		#endregion

		#region "{ExcludeAllocations}"
		public Boolean ExcludeAllocations
		{
			get { return Properties.ExcludeAllocationsProperty.GetDescriptor().GetValue(this); }
			set { Properties.ExcludeAllocationsProperty.GetDescriptor().SetValue(this, value); }
		}
		#endregion

		#region "{Comments}"
		public String Comments
		{
			get { return Properties.CommentsProperty.GetDescriptor().GetValue(this); }
			set { Properties.CommentsProperty.GetDescriptor().SetValue(this, value); }
		}
		#endregion

		#region "{CalculationOrder}"
		/// <summary>
		/// Returns the inherited index unchanged, so the calculation order is simply the object's
		/// place in its collection and changes when that place changes.
		/// </summary>
		public Int32 CalculationOrder
		{
			get { return index; }
		}
		#endregion

		#region "{Items}"
		public ResourceAllocationItemCollection Items
		{
			get
			{
				// The scope covers only the accessibility check. The returned collection reference
				// is used after the scope closes.
				using(this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();
					return items;
				}
			}
		}
		#endregion
		#endregion

		#region "{Descriptor}"
		/// <summary>
		/// Resolves the five property ids declared on this type to their shared descriptors. Any
		/// other id falls through to the base descriptor.
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)				        return Properties.NameProperty.GetDescriptor();
				if (propertyId == PropertyIds.Description)				return Properties.DescriptionProperty.GetDescriptor();
				if (propertyId == PropertyIds.Position)					return Properties.PositionProperty.GetDescriptor();
				if (propertyId == PropertyIds.Comments)					return Properties.CommentsProperty.GetDescriptor();
				if (propertyId == PropertyIds.ExcludeAllocations)	return Properties.ExcludeAllocationsProperty.GetDescriptor();
				return base.GetPropertyDescriptor(propertyId);
			}
		}
		#endregion
		
		#region "{DataFlags}"
		/// <summary>
		/// Items is an alias for Detail1, the section that UpdateContent, PushContent and
		/// OnChildCollectionEdited use for the item collection. All combines it with the Master
		/// section.
		/// </summary>
		internal abstract class DataFlags : BusinessEntity.DataFlags
		{
			internal const CoreDataFlags Items = CoreDataFlags.Detail1;
			internal const CoreDataFlags All   = CoreDataFlags.Master | CoreDataFlags.Detail1;
		}
		#endregion

		#region "{Properties}"
		/// <summary>
		/// Each nested descriptor is a singleton with a private constructor. It reads the matching
		/// dataBuffer field directly, and on set it stores only value.Value.
		/// </summary>
		public abstract new class Properties : BusinessObject.Properties
		{
			#region "{Name}"
			public sealed class NameProperty : BONamePropertyDescriptor<ResourceAllocation>
			{
            [DebuggerStepThrough]
            public static NameProperty GetDescriptor() { return sharedDescriptor; }
				private static readonly NameProperty sharedDescriptor = new NameProperty();
				private NameProperty() { }
				protected override BOPropertyValue<String> CoreGetValue(ResourceAllocation component) { return component.dataBuffer.Name; }
				protected override void CoreSetValue(ResourceAllocation component, BOPropertyValue<String> value) { component.dataBuffer.Name = value.Value; }
			}
			#endregion

			#region "{Description}"
			public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<ResourceAllocation>
			{
            [DebuggerStepThrough]
            public static DescriptionProperty GetDescriptor() { return sharedDescriptor; }
				private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
				private DescriptionProperty() { }
				protected override BOPropertyValue<String> CoreGetValue(ResourceAllocation component) { return component.dataBuffer.Description; }
				protected override void CoreSetValue(ResourceAllocation component, BOPropertyValue<String> value) { component.dataBuffer.Description = value.Value; }
			}
			#endregion

			#region "{Position}"
			public sealed class PositionProperty : BOEnumPropertyDescriptor<ResourceAllocation, ResourceAllocationPosition>
			{
				public static PositionProperty GetDescriptor() { return sharedDescriptor; }
				private static readonly PositionProperty sharedDescriptor = new PositionProperty();
				/// <summary>
				/// Unlike the Name, Description and Comments descriptors, this one passes its
				/// property id to the base constructor.
				/// </summary>
				private PositionProperty() : base(PropertyIds.Position) { }
				protected override BOPropertyValue<ResourceAllocationPosition> CoreGetValue(ResourceAllocation component) { return component.dataBuffer.Position; }
				protected override void CoreSetValue(ResourceAllocation component, BOPropertyValue<ResourceAllocationPosition> value) { component.dataBuffer.Position = value.Value; }
			}
			#endregion

			#region "{ExcludeAllocations}"
			public sealed class ExcludeAllocationsProperty : BOBooleanPropertyDescriptor<ResourceAllocation>
			{
            [DebuggerStepThrough]
            public static ExcludeAllocationsProperty GetDescriptor() { return sharedDescriptor; }
				private static readonly ExcludeAllocationsProperty sharedDescriptor = new ExcludeAllocationsProperty();
				private ExcludeAllocationsProperty() : base(PropertyIds.ExcludeAllocations) { }
				protected override BOPropertyValue<Boolean> CoreGetValue(ResourceAllocation component) { return component.dataBuffer.ExcludeAllocations; }
				protected override void CoreSetValue(ResourceAllocation component, BOPropertyValue<Boolean> value) { component.dataBuffer.ExcludeAllocations = value.Value; }
			}
			#endregion

			#region "{Comments}"
			public sealed class CommentsProperty : BOCommentsPropertyDescriptor<ResourceAllocation>
			{
            [DebuggerStepThrough]
            public static CommentsProperty GetDescriptor() { return sharedDescriptor; }
				private static readonly CommentsProperty sharedDescriptor = new CommentsProperty();
				private CommentsProperty() { }
				protected override BOPropertyValue<String> CoreGetValue(ResourceAllocation component) { return component.dataBuffer.Comments; }
				protected override void CoreSetValue(ResourceAllocation component, BOPropertyValue<String> value) { component.dataBuffer.Comments = value.Value; }
			}
			#endregion
		}
		#endregion

		#region "{Rules}"
		/// <summary>
		/// The name must be present and unique. The array is shared by every instance and is
		/// returned without a copy, so callers must not change its contents.
		/// </summary>
		private static readonly BOValidationRule[] rules = new BOValidationRule[]
		{
			new VALNOTEC.ProPricer.Model.General.Rules.BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
			new VALNOTEC.ProPricer.Model.General.Rules.BOUniqueNameRule(Properties.NameProperty.GetDescriptor()),
		};

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}
		#endregion

		#region "{EventRelays}"
		/// <summary>
		/// An edit reported by the item collection marks the Detail1 section as modified. Edits
		/// raised by any other child collection are ignored here.
		/// </summary>
		protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e)
		{
			if (sender == items)
			{
				editContext.SetModificationFlags(CoreDataFlags.Detail1, true);
			}
		}
		
		/// <summary>
		/// Content changes are propagated unless the change carries an item that is still being
		/// edited. A change with a null item, such as a reset, always propagates. A non-null item
		/// is assumed to be a BusinessObject.
		/// </summary>
		protected override void OnChildCollectionChanged(BusinessObjectCollection sender, CoreCollectionChangedEventArgs e)
		{
			if ((e.Item == null) || (!((BusinessObject)e.Item).IsEditing()))
			{
				ContentChanged();
			}
		}
		#endregion

		#region "{ModificationState}"
		/// <summary>
		/// Compares all five master fields by value, including Name and Description, which
		/// UpdateContent copies through the standard buffer.
		/// </summary>
		private static Boolean MasterDataEquals(ResourceAllocationDataBuffer x, ResourceAllocationDataBuffer y)
		{
			return (x.Name == y.Name) && (x.Description == y.Description) && (x.Position == y.Position) && (x.ExcludeAllocations == y.ExcludeAllocations) && (x.Comments == y.Comments);
		}

		protected override void UpdateModificationFlags()
		{
			// Only the Master flag is recomputed here, and it is set when any master field differs
			// from the original buffer. Detail1 is set by OnChildCollectionEdited instead.
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
		}
		#endregion

		#region "{ChildHandling}"
		protected override void DeleteChildContent(IUndoContext undoContext)
		{
			// The items are deleted under the same undo context before the base object deletes its
			// own content.
			CoreComponent.DeleteChildContent(items, undoContext);
			base.DeleteChildContent(undoContext);
		}

		protected override void DisposeChildContent()
		{
			// The item collection is released before base disposal runs.
			CoreComponent.Dispose(ref items);
			base.DisposeChildContent();
		}
		#endregion

		#region "{Lifecycle}"
		protected override void OnPreInitialize()
		{
			base.OnPreInitialize();
			// The item collection is created after base pre-initialization, so it exists before
			// content is loaded or defaults are applied.
			ResourceAllocationItemCollection.Initialize(ref items, this);
		}
		
		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
			// These defaults apply only to newly created objects. Loaded objects take their values
			// from UpdateContent.
			dataBuffer.Position             = ResourceAllocationPosition.AfterGroups;
			dataBuffer.ExcludeAllocations   = true;
		}

		internal override void OnDetached()
		{
			// A local copy keeps the null check and the loop on the same reference. Every item
			// drops its assignments before the base detach runs.
			var items = this.items;
			if (items != null)
			{
				foreach (var item in items.items)
				{
					item.ClearAssignments();
				}
			}
			
			base.OnDetached();
		}
		#endregion

		#region "{IResourceAssignmentSource}"
		ResourceAssignmentSourceType IResourceAssignmentSource.Type
		{
			get { return ResourceAssignmentSourceType.ResourceAllocation; }
		}
		
		string IResourceAssignmentSource.Title
		{
			get { return Name; }
		}
		#endregion

		#region "{ILibraryReferenceContainer}"
		/// <summary>
		/// For each item, resolves the library references in both its assignment info and its
		/// spread. The inner list is read directly, without the accessibility check that Items
		/// performs.
		/// </summary>
		void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
		{
			var items = this.items.items;
			foreach (var item in items)
			{
				item.ResourceAssignmentInfo.ResolveReferences(resolver);
				item.Spread.ResolveReferences(resolver);
			}
		}
		#endregion

		#region "{IProposalCurrencyChangeTarget}"
		Boolean IProposalCurrencyChangeTarget.NeedsChange()
		{
			// Returns true as soon as any item reports it needs a change, and false for an empty
			// collection.
			return Items.items.Any(item => item.NeedsProposalCurrencyChange());
		}

		void IProposalCurrencyChangeTarget.Change(ProposalCurrencyChangeOperation operation)
		{
			// Only items that need a change are edited. Each one is wrapped in BeginEdit and
			// EndEdit and converted with the operation's exchange rate.
			foreach (var item in Items.items)
			{
				if (item.NeedsProposalCurrencyChange())
				{
					operation.BeginEdit(item);
					item.ProposalCurrencyChange(operation.GetExchangeRate());
					operation.EndEdit(item);
				}
			}
		}
		#endregion

		#region "{IAlgorithmChangeHandler}"
		void IAlgorithmChangeHandler.OnAlgorithmChanged(AlgorithmChangedContext context)
		{
			// Nothing happens if the item collection has not been created yet.
			items?.OnAlgorithmChanged(context);
		}
		#endregion

		#region "{IFlexShiftTarget}"
		void IFlexShiftTarget.FlexShift(FlexShiftOperation operation)
		{
			foreach (var Item in Items.items)
			{
				// Every item is handed to the operation as its own flex-shift target. The cast
				// throws at run time if an item does not implement the interface.
				operation.Process((IFlexShiftTarget)Item);
			}
		}
		#endregion
	}
}
