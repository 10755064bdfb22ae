/*
 * Models resource rate tables that have no base table: each one holds its own burden rate table
 * and its own multi-currency flag. When master data is loaded, the stored burden rate table id is
 * resolved against the parent library's burden rate tables, and it is kept in the data buffer with
 * the flag. Push writes the table's id and the flag back to the data object. The ResourceRateTable
 * layer reads both values through GetActualBurdenRateTable and GetMultiCurrency.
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
	public abstract class BaseResourceRateTable<TCollection, TObject, TData, TDataBuffer, TEditContext, TElements>:
		ResourceRateTable<TCollection, TObject, TData, TDataBuffer, TEditContext, TElements>
		where TCollection : ResourceRateTable<TCollection, TObject, TData, TDataBuffer, TEditContext, TElements>.BMCollection
		where TObject : BaseResourceRateTable<TCollection, TObject, TData, TDataBuffer, TEditContext, TElements>.BMObject
		where TData : BaseResourceRateTableData
		where TDataBuffer : BaseResourceRateTableDataBuffer
		where TEditContext : BOEditContext<TDataBuffer>
		where TElements : BusinessObjectCollection, IResourceRateTableElementCollection<IResourceRateTableElement>
	{
		internal BaseResourceRateTable() { }

		[BODescriptorType(typeof(BaseResourceRateTable.Descriptor))]
		public abstract class BMObject:
			ResourceRateTable<TCollection, TObject, TData, TDataBuffer, TEditContext, TElements>.BMObject,
			IBaseResourceRateTable
		{
			internal BMObject() { }

			/// <summary>
			/// Returning null ends the BaseRateTable chain that IsBaseOf climbs, so that loop stops
			/// at a table of this kind.
			/// </summary>
			protected sealed override IResourceRateTable GetBaseRateTable() => null;
			protected sealed override BurdenRateTable GetActualBurdenRateTable() => BurdenRateTable;

			protected override void UpdateContent(TData source)
			{
				base.UpdateContent(source);

				// The burden table and flag are master fields, so they are copied only when the
				// source carries the Master flag; otherwise the buffer keeps its current values.
				if (source.GetDataFlags(CoreDataFlags.Master))
				{
					dataBuffer.BurdenRateTable = ParentLibrary.BurdenRateTables.Resolve(source.BurdenRateTableId);
					dataBuffer.MultiCurrency = source.MultiCurrency;
				}
			}

			protected override void PushContent(TData target)
			{
				base.PushContent(target);

				if (target.GetDataFlags(CoreDataFlags.Master))
				{
					// Id is read without a null check, so a buffer pushed with the Master flag set
					// needs a burden rate table assigned.
					target.BurdenRateTableId = dataBuffer.BurdenRateTable.Id;
					target.MultiCurrency = dataBuffer.MultiCurrency;
				}
			}

			protected override bool MasterDataEquals(TDataBuffer x, TDataBuffer y)
			{
				// Buffers count as equal master data only if the inherited comparison holds and
				// the flags match, so a flag change alone makes them differ.
				return BaseResourceRateTableDataBuffer.Equals(x, y) && x.MultiCurrency == y.MultiCurrency;
			}

			protected override BOValidationRule[] GetValidationRules()
				=> BaseResourceRateTable.Rules.GetRules();

			public BurdenRateTable BurdenRateTable
			{
				get { return BaseResourceRateTable.Properties.BurdenRateTableProperty.GetDescriptor().GetValue(this); }
				set { BaseResourceRateTable.Properties.BurdenRateTableProperty.GetDescriptor().SetValue(this, value); }
			}

			public bool MultiCurrency
			{
				get { return BaseResourceRateTable.Properties.MultiCurrencyProperty.GetDescriptor().GetValue(this); }
				set { BaseResourceRateTable.Properties.MultiCurrencyProperty.GetDescriptor().SetValue(this, value); }
			}

			/// <summary>
			/// Supplies ResourceRateTable.MultiCurrency from this table's own stored flag.
			/// </summary>
			protected sealed override bool GetMultiCurrency() => MultiCurrency;

			public abstract class Rules: BaseResourceRateTable.Rules { internal Rules() { } }
			public abstract class Properties: BaseResourceRateTable.Properties { internal Properties() { } }
		}
	}
}
