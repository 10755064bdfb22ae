/*
 * A named project resource that maps each project item in its project to a set of library
 * resources, stored as entity ids keyed by item. UpdateContent and PushContent copy between the
 * data buffer and the DTO: the Master flag covers the name and the Detail flag covers the
 * mappings. UpdateModificationFlags compares the same two parts with the original buffer.
 * GetMapping turns stored ids back into resources through the item's proposal library. SetMapping
 * checks the resources before storing their ids, and refuses a resource that another resource in
 * the collection already maps for the same item. The name is required and unique, and it is read
 * and written through the shared NameProperty descriptor.
 */
using System;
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
	[BOBaseModelType(typeof(BOBaseModel.Element))]
	[BODescriptorType(typeof(Descriptor))]
	public class ProjectResource : UniqueNamedEntity<Project, ProjectResourceCollection, ProjectResource, ProjectResourceData, ProjectResourceDataBuffer, BOEditContext<ProjectResourceDataBuffer>>.BMObject, IEditableNameProvider, INameProvider
	{
		#region Construction

		private ProjectResource() : base() { }

		#endregion

		#region IEntity

		/// <summary>
		/// A new resource starts with an empty name rather than null.
		/// </summary>
		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			dataBuffer.Name = String.Empty;
		}

		/// <summary>
		/// The DTO holds flat (item id, source id) pairs, which are regrouped into one id set per
		/// item. For example, pairs (A,1), (A,2), (B,3) become A→{1,2} and B→{3}.
		/// </summary>
		protected override void UpdateContent(ProjectResourceData source)
		{
			if (source.dataFlags[CoreDataFlags.Master])
			{
				dataBuffer.Name = source.Name;
			}

			if (source.dataFlags[CoreDataFlags.Detail])
			{
				// Cleared first so the buffer holds only the DTO's mappings.
				dataBuffer.Mappings.Clear();

				foreach (ProjectResourceData.Mapping sourceMapping in source.Mappings)
				{
					ProjectItem target = Parent.Items.Resolve(sourceMapping.ItemId);
					int index = dataBuffer.Mappings.IndexOfKey(target);

					var sourceIdSet = index >= 0 ? dataBuffer.Mappings.GetAt(index).Value : new SetBuffer<EntityId>();
					sourceIdSet.Add(sourceMapping.SourceId);

					if (index >= 0)
					{
						dataBuffer.Mappings.SetValueAt(index, sourceIdSet);
					}
					else
					{
						dataBuffer.Mappings.Add(target, sourceIdSet);
					}
				}
			}
		}

		/// <summary>
		/// Inverse of UpdateContent: each item's set is flattened back into one pair per source id,
		/// appended to the target's list.
		/// </summary>
		protected override void PushContent(ProjectResourceData target)
		{
			if (target.dataFlags[CoreDataFlags.Master])
			{
				target.Name = dataBuffer.Name;
			}

			if (target.dataFlags[CoreDataFlags.Detail])
			{
				foreach (var map in dataBuffer.Mappings)
				{
					foreach (EntityId sourceId in map.Value)
						target.Mappings.Add(new ProjectResourceData.Mapping(map.Key.Id, sourceId));
				}
			}
		}

		/// <summary>
		/// The Master and Detail flags are set separately, so a name change alone marks only
		/// Master.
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

		/// <summary>
		/// The index is this resource's place in its parent collection.
		/// </summary>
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
		/// Returns null when the item has no mapping. Throws if the item's proposal library has no
		/// resource library.
		/// </summary>
		public VALNOTEC.Core.Collections.Set<Resource> GetMapping(ProjectItem target)
		{
			using (this.OpenSynchronizationScope())
			{
				EnsureIsAccessible();
				EnsureIsValidTarget(target);

				SetBuffer<EntityId> sourceIdSet;
				if (!dataBuffer.Mappings.TryGetValue(target, out sourceIdSet))
					return null;

				ResourceLibrary sourceLibrary = target.Proposal.Library.Resources;
				if (sourceLibrary == null)
					throw new InvalidOperationException();

				var result = new VALNOTEC.Core.Collections.Set<Resource>(sourceIdSet.Count);
				foreach (EntityId sourceId in sourceIdSet)
				{
					result.Add(sourceLibrary.Resolve(sourceId));
				}

				return result;
			}
		}

		/// <summary>
		/// A null or empty set removes the item's mapping, and does nothing if there is none. A set
		/// equal to the stored one returns without raising ContentChanged. Otherwise each resource
		/// must be accessible, belong to the item's proposal library and appear in the direct rate
		/// table. No other resource in the collection may map it for the same item. Every resource
		/// is checked before anything is written, so a failure leaves the buffer unchanged.
		/// </summary>
		public void SetMapping(ProjectItem target, VALNOTEC.Core.Collections.Set<Resource> sourceSet)
		{
			using (this.OpenSynchronizationScope())
			{
				EnsureIsEditing();
				EnsureIsValidTarget(target);

				int index = dataBuffer.Mappings.IndexOfKey(target);

				if (sourceSet == null || sourceSet.Count == 0)
				{
					if (index < 0)
						return;

					dataBuffer.Mappings.RemoveAt(index);
				}
				else
				{
					if (index >= 0)
					{
						var map = dataBuffer.Mappings.GetAt(index);
						if (Equals(map.Value, sourceSet))
							return;
					}

					Library library = target.Proposal.Library;
					IResourceRateTable resourceRateTable = target.Proposal.DirectRateTable;
					if (resourceRateTable == null)
						throw new InvalidOperationException();

					foreach (Resource source in sourceSet)
					{
						source.EnsureIsAccessible();

						if (!ReferenceEquals(source.ParentLibrary, library))
							throw new InvalidOperationException();

						if (resourceRateTable.Elements.Find(source) == null)
							throw new InvalidOperationException();

						foreach (ProjectResource other in parentCollection.items)
						{
							if (!ReferenceEquals(other, this) && other.ContainsMapping(target, source))
								throw new ProPricerException($"Resource '{source.Name}' is already used.");
						}
					}

					// A new id set is stored rather than the existing one being changed in place.
					var sourceIdSet = new SetBuffer<EntityId>(sourceSet.Count);
					foreach (Resource source in sourceSet)
						sourceIdSet.Add(source.Id);

					if (index >= 0)
					{
						dataBuffer.Mappings.SetValueAt(index, sourceIdSet);
					}
					else
					{
						dataBuffer.Mappings.Add(target, sourceIdSet);
					}
				}

				ContentChanged();
			}
		}

		/// <summary>
		/// The target must be non-null, accessible and belong to the same project as this resource.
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
		/// False when the item has no mapping at all.
		/// </summary>
		internal bool ContainsMapping(ProjectItem target, Resource source)
		{
			return dataBuffer.Mappings.TryGetValue(target, out var sourceIdSet) && sourceIdSet.Contains(source.Id);
		}

		/// <summary>
		/// Compares by count, then by membership of each resource id. For example, a stored set
		/// {1,2} equals resources with ids 2 and 1.
		/// </summary>
		private static bool Equals(SetBuffer<EntityId> sourceIdSet, VALNOTEC.Core.Collections.Set<Resource> sourceSet)
		{
			if (sourceSet.Count != sourceIdSet.Count)
				return false;

			foreach (Resource source in sourceSet)
			{
				if (!sourceIdSet.Contains(source.Id))
					return false;
			}

			return true;
		}

		#endregion

		#region DataFlags

		/// <summary>
		/// Mappings travel under the Detail flag, and All covers both name and mappings.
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
		/// Returns the shared Name descriptor for the Name id and leaves every other id to the base
		/// descriptor.
		/// </summary>
		internal sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
					return NameProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion

		#region Properties - Declarations

		/// <summary>
		/// A single shared instance per process. The property is always required, and its value is
		/// read from and written to the data buffer directly.
		/// </summary>
		public sealed class NameProperty : BONamePropertyDescriptor<ProjectResource>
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

			protected override BOPropertyValue<String> CoreGetValue(ProjectResource component)
			{
				return component.DataBuffer.Name;
			}

			protected override void CoreSetValue(ProjectResource component, BOPropertyValue<String> value)
			{
				component.DataBuffer.Name = value.Value;
			}

			private static readonly NameProperty sharedDescriptor = new NameProperty();
		}

		#endregion
	}
}
