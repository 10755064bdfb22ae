/*
 * Summary fields of a project. Each field has a name and a sort type, and maps each project item
 * to the id of one summary field definition of the item's proposal. The collection keeps its item
 * order. When a project item is deleted, OnDeleting strips that item's mapping from every field
 * and pushes an undo command onto the transaction that re-adds those mappings. OnDetached strips
 * the mappings without recording any undo. Field content is copied to and from the DTO under the
 * Master flag (name and sort type) and the Detail flag (mappings). SetMapping refuses a definition
 * already mapped by another field for the same item.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class ProjectSummaryFieldCollection : UniqueNamedEntity<Project, ProjectSummaryFieldCollection, ProjectSummaryField, ProjectSummaryFieldData, ProjectSummaryFieldDataBuffer, BOEditContext<ProjectSummaryFieldDataBuffer>>.BMCollection
	{
		#region Construction

		private ProjectSummaryFieldCollection() : base() { }

		#endregion

		#region IEntityCollection

		protected override Boolean KeepItemOrder()
		{
			return true;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Collects each field whose mapping for the deleted item was removed, together with the
		/// removed definition id.
		/// </summary>
		internal void OnDeleting(ProjectItem target, Transaction transaction)
		{
			DequeBuffer<KeyValuePair<ProjectSummaryField, EntityId>> deleteSet = new DequeBuffer<KeyValuePair<ProjectSummaryField, EntityId>>();

			foreach (ProjectSummaryField field in items)
			{
				EntityId id;
				if (field.DataBuffer.Mappings.Remove(target, out id))
					deleteSet.Add(KeyValuePair.Create(field, id));
			}

			// No undo command is pushed when no field mapped the item.
			if (deleteSet.Count == 0)
				return;

			transaction.Push(new UndoDeleteMappingsCommand(target) { deleteSet = deleteSet }, false);
		}

		/// <summary>
		/// Removes the item's mappings directly, with no undo record.
		/// </summary>
		internal void OnDetached(ProjectItem target)
		{
			foreach (ProjectSummaryField field in items)
				field.DataBuffer.Mappings.Remove(target);
		}

		/// <summary>
		/// Execute re-adds every recorded pair for its target. For example, if fields F1→5 and F2→7
		/// were stripped for an item, both mappings return.
		/// </summary>
		private sealed class UndoDeleteMappingsCommand : UndoCommand<ProjectItem>
		{
			public DequeBuffer<KeyValuePair<ProjectSummaryField, EntityId>> deleteSet;

			public UndoDeleteMappingsCommand(ProjectItem target) : base(target) { }

			public override void Execute()
			{
				foreach (var pair in deleteSet)
				{
					pair.Key.DataBuffer.Mappings.Add(target, pair.Value);
				}
			}
		}

		#endregion
	}

	[BOBaseModelType(typeof(BOBaseModel.Element))]
	[BODescriptorType(typeof(Descriptor))]
	public class ProjectSummaryField : UniqueNamedEntity<Project, ProjectSummaryFieldCollection, ProjectSummaryField, ProjectSummaryFieldData, ProjectSummaryFieldDataBuffer, BOEditContext<ProjectSummaryFieldDataBuffer>>.BMObject, IEditableNameProvider, INameProvider
	{
		#region Construction

		private ProjectSummaryField() : base() { }

		#endregion

		#region IEntity

		/// <summary>
		/// New fields start with an empty name and alphabetic sorting.
		/// </summary>
		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			dataBuffer.Name = String.Empty;
			dataBuffer.SortType = SummaryFieldSortType.Alphabetic;
		}

		/// <summary>
		/// Each item maps to a single definition id, so DTO pairs are added directly without
		/// regrouping.
		/// </summary>
		protected override void UpdateContent(ProjectSummaryFieldData source)
		{
			if (source.dataFlags[CoreDataFlags.Master])
			{
				dataBuffer.Name = source.Name;
				dataBuffer.SortType = source.SortType;
			}

			if (source.dataFlags[CoreDataFlags.Detail])
			{
				dataBuffer.Mappings.Clear();

				foreach (ProjectSummaryFieldData.Mapping sourceMapping in source.Mappings)
				{
					ProjectItem target = Parent.Items.Resolve(sourceMapping.ItemId);
					dataBuffer.Mappings.Add(target, sourceMapping.SourceId);
				}
			}
		}

		/// <summary>
		/// Writes one DTO pair per mapped item, appended to the target's list.
		/// </summary>
		protected override void PushContent(ProjectSummaryFieldData target)
		{
			if (target.dataFlags[CoreDataFlags.Master])
			{
				target.Name = dataBuffer.Name;
				target.SortType = dataBuffer.SortType;
			}

			if (target.dataFlags[CoreDataFlags.Detail])
			{
				foreach (var map in dataBuffer.Mappings)
				{
					target.Mappings.Add(new ProjectSummaryFieldData.Mapping(map.Key.Id, map.Value));
				}
			}
		}

		/// <summary>
		/// The Master and Detail flags are set separately, so changing only the name or sort type
		/// marks only Master.
		/// </summary>
		protected override void UpdateModificationFlags()
		{
			editContext.SetModificationFlags(CoreDataFlags.Master, !dataBuffer.MasterDataEquals(editContext.OriginalDataBuffer));
			editContext.SetModificationFlags(CoreDataFlags.Detail, !dataBuffer.MappingsDataEquals(editContext.OriginalDataBuffer));
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		private static readonly BOValidationRule[] rules =
		{
			new BORequiredPropertyRule(NameProperty.GetDescriptor()),
			new BOUniqueNameRule(NameProperty.GetDescriptor())
		};

		#endregion

		#region Properties

		public string Name
		{
			get => NameProperty.GetDescriptor().GetValue(this);
			set => NameProperty.GetDescriptor().SetValue(this, value);
		}

		public SummaryFieldSortType SortType
		{
			get => SortTypeProperty.GetDescriptor().GetValue(this);
			set => SortTypeProperty.GetDescriptor().SetValue(this, value);
		}

		public Int32 Position
		{
			get
			{
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();
					return index;
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns null when the item has no mapping. Throws if the item's proposal has no summary
		/// field definitions.
		/// </summary>
		public SummaryFieldDefinition GetMapping(ProjectItem target)
		{
			using (this.OpenSynchronizationScope())
			{
				EnsureIsAccessible();
				EnsureIsValidTarget(target);

				EntityId sourceId;
				if (!dataBuffer.Mappings.TryGetValue(target, out sourceId))
					return null;

				SummaryFieldDefinitionCollection sourceCollection = target.Proposal.SummaryFieldDefinitions;
				if (sourceCollection == null)
					throw new InvalidOperationException();

				return sourceCollection.Resolve(sourceId);
			}
		}

		/// <summary>
		/// A null source removes the item's mapping, and does nothing if there is none. A source
		/// whose id is already stored returns without raising ContentChanged. Otherwise the
		/// definition must be accessible and belong to the item's proposal. No other field may map
		/// it for the same item. The checks run before the buffer is written.
		/// </summary>
		public void SetMapping(ProjectItem target, SummaryFieldDefinition source)
		{
			using (this.OpenSynchronizationScope())
			{
				EnsureIsEditing();
				EnsureIsValidTarget(target);

				int index = dataBuffer.Mappings.IndexOfKey(target);

				if (source == null)
				{
					if (index < 0)
						return;

					dataBuffer.Mappings.RemoveAt(index);
				}
				else
				{
					if (index >= 0)
					{
						if (dataBuffer.Mappings.GetAt(index).Value == source.Id)
							return;
					}

					source.EnsureIsAccessible();

					if (!ReferenceEquals(source.Parent, target.Proposal))
						throw new InvalidOperationException();

					foreach (ProjectSummaryField other in parentCollection.items)
					{
						if (!ReferenceEquals(other, this) && other.ContainsMapping(target, source))
							throw new ProPricerException($"Summary Field '{source.Name}' is already used.");
					}

					if (index >= 0)
					{
						dataBuffer.Mappings.SetValueAt(index, source.Id);
					}
					else
					{
						dataBuffer.Mappings.Add(target, source.Id);
					}
				}

				ContentChanged();
			}
		}

		/// <summary>
		/// The target must be non-null, accessible and belong to the same project as this field.
		/// </summary>
		private void EnsureIsValidTarget(ProjectItem target)
		{
			if (target == null)
				throw new ArgumentNullException(nameof(target));

			target.EnsureIsAccessible();

			if (!ReferenceEquals(target.Parent, Parent))
				throw new InvalidOperationException();
		}

		/// <summary>
		/// True only when the item is mapped and its stored id equals the definition's id.
		/// </summary>
		internal bool ContainsMapping(ProjectItem target, SummaryFieldDefinition source)
		{
			return
				dataBuffer.Mappings.TryGetValue(target, out var sourceId) &&
				sourceId == source.Id;
		}

		#endregion

		#region DataFlags

		/// <summary>
		/// Mappings travel under the Detail flag, and All covers both the master data and the
		/// mappings.
		/// </summary>
		internal new sealed class DataFlags : BusinessEntity.DataFlags
		{
			internal const CoreDataFlags Mappings = CoreDataFlags.Detail;

			internal new const CoreDataFlags All = CoreDataFlags.Master | Mappings;

			private DataFlags() { }
		}

		#endregion

		#region Descriptor

		/// <summary>
		/// Returns the shared Name and SortType descriptors for their ids and leaves every other id
		/// to the base descriptor.
		/// </summary>
		internal sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
					return NameProperty.GetDescriptor();

				if (propertyId == PropertyIds.SortType)
					return SortTypeProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion

		#region Properties - Declarations

		/// <summary>
		/// A single shared instance. The name is always required, and its value is read from and
		/// written to the data buffer directly.
		/// </summary>
		public sealed class NameProperty : BONamePropertyDescriptor<ProjectSummaryField>
		{
			private NameProperty() : base() { }

			public static NameProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override BOPropertyValue<String> CoreGetValue(ProjectSummaryField component)
			{
				return component.DataBuffer.Name;
			}

			protected override void CoreSetValue(ProjectSummaryField component, BOPropertyValue<String> value)
			{
				component.DataBuffer.Name = value.Value;
			}

			private static readonly NameProperty sharedDescriptor = new NameProperty();
		}

		/// <summary>
		/// A single shared instance that reads and writes the data buffer's sort type directly.
		/// </summary>
		public sealed class SortTypeProperty : BOEnumPropertyDescriptor<ProjectSummaryField, SummaryFieldSortType>
		{
			private SortTypeProperty()
				: base(PropertyIds.SortType) { }

			[DebuggerStepThrough]
			public static new SortTypeProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			/// <summary>
			/// Reports Numeric as the empty substitute, which differs from the Alphabetic value
			/// that OnInitializeNew sets on new fields.
			/// </summary>
			protected override SummaryFieldSortType? CoreGetEmptySubstitute()
			{
				return SummaryFieldSortType.Numeric;
			}

			protected override BOPropertyValue<SummaryFieldSortType> CoreGetValue(ProjectSummaryField component)
			{
				return component.DataBuffer.SortType;
			}

			protected override void CoreSetValue(ProjectSummaryField component, BOPropertyValue<SummaryFieldSortType> value)
			{
				component.DataBuffer.SortType = value.Value;
			}

			private static readonly SortTypeProperty sharedDescriptor = new SortTypeProperty();
		}

		#endregion
	}
}
