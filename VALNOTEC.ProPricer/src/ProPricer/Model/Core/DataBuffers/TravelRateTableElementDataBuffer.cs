/*
 * Holds one travel rate table element: its travel, currency, comments, resource identity and a
 * keyed set of ExpenseBuffer entries, one per TravelExpenseDefinition. Expense is a light view
 * over one definition. It reads through GetExpenseBuffer, creates the buffer on first write, and
 * purges it when a cleared value leaves it with no content. UpdateExpenseContent and
 * PushExpenseContent move the set to and from TravelRateTableElementData. ExpenseDataEquals and
 * the validation checks compare it with the definitions reached through Owner.Parent.Parent.
 */
using System;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class TravelRateTableElementDataBuffer: BODataBuffer
	{
		#region Fields

		private Travel travel;
		private Currency currency;

		internal string Comments;
		internal ResourceIdentityBuffer Resource;
		/// <summary>
		/// Keyed by each buffer's Definition through ExpenseBuffer.KeySelector, so a definition has
		/// at most one buffer.
		/// </summary>
		internal KeyedSetBuffer<TravelExpenseDefinition, ExpenseBuffer> Expenses;

		#endregion

		#region Properties

		internal Travel Travel
		{
			get { return travel; }
			set { this.SetReferenceField(ref travel, value); }
		}

		internal Currency Currency
		{
			get { return currency; }
			set { this.SetReferenceField(ref currency, value); }
		}

		#endregion

		#region Constrcution

		private TravelRateTableElementDataBuffer() {}

		#endregion

		#region BODataBuffer

		internal override void Initialize(BusinessObject owner)
		{
			base.Initialize(owner);

			Resource.Initialize(this);
			// Expenses starts empty; GetExpenseBuffer adds buffers on demand.
			Expenses = new KeyedSetBuffer<TravelExpenseDefinition, ExpenseBuffer>(ExpenseBuffer.KeySelector);
		}

		protected override void InitializeClone()
		{
			base.InitializeClone();

			Resource.InitializeClone(this);

			var data = Expenses;

			// Rebuilds the set with the old count and key extractor and clones each buffer with
			// this as its parent, so the copies belong to the clone rather than the source.
			Expenses = new KeyedSetBuffer<TravelExpenseDefinition, ExpenseBuffer>(data.Count, data.KeyExtractor);

			foreach(var item in data)
			{
				Expenses.Add((ExpenseBuffer)item.Clone(this));
			}
		}

		internal override void Dispose()
		{
			Resource.Dispose();
			foreach(var item in Expenses) item.Dispose();
			Expenses.TrimToZero();

			base.Dispose();
		}

		#endregion

		#region Items Access

		internal TravelRateTableElement Owner
		{
			get { return (TravelRateTableElement)base.Owner; }
		}

		internal TravelRateTable Table
		{
			get { return Owner.Parent; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal TravelExpenseDefinitionCollection ExpenseDefinitions
		{
			// Definitions come from the table's parent, two levels above the owner.
			get { return Table.Parent.TravelExpenseDefinitions; }
		}

		internal Expense GetExpense(int index)
		{
			return GetExpense(ExpenseDefinitions[index]);
		}

		internal Expense GetExpense(TravelExpenseDefinition definition)
		{
			return new Expense(this, definition);
		}

		internal ExpenseBuffer GetExpenseBuffer(TravelExpenseDefinition definition, bool addIfNotExists = false)
		{
			ExpenseBuffer data;

			// Returns null when no buffer exists and addIfNotExists is false; otherwise a missing
			// buffer is created for the definition and added.
			if(!Expenses.TryGetItem(definition, out data) && addIfNotExists) Expenses.Add(data = new ExpenseBuffer(this, definition));

			return data;
		}

		#endregion

		#region Data Transfer

		internal void UpdateExpenseContent(TravelRateTableElementData source)
		{
			var definitions = ExpenseDefinitions;
			// Records every definition present in the source so the second pass can drop the rest.
			var handled = new SetBuffer<TravelExpenseDefinition>(source.Expenses.Count);

			foreach(var item in source.Expenses)
			{
				var found = definitions.Resolve(item.ExpenseId);

				// Existing buffers are updated in place. A duplicate expense id in the source
				// updates the same buffer twice, and the last update wins.
				GetExpenseBuffer(found, true).UpdateContent(item);

				handled.Add(found);
			}

			// Walks backwards so RemoveAt doesn't shift entries not yet visited. Buffers A, B, C
			// against source A, C removes and disposes B.
			for(int index = Expenses.Count - 1; index >= 0; index--)
			{
				if(!handled.Contains(Expenses.GetAt(index).Definition)) Expenses.RemoveAt(index).Dispose();
			}
		}

		internal void PushExpenseContent(TravelRateTableElementData target)
		{
			// Appends one DTO per buffer to target.Expenses without clearing it first.
			foreach(var item in Expenses)
			{
				var expense = default(TravelRateTableElementData.Expense);

				item.PushContent(ref expense);

				target.Expenses.Add(expense);
			}
		}

		#endregion

		#region Data Equality

		internal bool ExpenseDataEquals(TravelRateTableElementDataBuffer other)
		{
			// Equal counts, plus every key of this found in other with equal data, means the key
			// sets match, since keys are unique.
			if(Expenses.Count != other.Expenses.Count) return false;

			foreach(var item in Expenses)
			{
				ExpenseBuffer expense;

				if(!other.Expenses.TryGetItem(item.Definition, out expense) || !ExpenseDataEquals(item, expense)) return false;
			}

			return true;
		}

		private static bool ExpenseDataEquals(ExpenseBuffer x, ExpenseBuffer y)
		{
			return	x.Rate == y.Rate &&
				x.Rate2 == y.Rate2 &&
				x.Rate3 == y.Rate3 &&
				x.Currency == y.Currency &&
				x.Resource.ResourceDataEquals(y.Resource) &&
				x.Resource.Fields.Equals(y.Resource.Fields);
		}

		#endregion

		#region Validation

		internal bool AnyExpenseWithNoActualResource()
		{
			// True when any system-defined definition has no buffer, or has a buffer with no
			// resource source. The ?. makes a missing buffer compare as null.
			return ExpenseDefinitions.items.Any(item => item.Type.IsSystemDefined() && GetExpenseBuffer(item)?.Resource.Source == null);
		}

		internal bool AnyExpenseWithNoCurrency()
		{
			// A count that differs from the definitions, e.g. 3 definitions with 2 buffers,
			// returns true before any currency is checked.
			return Expenses.Count != ExpenseDefinitions.Count || Expenses.Any(item => item.Currency == null);
		}

		#endregion

		#region Internal Types

		internal sealed class ExpenseBuffer: BOSubDataBuffer
		{
			#region Fields

			internal readonly TravelExpenseDefinition Definition;

			internal double Rate;
			internal double? Rate2;
			internal double? Rate3;
			private Currency currency;

			internal ResourceIdentityBuffer Resource;

			#endregion

			#region Properties

			internal TravelExpenseType Type
			{
				get { return Definition.Type; }
			}

			internal Currency Currency
			{
				get { return currency; }
				set { this.SetReferenceField(ref currency, value); }
			}

			#endregion

			#region Construction

			internal ExpenseBuffer(TravelRateTableElementDataBuffer parentDataBuffer, TravelExpenseDefinition definition)
				: base(parentDataBuffer)
			{
				Definition = definition;
				// A new buffer is marked as carrying master data.
				DataFlags = CoreDataFlags.Master;

				Resource.Initialize(this);
			}

			#endregion

			#region BOSubDataBuffer

			internal new TravelRateTableElementDataBuffer ParentDataBuffer
			{
				get { return (TravelRateTableElementDataBuffer)base.ParentDataBuffer; }
			}

			protected override void InitializeClone()
			{
				base.InitializeClone();
				Resource.InitializeClone(this);
			}

			internal override void Dispose()
			{
				Resource.Dispose();
				base.Dispose();
			}

			#endregion

			#region Data Transfer

			internal void UpdateContent(TravelRateTableElementData.Expense source)
			{
				Rate = source.Rate;
				Rate2 = source.Rate2;
				Rate3 = source.Rate3;
				// A null CurrencyId clears the currency; otherwise the id is resolved against the
				// owning workspace's currencies.
				Currency = source.CurrencyId != null ? Owner.ParentWorkspace.Currencies.Resolve(source.CurrencyId.Value) : null;
				Resource.UpdateContent(source.Resource);
			}

			internal void PushContent(ref TravelRateTableElementData.Expense target)
			{
				target.ExpenseId = Definition.Id;
				target.Rate = Rate;
				target.Rate2 = Rate2;
				target.Rate3 = Rate3;
				// A null currency leaves CurrencyId at whatever the target already held.
				if(Currency != null) target.CurrencyId = Currency.Id;
				Resource.PushContent(ref target.Resource);
			}

			internal bool HasContent()
			{
				// Counts Rate2 or Rate3 even when set to 0, unlike HasCurrencyValues, so Rate2 = 0
				// alone keeps the buffer.
				return Rate != 0 || Rate2 != null || Rate3 != null || Currency != null || Resource.HasContent();
			}

			internal bool HasCurrencyValues()
			{
				// Only non-zero rates count here, so Rate 0 with Rate2 0 returns false.
				return Rate != 0 || (Rate2 != null && Rate2.Value != 0) || (Rate3 != null && Rate3.Value != 0);
			}

			internal void Purge()
			{
				// Keeps the buffer while anything is set; only an empty buffer is removed.
				if(HasContent()) return;

				Clear();
			}

			internal void Clear()
			{
				// Removes itself from the parent set by Definition and then disposes, so the
				// buffer must not be used afterwards.
				ParentDataBuffer.Expenses.Remove(Definition);

				Dispose();
			}

			#endregion

			#region Comparer

			internal static readonly IMapper<ExpenseBuffer, TravelExpenseDefinition> KeySelector =
				Mappers.Select<ExpenseBuffer, TravelExpenseDefinition>(source => source.Definition);

			#endregion
		}

		internal sealed class Expense
		{
			#region Construction

			internal Expense(TravelRateTableElementDataBuffer owner, TravelExpenseDefinition definition)
			{
				Owner = owner;
				Definition = definition;
			}

			#endregion

			#region Items Access

			internal TravelRateTableElementDataBuffer Owner { get; }

			internal TravelExpenseDefinition Definition { get; }

			internal TravelExpenseType Type
			{
				get { return Definition.Type; }
			}

			/// <summary>
			/// Null when the definition has no buffer; the getters then return defaults.
			/// </summary>
			internal TravelRateTableElementDataBuffer.ExpenseBuffer Buffer
			{
				get { return Owner.GetExpenseBuffer(Definition); }
			}

			private TravelRateTableElementDataBuffer.ExpenseBuffer AcquireBuffer()
			{
				return Owner.GetExpenseBuffer(Definition, true);
			}

			#endregion

			#region Common Fields

			internal Currency Currency
			{
				get { return Buffer?.Currency; }
				set
				{
					var buffer = AcquireBuffer();

					buffer.Currency = value;
					// Each setter acquires the buffer first. Clearing a value on a definition with
					// no buffer therefore creates one, and Purge removes it again at once.
					if(value == null) buffer.Purge();
				}
			}

			#endregion

			#region Multi-Currency Fields

			internal double Rate
			{
				get { return Buffer?.Rate ?? 0; }
				set
				{
					var buffer = AcquireBuffer();

					buffer.Rate = value;
					// Rate 5 creates or updates the buffer; setting 0 later removes it if nothing
					// else is set.
					if(value == 0) buffer.Purge();
				}
			}

			internal double? Rate2
			{
				get { return Buffer?.Rate2; }
				set
				{
					var buffer = AcquireBuffer();

					buffer.Rate2 = value;
					if(value == null) buffer.Purge();
				}
			}

			internal double ActualRate2
			{
				// Falls back to Rate, so Rate 10 with no Rate2 gives 10.
				get { return Rate2 ?? Rate; }
			}

			internal double? Rate3
			{
				get { return Buffer?.Rate3; }
				set
				{
					var buffer = AcquireBuffer();

					buffer.Rate3 = value;
					if(value == null) buffer.Purge();
				}
			}

			internal double ActualRate3
			{
				// Rate3 if set. Otherwise Rate when the definition doesn't support Rate2 for this
				// table, else ActualRate2. Rate 10 and Rate2 12 with no Rate3 gives 12 with Rate2
				// support and 10 without.
				get { return Rate3 ?? (!Definition.SupportsRate2(Owner.Table) ? Rate : ActualRate2); }
			}

			#endregion

			#region Resource Settings

			internal Resource Resource
			{
				get { return Buffer?.Resource.Source; }
				set
				{
					var buffer = AcquireBuffer();

					buffer.Resource.Source = value;
					if(value == null) buffer.Purge();
				}
			}

			internal IResourceFieldStandardValue GetResourceField(int fieldIndex)
			{
				var buffer = Buffer;
				return buffer?.Resource.Fields.GetValue(fieldIndex);
			}

			internal void SetResourceField(int fieldIndex, IResourceFieldStandardValue value)
			{
				var buffer = AcquireBuffer();

				buffer.Resource.Fields.SetValue(fieldIndex, value);
				// A null field value purges the buffer if nothing else remains, as with the other
				// setters.
				if(value == null) buffer.Purge();
			}

			#endregion
		}

		#endregion
	}
}
