/*
 * Provides the shared generic layer for library-owned resource rate tables, under the base and
 * derived variants. A type tag, computed once per closed generic type, marks the entity as direct,
 * composite or time-and-material, and is used by the collection, the interface and the unique-name
 * check. The manager reaches each typed collection through the library's
 * ResourceRateTableCollection. Collection changes are forwarded there unless the collection is
 * disposing. Objects copy OriginalName between data and buffer, and answer questions about
 * base-table chains and about the burden pools and resource classes their elements use, each
 * inside the object's synchronization scope.
 */
using System;
using System.Diagnostics;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
	public abstract class ResourceRateTable<TCollection, TObject, TData, TDataBuffer, TEditContext, TElements>:
		RateTable<Library, TCollection, TObject, TData, TDataBuffer, TEditContext>
		where TCollection : ResourceRateTable<TCollection, TObject, TData, TDataBuffer, TEditContext, TElements>.BMCollection
		where TObject : ResourceRateTable<TCollection, TObject, TData, TDataBuffer, TEditContext, TElements>.BMObject
		where TData : ResourceRateTableData
		where TDataBuffer : ResourceRateTableDataBuffer
		where TEditContext : BOEditContext<TDataBuffer>
		where TElements : class, IResourceRateTableElementCollection<IResourceRateTableElement>
	{
		/// <summary>
		/// Any TObject other than DirectRateTable or CompositeRateTable maps to TimeAndMaterial;
		/// for example, closing the generics with CompositeRateTable gives Composite.
		/// </summary>
		private static DirectRateTableType GetEntityType()
			=> typeof(TObject) == typeof(DirectRateTable)
			? DirectRateTableType.Direct
			: typeof(TObject) == typeof(CompositeRateTable)
				? DirectRateTableType.Composite
				: DirectRateTableType.TimeAndMaterial;

		/// <summary>
		/// This is a static field of a generic class, so each closed generic type computes its own
		/// tag once.
		/// </summary>
		private static readonly DirectRateTableType EntityType = GetEntityType();

		internal abstract class BMManager : BusinessEntity<Library, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMManager
		{
			protected abstract TCollection GetCollectionValue(ResourceRateTableCollection container);
			protected sealed override TCollection GetCollectionValue(Library parent)
			{
				ResourceRateTableCollection container = parent.resourceRateTables;
				// Uses the resourceRateTables field rather than the property; when the field is
				// null the result is default (null).
				return container == null ? default : GetCollectionValue(container);
			}

			protected abstract void SetCollectionValue(ResourceRateTableCollection container, TCollection value);
			protected sealed override void SetCollectionValue(Library parent, TCollection value)
			{
				// A non-null value goes through the ResourceRateTables property, while a null
				// value uses the field and is dropped when no container exists.
				var container = value != null ? parent.ResourceRateTables : parent.resourceRateTables;
				if (container != null)
					SetCollectionValue(container, value);
			}
		}

		internal ResourceRateTable() { }

		public abstract class BMCollection: RateTable<Library, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMCollection, IResourceRateTableCollection<TObject>
		{
			internal BMCollection() { }

			public DirectRateTableType Type => EntityType;

			protected override void OnChanged(CoreCollectionChangedEventArgs e)
			{
				base.OnChanged(e);

				// Skipped while this collection is disposing, so teardown changes do not reach the
				// library's combined collection.
				if (!StateIs(StateFlags.Disposing))
					Parent.ResourceRateTables.ContentChanged(e);
			}
		}

		[BODescriptorType(typeof(RateTable.Descriptor))]
		public abstract class BMObject:
			RateTable<Library, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMObject,
			ICoreResourceRateTable
		{
			/// <summary>
			/// Read directly by GetUsedBurdenPools, GetUsedResourceClasses and
			/// OnAlgorithmChangedCore.
			/// </summary>
			internal TElements elements;

			protected abstract BurdenRateTable GetActualBurdenRateTable();
			protected abstract IResourceRateTable GetBaseRateTable();
			protected abstract TElements ResolveElements();
			protected abstract bool GetMultiCurrency();

			internal BMObject() { }

			protected override void UpdateContent(TData source)
			{
				base.UpdateContent(source);

				dataBuffer.OriginalName = source.OriginalName;
			}

			protected override void PushContent(TData target)
			{
				base.PushContent(target);

				target.OriginalName = dataBuffer.OriginalName;
			}

			protected override bool MasterDataEquals(TDataBuffer x, TDataBuffer y)
			{
				return ResourceRateTableDataBuffer.Equals(x, y);
			}

			protected override BOValidationRule[] GetValidationRules()
				=> RateTable.Rules.GetRules();

			internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
			{
				if(!base.ValidateUniqueKeyRule(sender, ref errorInfo))
					return false;

				// After the inherited key check, FindOther is given this class's type tag and the
				// buffered name; any hit fails the rule and records the error on this object.
				if(Parent.ResourceRateTables.FindOther(EntityType, dataBuffer.Name) != null)
				{
					sender.SetErrorInfo(this, ref errorInfo);
					return false;
				}

				return true;
			}

			public Currency Currency => Parent.Currency;

			/// <summary>
			/// Base tables return their own stored flag; derived tables return their base table's
			/// flag, or false when they have no base.
			/// </summary>
			public bool MultiCurrency => GetMultiCurrency();

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public TElements Elements
			{
				[DebuggerStepThrough]
				get => ResolveElements();
			}

			public bool IsBaseOf(IResourceRateTable other)
			{
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();

					// A new object is never reported as a base. Otherwise the loop climbs from
					// other's base: if other's base is A and A's base is this, the second step
					// matches. The loop stops at the first null link.
					if (!IsNew() && other != null)
						for (IResourceRateTable rateTable = other.BaseRateTable; rateTable != null; rateTable = rateTable.BaseRateTable)
							if (rateTable == this)
								return true;

					return false;
				}
			}

			public bool IsBasedOn(IResourceRateTable other)
			{
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();

					// Delegates to other.IsBaseOf(this), so the answer comes from climbing this
					// table's own chain of bases.
					return (other != null && other.IsBaseOf(this));
				}
			}

			public SetBuffer<BurdenPool> GetUsedBurdenPools()
			{
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();

					var list = new SetBuffer<BurdenPool>(0);

					// Without an actual burden rate table no pools are collected, and the empty
					// set is returned.
					if (GetActualBurdenRateTable() != null)
					{
						// Evaluating Elements calls ResolveElements; the state check fails on null
						// before the loop reads the elements field.
						EnsureStateCondition(Elements != null);

						foreach (IResourceRateTableElement element in elements.AsResourceRateTableElement().ItemsCore())
						{
							BurdenPool burdenPool = element.BurdenPool;
							if (burdenPool != null) list.Put(burdenPool);
						}
					}

					return list;
				}
			}

			public SetBuffer<ResourceClass> GetUsedResourceClasses()
			{
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();

					var list = new SetBuffer<ResourceClass>(0);

					EnsureStateCondition(Elements != null);

					foreach (IResourceRateTableElement element in elements.AsResourceRateTableElement().ItemsCore())
					{
						ResourceClass resourceClass = element.ResourceClass;
						// Elements without a resource class are skipped.
						if (resourceClass != null) list.Put(resourceClass);
					}

					return list;
				}
			}

			// IResourceRateTable Members

			DirectRateTableType IResourceRateTable.Type => EntityType;
			IResourceRateTableCollection<IResourceRateTable> IResourceRateTable.ParentCollection => ParentCollection;

			BurdenRateTable IResourceRateTable.BurdenRateTable
			{
				get
				{
					using (this.OpenSynchronizationScope())
						return GetActualBurdenRateTable();
				}
			}

			IResourceRateTable IResourceRateTable.BaseRateTable
			{
				get
				{
					using (this.OpenSynchronizationScope())
						return GetBaseRateTable();
				}
			}

			IResourceRateTableElementCollection<IResourceRateTableElement> IResourceRateTable.Elements => Elements;

			/// <summary>
			/// Forwards algorithm changes to the elements collection's component; when the field is
			/// null nothing is forwarded.
			/// </summary>
			private protected override void OnAlgorithmChangedCore(BusinessObject sender, AlgorithmChangedContext context)
				=> ((IBusinessObjectCollection)elements)?.Component.OnAlgorithmChanged(this, context);

			public abstract class Rules: RateTable.Rules { internal Rules() { } }
			public abstract class Properties: RateTable.Properties { internal Properties() { } }
		}
	}
}
