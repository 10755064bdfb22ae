/*
 * Buffers a travel assignment: destination text, people, days, a spread, resource assignment info
 * and a set of expense buffers keyed by TravelExpenseDefinition. An expense buffer is kept only
 * while it holds content. The Expense handle creates one on its first write and purges it when a
 * write leaves it empty, and its reads fall back to null, zero or false. UpdateExpenseContent and
 * PushExpenseContent move the expense set to and from TravelAssignmentData, and ExpenseDataEquals
 * compares two sets definition by definition. Initialize must run before use, and clones get their
 * own spread and expense buffers.
 */
using System;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;


namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class TravelAssignmentDataBuffer : BOStandardDataBuffer
	{
		#region Fields

		private Travel
			travel;

		internal ResourceAssignmentInfoBuffer
			ResourceAssignmentInfo;
		internal string
			DestName,
			DestDescr,
			Comments;
		internal short
			People;
		internal double
			Days;
		internal SpreadBuffer
			Spread;
		internal KeyedSetBuffer<TravelExpenseDefinition, ExpenseBuffer>
			Expenses;

		#endregion

		#region Clone Support

		/// <summary>
		/// Writes go through SetReferenceField instead of a direct assignment to the field.
		/// </summary>
		internal Travel Travel
		{
			get { return this.travel; }
			set { this.SetReferenceField(ref this.travel, value); }
		}
		/// <summary>
		/// The assignment's currency is stored in ResourceAssignmentInfo, so both views always
		/// agree.
		/// </summary>
		internal Currency Currency
		{
			get { return ResourceAssignmentInfo.Currency; }
			set { ResourceAssignmentInfo.Currency = value; }
		}

		private TravelAssignmentDataBuffer() { }

		internal new TravelAssignment Owner => (TravelAssignment)base.Owner;

		/// <summary>
		/// base.Initialize runs first because the SpreadBuffer is built from Owner. The expense set
		/// is keyed by each buffer's Definition through KeySelector.
		/// </summary>
		internal override void Initialize( BusinessObject owner )
		{
			base.Initialize( owner );
			ResourceAssignmentInfo.Initialize( this );
			Spread = new SpreadBuffer( Owner );
			Expenses = new KeyedSetBuffer<TravelExpenseDefinition, ExpenseBuffer>( ExpenseBuffer.KeySelector );
		}

		/// <summary>
		/// At this point Spread and Expenses still refer to the source's objects, so both are
		/// replaced. Each expense buffer is cloned with this buffer as its parent, so the clone's
		/// expenses never point back at the source.
		/// </summary>
		protected override void InitializeClone()
		{
			base.InitializeClone();
			ResourceAssignmentInfo.InitializeClone( this );
			Spread = Spread.Clone();
			KeyedSetBuffer<TravelExpenseDefinition, ExpenseBuffer> source = Expenses;
			Expenses = new KeyedSetBuffer<TravelExpenseDefinition, ExpenseBuffer>( source.Count, source.KeyExtractor );
			foreach ( ExpenseBuffer buffer in source )
				Expenses.Add( (ExpenseBuffer)buffer.Clone( this ) );
		}

		#endregion

		#region IDisposable Support

		/// <summary>
		/// Disposes every expense buffer, empties the set, and only then disposes the base.
		/// </summary>
		internal override void Dispose()
		{
			ResourceAssignmentInfo.Dispose();
			foreach ( ExpenseBuffer buffer in Expenses )
				buffer.Dispose();
			Expenses.TrimToZero();
			base.Dispose();
		}

		#endregion

		internal TravelExpenseDefinitionCollection ExpenseDefinitions => Owner.Manager.ExpenseDefinitions;

		internal Expense GetExpense( TravelExpenseDefinition definition ) => new Expense( this, definition );

		/// <summary>
		/// Returns null when no buffer exists for the definition, unless addIfNotExists is true;
		/// then it creates an empty buffer and adds it.
		/// </summary>
		internal ExpenseBuffer GetExpenseBuffer( TravelExpenseDefinition definition, bool addIfNotExists = false )
		{
			if ( !Expenses.TryGetItem( definition, out ExpenseBuffer buffer ) && addIfNotExists )
				Expenses.Add( buffer = new ExpenseBuffer( this, definition ) );
			return buffer;
		}

		/// <summary>
		/// Iterates backwards because ResetQuantities purges, and purging can remove the buffer
		/// from Expenses; a backward loop keeps the unvisited indices valid.
		/// </summary>
		internal void ResetExpenseQuantities()
		{
			for ( int i = Expenses.Count - 1; i >= 0; --i )
				Expenses.GetAt( i ).ResetQuantities();
		}

		/// <summary>
		/// Every definition in the source is resolved, its buffer is created if needed and filled,
		/// and the definition is recorded in unmatchedDefinitions. The second loop then removes and
		/// disposes any buffer whose definition the source did not mention. For example, with
		/// buffers for A and B and source data for B and C, A is dropped, B is updated and C is
		/// added.
		/// </summary>
		internal void UpdateExpenseContent( TravelAssignmentData source )
		{
			TravelExpenseDefinitionCollection definitions = ExpenseDefinitions;
			SetBuffer<TravelExpenseDefinition> unmatchedDefinitions = new SetBuffer<TravelExpenseDefinition>( source.Expenses.Count );
			foreach ( TravelAssignmentData.Expense expenseData in source.Expenses )
			{
				TravelExpenseDefinition definition = definitions.Resolve( expenseData.ExpenseId );
				GetExpenseBuffer( definition, true ).UpdateContent( expenseData );
				unmatchedDefinitions.Add( definition );
			}
			for ( int i = Expenses.Count - 1; i >= 0; --i )
				if ( !unmatchedDefinitions.Contains( Expenses.GetAt( i ).Definition ) )
					Expenses.RemoveAt( i ).Dispose();
		}

		/// <summary>
		/// Appends one DTO entry per buffer and leaves anything already in target.Expenses in
		/// place.
		/// </summary>
		internal void PushExpenseContent( TravelAssignmentData target )
		{
			foreach ( ExpenseBuffer buffer in Expenses )
			{
				TravelAssignmentData.Expense expense = default( TravelAssignmentData.Expense );
				buffer.PushContent( ref expense );
				target.Expenses.Add( expense );
			}
		}

		/// <summary>
		/// The count check lets a one-way lookup prove equality: the set is keyed, so definitions
		/// are unique, and if every one of this set's definitions is found in an equally sized set,
		/// the key sets match.
		/// </summary>
		internal bool ExpenseDataEquals( TravelAssignmentDataBuffer other )
		{
			if ( Expenses.Count != other.Expenses.Count )
				return false;
			foreach ( ExpenseBuffer buffer in Expenses )
				if ( !other.Expenses.TryGetItem( buffer.Definition, out ExpenseBuffer otherBuffer ) || !ExpenseDataEquals( buffer, otherBuffer ) )
					return false;
			return true;
		}

		/// <summary>
		/// Definition is not compared because the caller has already paired the two buffers by
		/// definition.
		/// </summary>
		private static bool ExpenseDataEquals( ExpenseBuffer x, ExpenseBuffer y ) =>
			x.Protected == y.Protected &&
			x.Quantity == y.Quantity &&
			x.Rate == y.Rate &&
			x.DefaultRate == y.DefaultRate &&
			x.Quantity2 == y.Quantity2 &&
			x.Rate2 == y.Rate2 &&
			x.DefaultRate2 == y.DefaultRate2 &&
			x.Quantity3 == y.Quantity3 &&
			x.Rate3 == y.Rate3 &&
			x.DefaultRate3 == y.DefaultRate3 &&
			x.ResourceAssignmentInfo.DataEquals( y.ResourceAssignmentInfo );

		/// <summary>
		/// One expense's quantities and rates for a single definition, in three tiers, with its own
		/// resource assignment info.
		/// </summary>
		internal sealed class ExpenseBuffer : BOSubDataBuffer
		{
			internal readonly TravelExpenseDefinition Definition;

			internal double? Quantity, Rate, DefaultRate, Quantity2, Rate2, DefaultRate2, Quantity3, Rate3, DefaultRate3;
			internal bool Protected;
			internal ResourceAssignmentInfoBuffer ResourceAssignmentInfo;

			internal TravelExpenseType Type => Definition.Type;

			internal Currency Currency
			{
				get { return ResourceAssignmentInfo.Currency; }
				set { ResourceAssignmentInfo.Currency = value; }
			}

			/// <summary>
			/// Each tier falls back to its default, and then to the tier before it. For example,
			/// with Rate null and DefaultRate 10, and tiers 2 and 3 entirely null, all three actual
			/// rates are 10. With tier 1 entirely null the result is 0.
			/// </summary>
			internal double ActualRate => Rate ?? DefaultRate ?? default( double );
			internal double ActualRate2 => Rate2 ?? DefaultRate2 ?? ActualRate;
			internal double ActualRate3 => Rate3 ?? DefaultRate3 ?? ActualRate2;

			/// <summary>
			/// Any rate type that is neither IsRate nor IsRate2 gets tier 3.
			/// </summary>
			internal double? GetRate( TravelRateType type ) => type.IsRate() ? Rate : type.IsRate2() ? Rate2 : Rate3;
			internal double GetActualRate( TravelRateType type ) => type.IsRate() ? ActualRate : type.IsRate2() ? ActualRate2 : ActualRate3;

			internal bool HasOverriddenRates() => Rate.HasValue || Rate2.HasValue || Rate3.HasValue;
			/// <summary>
			/// Protected counts for a tier only when that tier has an overridden rate.
			/// </summary>
			internal bool IsRateProtected() => Protected && Rate.HasValue;
			internal bool IsRate2Protected() => Protected && Rate2.HasValue;
			internal bool IsRate3Protected() => Protected && Rate3.HasValue;
			internal bool HasProtectedRates() => Protected && HasOverriddenRates();

			/// <summary>
			/// Definition is set before ResourceAssignmentInfo is initialized with this buffer as
			/// its owner.
			/// </summary>
			internal ExpenseBuffer( TravelAssignmentDataBuffer parentDataBuffer, TravelExpenseDefinition definition ) : base( parentDataBuffer )
			{
				this.Definition = definition;
				ResourceAssignmentInfo.Initialize( this );
			}

			internal new TravelAssignmentDataBuffer ParentDataBuffer => (TravelAssignmentDataBuffer)base.ParentDataBuffer;

			protected override void InitializeClone()
			{
				base.InitializeClone();
				ResourceAssignmentInfo.InitializeClone( this );
			}

			internal override void Dispose()
			{
				ResourceAssignmentInfo.Dispose();
				base.Dispose();
			}

			/// <summary>
			/// Because of Purge, this can remove the buffer from its parent set and dispose it.
			/// </summary>
			internal void ResetQuantities()
			{
				Quantity = Quantity2 = Quantity3 = null;
				Purge();
			}

			/// <summary>
			/// Copies every field, and passes CoreDataFlags.All so that the assignment info is
			/// copied in full as well.
			/// </summary>
			internal void UpdateContent( TravelAssignmentData.Expense source )
			{
				Quantity = source.Quantity;
				Quantity2 = source.Quantity2;
				Quantity3 = source.Quantity3;
				Protected = source.Protected;
				Rate = source.Rate;
				Rate2 = source.Rate2;
				Rate3 = source.Rate3;
				DefaultRate = source.DefaultRate;
				DefaultRate2 = source.DefaultRate2;
				DefaultRate3 = source.DefaultRate3;
				ResourceAssignmentInfo.UpdateContent( source.ResourceAssignmentInfo, CoreDataFlags.All );
			}

			/// <summary>
			/// ExpenseId comes from the definition, which is the key the update path resolves back.
			/// </summary>
			internal void PushContent( ref TravelAssignmentData.Expense target )
			{
				target.ExpenseId = Definition.Id;
				target.Quantity = Quantity;
				target.Quantity2 = Quantity2;
				target.Quantity3 = Quantity3;
				target.Protected = Protected;
				target.Rate = Rate;
				target.Rate2 = Rate2;
				target.Rate3 = Rate3;
				target.DefaultRate = DefaultRate;
				target.DefaultRate2 = DefaultRate2;
				target.DefaultRate3 = DefaultRate3;
				ResourceAssignmentInfo.PushContent( ref target.ResourceAssignmentInfo, CoreDataFlags.All );
			}

			/// <summary>
			/// Decides whether the buffer survives Purge; any quantity, rate, protection, currency
			/// or assignment-info content keeps it.
			/// </summary>
			internal bool HasContent() =>
				Quantity.HasValue ||
				Quantity2.HasValue ||
				Quantity3.HasValue ||
				Protected ||
				HasOverriddenRates() ||
				DefaultRate.HasValue || DefaultRate2.HasValue || DefaultRate3.HasValue ||
				Currency != null ||
				ResourceAssignmentInfo.HasContent();

			/// <summary>
			/// Removes the buffer only when it holds nothing.
			/// </summary>
			internal void Purge()
			{
				if ( HasContent() )
					return;
				Clear();
			}

			/// <summary>
			/// Removes the buffer from the parent's set by definition and then disposes it, so it
			/// must not be used afterwards.
			/// </summary>
			internal void Clear()
			{
				ParentDataBuffer.Expenses.Remove( Definition );
				Dispose();
			}

			/// <summary>
			/// Keys the Expenses set by definition, so it holds at most one buffer per definition.
			/// </summary>
			internal static readonly IMapper<ExpenseBuffer, TravelExpenseDefinition> KeySelector = Mappers.Select<ExpenseBuffer, TravelExpenseDefinition>( source => source.Definition );
		}

		/// <summary>
		/// A lightweight handle that keeps no buffer and looks it up on every access, so it stays
		/// valid after the buffer is purged or re-created.
		/// </summary>
		internal sealed class Expense
		{
			internal TravelAssignmentDataBuffer Owner { get; }
			internal TravelExpenseDefinition Definition { get; }

			internal Expense( TravelAssignmentDataBuffer owner, TravelExpenseDefinition definition )
			{
				this.Owner = owner;
				this.Definition = definition;
			}
			internal TravelExpenseType Type => Definition.Type;
			internal ExpenseBuffer Buffer => Owner.GetExpenseBuffer( Definition );
			/// <summary>
			/// Creates the buffer if it is missing; the getters use Buffer instead, so reading
			/// never adds an entry.
			/// </summary>
			private ExpenseBuffer AcquireBuffer() => Owner.GetExpenseBuffer( Definition, true );

			internal Currency Currency
			{
				get { return Buffer?.ResourceAssignmentInfo.Currency; }
				// Like every setter here, clearing the value purges the buffer. For example,
				// setting Quantity to 5 creates a buffer, and setting it back to null removes the
				// buffer again if nothing else is stored.
				set
				{
					ExpenseBuffer buffer = AcquireBuffer();
					buffer.ResourceAssignmentInfo.Currency = value;
					if ( value == null )
						buffer.Purge();
				}
			}

			internal double? Quantity
			{
				get { return Buffer?.Quantity; }
				set
				{
					ExpenseBuffer buffer = AcquireBuffer();
					buffer.Quantity = value;
					if ( !value.HasValue )
						buffer.Purge();
				}
			}

			internal double? Rate
			{
				get { return Buffer?.Rate; }
				set
				{
					ExpenseBuffer buffer = AcquireBuffer();
					buffer.Rate = value;
					if ( !value.HasValue )
						buffer.Purge();
				}
			}

			internal double? DefaultRate
			{
				get { return Buffer?.DefaultRate; }
				set
				{
					ExpenseBuffer buffer = AcquireBuffer();
					buffer.DefaultRate = value;
					if ( !value.HasValue )
						buffer.Purge();
				}
			}

			internal double? Quantity2
			{
				get { return Buffer?.Quantity2; }
				set
				{
					ExpenseBuffer buffer = AcquireBuffer();
					buffer.Quantity2 = value;
					if ( !value.HasValue )
						buffer.Purge();
				}
			}

			internal double? Rate2
			{
				get { return Buffer?.Rate2; }
				set
				{
					ExpenseBuffer buffer = AcquireBuffer();
					buffer.Rate2 = value;
					if ( !value.HasValue )
						buffer.Purge();
				}
			}

			internal double? DefaultRate2
			{
				get { return Buffer?.DefaultRate2; }
				set
				{
					ExpenseBuffer buffer = AcquireBuffer();
					buffer.DefaultRate2 = value;
					if ( !value.HasValue )
						buffer.Purge();
				}
			}

			internal double? Quantity3
			{
				get { return Buffer?.Quantity3; }
				set
				{
					ExpenseBuffer buffer = AcquireBuffer();
					buffer.Quantity3 = value;
					if ( !value.HasValue )
						buffer.Purge();
				}
			}

			internal double? Rate3
			{
				get { return Buffer?.Rate3; }
				set
				{
					ExpenseBuffer buffer = AcquireBuffer();
					buffer.Rate3 = value;
					if ( !value.HasValue )
						buffer.Purge();
				}
			}

			internal double? DefaultRate3
			{
				get { return Buffer?.DefaultRate3; }
				set
				{
					ExpenseBuffer buffer = AcquireBuffer();
					buffer.DefaultRate3 = value;
					if ( !value.HasValue )
						buffer.Purge();
				}
			}

			/// <summary>
			/// Reads as 0 when no buffer exists for the definition.
			/// </summary>
			internal double ActualRate => Buffer?.ActualRate ?? 0;
			internal double ActualRate2 => Buffer?.ActualRate2 ?? 0;
			internal double ActualRate3 => Buffer?.ActualRate3 ?? 0;

			internal double? GetRate( TravelRateType type ) => Buffer?.GetRate( type );
			internal double GetActualRate( TravelRateType type ) => Buffer?.GetActualRate( type ) ?? 0;

			internal bool Protected
			{
				get { return Buffer?.Protected ?? false; }
				// Clearing Protected purges the buffer, because an unprotected buffer with no
				// other data is empty.
				set
				{
					ExpenseBuffer buffer = AcquireBuffer();
					buffer.Protected = value;
					if ( !value )
						buffer.Purge();
				}
			}

			internal IBaseResource Resource
			{
				get { return Buffer?.ResourceAssignmentInfo.Resource; }
				set
				{
					ExpenseBuffer buffer = AcquireBuffer();
					buffer.ResourceAssignmentInfo.Resource = value;
					if ( value == null )
						buffer.Purge();
				}
			}

			internal BurdenPool BurdenPool
			{
				get { return Buffer?.ResourceAssignmentInfo.BurdenPool; }
				set
				{
					ExpenseBuffer buffer = AcquireBuffer();
					buffer.ResourceAssignmentInfo.BurdenPool = value;
					if ( value == null )
						buffer.Purge();
				}
			}

			internal AccountingCalendar Calendar
			{
				get { return Buffer?.ResourceAssignmentInfo.Calendar; }
				set
				{
					ExpenseBuffer buffer = AcquireBuffer();
					buffer.ResourceAssignmentInfo.Calendar = value;
					if ( value == null )
						buffer.Purge();
				}
			}

			internal double? Fee
			{
				get { return Buffer?.ResourceAssignmentInfo.Fee; }
				set
				{
					ExpenseBuffer buffer = AcquireBuffer();
					buffer.ResourceAssignmentInfo.Fee = value;
					if ( !value.HasValue )
						buffer.Purge();
				}
			}

			internal RateBand RateBand
			{
				get { return Buffer?.ResourceAssignmentInfo.RateBand; }
				set
				{
					ExpenseBuffer buffer = AcquireBuffer();
					buffer.ResourceAssignmentInfo.RateBand = value;
					if ( value == null )
						buffer.Purge();
				}
			}

			internal IResourceFieldStandardValue GetResourceField( int fieldIndex ) => Buffer?.ResourceAssignmentInfo.ResourceFields.GetValue( fieldIndex );
			internal void SetResourceField( int fieldIndex, IResourceFieldStandardValue value )
			{
				ExpenseBuffer buffer = AcquireBuffer();
				buffer.ResourceAssignmentInfo.ResourceFields.SetValue( fieldIndex, value );
				if ( value == null )
					buffer.Purge();
			}
			/// <summary>
			/// Always purges afterwards, because the defaults can leave the fields empty.
			/// </summary>
			internal void ApplyResourceFieldDefaults( IResourceFieldDefaultValueProvider provider, Func<IResourceFieldDefinition, bool> filter )
			{
				ExpenseBuffer buffer = AcquireBuffer();
				buffer.ResourceAssignmentInfo.ResourceFields.InitializeDefaults( provider, filter );
				buffer.Purge();
			}

			internal IResourceFieldStandardValue GetField( int fieldIndex ) => Buffer?.ResourceAssignmentInfo.Fields.GetValue( fieldIndex );
			internal void SetField( int fieldIndex, IResourceFieldStandardValue value )
			{
				ExpenseBuffer buffer = AcquireBuffer();
				buffer.ResourceAssignmentInfo.Fields.SetValue( fieldIndex, value );
				if ( value == null )
					buffer.Purge();
			}

			internal void ResetQuantities() { Buffer?.ResetQuantities(); }
			/// <summary>
			/// Purge still checks HasContent, so a non-null quantity3 or any other stored data
			/// keeps the buffer.
			/// </summary>
			internal void SetQuantities( double? quantity, double? quantity2, double? quantity3 )
			{
				ExpenseBuffer buffer = AcquireBuffer();
				buffer.Quantity = quantity;
				buffer.Quantity2 = quantity2;
				buffer.Quantity3 = quantity3;
				if ( !quantity.HasValue && !quantity2.HasValue )
					buffer.Purge();
			}
		}
	}
}
