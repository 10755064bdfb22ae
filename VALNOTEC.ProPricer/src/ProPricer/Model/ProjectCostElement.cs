/*
 * Holds a named cost element in a project that maps each project item to a set of burden cost
 * elements from that item's proposal algorithm. The data buffer stores these mappings as element
 * positions keyed by project item. UpdateContent and PushContent convert between that grouped form
 * and the flat (item id, position) pairs of the data object. Name data travels under the master
 * flag and mappings under the detail flag. GetMapping turns stored positions back into burden cost
 * elements, and SetMapping checks and stores a new set, so that within one collection a burden
 * cost element is mapped to at most one cost element per project item.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using static VALNOTEC.ProPricer.Model.Core.Extensions;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model
{
	//--------------------------------------------------------------------------

	[BOBaseModelType(typeof(BOBaseModel.Element))]
	[BODescriptorType(typeof(Descriptor))]
	public class ProjectCostElement
	: UniqueNamedEntity<Project, ProjectCostElementCollection, ProjectCostElement,
		ProjectCostElementData, ProjectCostElementDataBuffer,
		BOEditContext<ProjectCostElementDataBuffer>>
	.BMObject, IEditableNameProvider
	{
		//----------------------------------------------------------------------

		internal sealed class DataFlags : BusinessEntity.DataFlags
		{
			/// <summary>
			/// Mapping data is loaded, saved and flagged as modified under the detail flag.
			/// </summary>
			internal const CoreDataFlags
			Mappings = CoreDataFlags.Detail;

			/// <summary>
			/// Combines both parts: the name (master) and the mappings (detail).
			/// </summary>
			internal const CoreDataFlags
			All = CoreDataFlags.Master | CoreDataFlags.Detail;

			/// <summary>
			/// The private constructor means the class is never instantiated; it only holds
			/// constants.
			/// </summary>
			DataFlags() {}
		}

		/// <summary>
		/// One array is shared by all instances and returned by GetValidationRules; both rules are
		/// built on the shared Name descriptor.
		/// </summary>
		static readonly BOValidationRule[] rules =
		{
			new BORequiredPropertyRule(NameProperty.GetDescriptor()),
			new BOUniqueNameRule(NameProperty.GetDescriptor())
		};

		//----------------------------------------------------------------------

		internal sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				// Only the Name id is routed to the shared NameProperty descriptor; every other id
				// falls through to the base descriptor.
				if (propertyId == PropertyIds.Name)
				{
					return NameProperty.GetDescriptor();
				}
				return base.GetPropertyDescriptor(propertyId);
			}
		}

		//----------------------------------------------------------------------
		// == Constructors
		//----------------------------------------------------------------------

		ProjectCostElement() {}

		//----------------------------------------------------------------------

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			// A new element starts with an empty name, so the buffer never holds a null name from
			// creation.
			this.dataBuffer.Name = string.Empty;
		}

		//----------------------------------------------------------------------

		protected override void UpdateContent(ProjectCostElementData source)
		{
			// Each part loads only when the source carries its flag, so a master-only load leaves
			// existing mappings untouched.
			if (source.dataFlags[CoreDataFlags.Master])
			{
				this.dataBuffer.Name = (string) source.Name;
			}

			if (source.dataFlags[CoreDataFlags.Detail])
			{
				// Cleared first so the rebuilt mappings hold only what the source contains.
				this.dataBuffer.Mappings.Clear();

				// Regroups the flat pairs by item, for example (A,0), (A,3), (B,1) become A:{0,3}
				// and B:{1}.
				foreach (var mapping in source.Mappings)
				{
					var item = this.Parent.Items.Resolve(mapping.ItemId);
					var index = this.dataBuffer.Mappings.IndexOfKey(item);
					// Reuses the set already stored for this item, or starts an empty one when the
					// item is seen for the first time.
					var sourceSet = index >= 0 ? this.dataBuffer.Mappings.GetAt(index).Value : new SetBuffer<int>(0);

					sourceSet.Add((int) mapping.SourcePos);

					// Writes the set back at its existing index, or adds a new key when the item
					// had no entry yet.
					if (index >= 0)
						this.dataBuffer.Mappings.SetValueAt(index, sourceSet);
					else
						this.dataBuffer.Mappings.Add(item, sourceSet);
				}
			}
		}

		//----------------------------------------------------------------------

		protected override void PushContent(ProjectCostElementData target)
		{
			// The inverse of UpdateContent, with the same flags choosing which parts are written.
			if (target.dataFlags[CoreDataFlags.Master])
			{
				target.Name = (Text) this.dataBuffer.Name;
			}

			if (target.dataFlags[CoreDataFlags.Detail])
			{
				// Each stored position becomes one pair, so A:{0,3} yields (A.Id,0) and (A.Id,3);
				// pairs are appended to the target's list.
				foreach (var kvp in this.dataBuffer.Mappings)
				{
					foreach (var sourcePos in kvp.Value)
					{
						target.Mappings.Add(new ProjectCostElementData.Mapping(kvp.Key.Id, sourcePos));
					}
				}
			}
		}

		//----------------------------------------------------------------------

		protected override void UpdateModificationFlags()
		{
			// Master and detail are compared against the original buffer separately, so renaming
			// marks only master and editing mappings marks only detail.
			this.editContext.SetModificationFlags
			(
				CoreDataFlags.Master, !this.dataBuffer.MasterDataEquals(this.editContext.OriginalDataBuffer)
			);

			this.editContext.SetModificationFlags
			(
				CoreDataFlags.Detail, !this.dataBuffer.MappingsDataEquals(this.editContext.OriginalDataBuffer)
			);
		}

		//----------------------------------------------------------------------

		protected override BOValidationRule[] GetValidationRules() => rules;

		//----------------------------------------------------------------------

		public string Name
		{
			// Reads and writes go through the descriptor rather than the buffer, so the descriptor
			// framework handles them.
			get => NameProperty.GetDescriptor().GetValue(this);
			set => NameProperty.GetDescriptor().SetValue(this, value);
		}

		public int Position
		{
			get
			{
				// The scope is disposed when the getter returns, so the accessibility check and
				// the index read happen inside it.
				using var bracket = this.OpenSynchronizationScope();

				EnsureIsAccessible();
				return index;
			}
		}

		//----------------------------------------------------------------------

		public Set<BurdenCostElement> GetMapping(ProjectItem target)
		{
			// Returns null, not an empty set, when the target has no mapping.
			using var bracket = this.OpenSynchronizationScope();

			EnsureIsAccessible();
			EnsureIsValidTarget(target);

			SetBuffer<int> sourcePosSet;

			if (!this.dataBuffer.Mappings.TryGetValue(target, out sourcePosSet))
				return null;

			// Stored positions only have meaning against the target proposal's algorithm, so a
			// missing algorithm throws even when a mapping exists.
			var algorithm = target.Proposal.Algorithm;

			if (algorithm == null)
				throw new InvalidOperationException();

			var sourceSet = new Set<BurdenCostElement>(sourcePosSet.Count);

			// Each position indexes the algorithm's list, for example position 2 gives its third
			// burden cost element.
			foreach (var sourcePos in sourcePosSet)
			{
				sourceSet.Add(algorithm.BurdenCostElements[sourcePos]);
			}
			return sourceSet;
		}

		/// <summary>
		/// A null or empty set removes the target's mapping; it is a no-op when none exists.
		/// </summary>
		public void SetMapping(ProjectItem target, Set<BurdenCostElement> sourceSet)
		{
			using var bracket = this.OpenSynchronizationScope();

			EnsureIsEditing();
			EnsureIsValidTarget(target);

			var index = this.dataBuffer.Mappings.IndexOfKey(target);

			if (sourceSet == null || sourceSet.Count == 0)
			{
				if (index < 0)
					return;

				this.dataBuffer.Mappings.RemoveAt(index);
			}
			else
			{
				if (index >= 0)
				{
					var mapping = this.dataBuffer.Mappings.GetAt(index);

					// An unchanged set returns early, so ContentChanged is not raised.
					if (Equals(mapping.Value, sourceSet))
						return;
				}

				var algorithm = target.Proposal.Algorithm;

				if (algorithm == null)
					throw new InvalidOperationException();

				// Every source must belong to the target proposal's algorithm, be printable, and
				// not already be mapped for this target by another element in the same collection.
				foreach (var source in sourceSet)
				{
					if (!ReferenceEquals(source.Parent, algorithm))
						throw new InvalidOperationException();

					if (!source.IsPrintable)
						throw new InvalidOperationException("Only printable elements are allowed.");

					foreach (var item in this.parentCollection.items)
					{
						if (!ReferenceEquals(item, this) && item.ContainsMapping(target, source))
							throw new ProPricerException($"Element '{source.Name}' is already used.");
					}
				}

				// Only positions are stored, matching what GetMapping reads back.
				var sourcePosSet = new SetBuffer<int>(sourceSet.Count);

				foreach (var source in sourceSet)
				{
					sourcePosSet.Add(source.Position);
				}

				if (index >= 0)
					this.dataBuffer.Mappings.SetValueAt(index, sourcePosSet);
				else
					this.dataBuffer.Mappings.Add(target, sourcePosSet);
			}

			// Reached only after a removal or store, never on the early returns.
			ContentChanged();
		}

		//----------------------------------------------------------------------

		void EnsureIsValidTarget(ProjectItem target)
		{
			// The target must be non-null, accessible, and belong to the same project as this
			// element.
			if (target == null)
				throw new ArgumentNullException("target");

			target.EnsureIsAccessible();

			if (!ReferenceEquals(target.Parent, Parent))
				throw new InvalidOperationException();
		}

		/// <summary>
		/// Used by SetMapping to detect a source that a sibling element already maps for the same
		/// target.
		/// </summary>
		internal bool ContainsMapping(ProjectItem target, BurdenCostElement source)
		{
			return this.dataBuffer.Mappings.TryGetValue(target, out var sourcePosSet) &&
					sourcePosSet.Contains(source.Position);
		}

		/// <summary>
		/// Compares by count and then by membership of each position, so elements at positions 3
		/// and 0 equal the stored set {0,3}.
		/// </summary>
		static bool Equals(SetBuffer<int> sourcePosSet, Set<BurdenCostElement> sourceSet)
		{
			if (sourceSet.Count != sourcePosSet.Count)
				return false;

			foreach (var source in sourceSet)
			{
				if (!sourcePosSet.Contains(source.Position))
					return false;
			}
			return true;
		}

		//----------------------------------------------------------------------

		public sealed class NameProperty : BONamePropertyDescriptor<ProjectCostElement>
		{
			/// <summary>
			/// One shared descriptor instance serves all elements; the private constructor prevents
			/// any other instance.
			/// </summary>
			static readonly NameProperty sharedDescriptor = new NameProperty();

			public static NameProperty GetDescriptor() => sharedDescriptor;

			NameProperty() {}

			//------------------------------------------------------------------

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;

			//------------------------------------------------------------------

			protected override BOPropertyValue<string> CoreGetValue(ProjectCostElement component)
			{
				// Reads and writes the buffer directly; these overrides are what Name's GetValue
				// and SetValue reach.
				return component.DataBuffer.Name;
			}

			protected override void CoreSetValue(ProjectCostElement component, BOPropertyValue<string> value)
			{
				component.DataBuffer.Name = value.Value;
			}
		}
	}

	//--------------------------------------------------------------------------
}
