/*
 * Models resource rate tables that take their burden rate table and multi-currency setting from a
 * base rate table instead of holding them. Loading master data resolves the stored base table id
 * against the parent library's resource rate tables, and push writes that table's id back. The
 * burden table and multi-currency values are read through the base table on each access, so they
 * follow whatever that table currently holds.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
	public abstract class DerivedResourceRateTable<TCollection, TObject, TData, TDataBuffer, TEditContext, TElements> :
		ResourceRateTable<TCollection, TObject, TData, TDataBuffer, TEditContext, TElements>
		where TCollection : ResourceRateTable<TCollection, TObject, TData, TDataBuffer, TEditContext, TElements>.BMCollection
		where TObject : DerivedResourceRateTable<TCollection, TObject, TData, TDataBuffer, TEditContext, TElements>.BMObject
		where TData : DerivedResourceRateTableData
		where TDataBuffer : DerivedResourceRateTableDataBuffer
		where TEditContext : BOEditContext<TDataBuffer>
		where TElements : BusinessObjectCollection, IResourceRateTableElementCollection<IResourceRateTableElement>
	{
		internal DerivedResourceRateTable() { }

		[BODescriptorType(typeof(DerivedResourceRateTable.Descriptor))]
		public abstract class BMObject:
			ResourceRateTable<TCollection, TObject, TData, TDataBuffer, TEditContext, TElements>.BMObject,
			IDerivedResourceRateTable
		{
			internal BMObject() { }

			/// <summary>
			/// Exposes the base link to IsBaseOf, which climbs from here to further bases until a
			/// table returns null.
			/// </summary>
			protected sealed override IResourceRateTable GetBaseRateTable() => BaseRateTable;
			/// <summary>
			/// With no base table assigned the result is null, so GetUsedBurdenPools returns an
			/// empty set for this table.
			/// </summary>
			protected sealed override BurdenRateTable GetActualBurdenRateTable() => BaseRateTable?.BurdenRateTable;

			protected override void UpdateContent(TData source)
			{
				base.UpdateContent(source);

				// The base table link is master data, so other loads leave the buffer's reference
				// unchanged.
				if (source.GetDataFlags(CoreDataFlags.Master))
					dataBuffer.BaseRateTable = ParentLibrary.ResourceRateTables.Resolve(source.BaseRateTableId);
			}

			protected override void PushContent(TData target)
			{
				base.PushContent(target);

				if (target.GetDataFlags(CoreDataFlags.Master))
					target.BaseRateTableId = dataBuffer.BaseRateTable.Id;
			}

			protected override bool MasterDataEquals(TDataBuffer x, TDataBuffer y)
				=> DerivedResourceRateTableDataBuffer.Equals(x, y);

			protected override BOValidationRule[] GetValidationRules()
				=> DerivedResourceRateTable.Rules.GetRules();

			public IResourceRateTable BaseRateTable
			{
				get { return DerivedResourceRateTable.Properties.BaseRateTableProperty.GetDescriptor().GetValue(this); }
				set { DerivedResourceRateTable.Properties.BaseRateTableProperty.GetDescriptor().SetValue(this, value); }
			}

			public BurdenRateTable BurdenRateTable
			{
				get
				{
					// The base table's burden table is read inside this object's synchronization
					// scope, the same way as the explicit IResourceRateTable.BurdenRateTable.
					using (this.OpenSynchronizationScope())
						return GetActualBurdenRateTable();
				}
			}

			protected sealed override bool GetMultiCurrency()
			{
				// Read once into a local so the null check and the flag read use the same base
				// table; with no base table the result is false.
				IResourceRateTable baseRateTable = BaseRateTable;
				return baseRateTable != null && baseRateTable.MultiCurrency;
			}

			public abstract class Rules: DerivedResourceRateTable.Rules { internal Rules() { } }
			public abstract class Properties: DerivedResourceRateTable.Properties { internal Properties() { } }
		}
	}
}
