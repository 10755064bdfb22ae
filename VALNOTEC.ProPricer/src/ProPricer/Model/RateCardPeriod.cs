/*
 * Models one time period of a rate card, with a nullable direct rate and two sparse maps keyed by
 * burden position, one of burden rates and one of burden costs, all held in the data buffer.
 * Values are read and written through property descriptors, which the nested Descriptor finds by
 * property id; indexed burden descriptors are built per position. Setting a rate or cost through a
 * descriptor removes the other kind at that position. The Rates and Costs wrappers give access to
 * the two maps and keep version counters that make open enumerators fail after a change.
 * UpdateContent and PushContent move content to and from RateCardPeriodData, flattening both maps
 * into one typed list of burden values; copying and algorithm changes reuse that list.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// The descriptor attribute points the infrastructure at the nested Descriptor, which resolves
	/// property ids for this entity.
	/// </summary>
	[BODescriptorType(typeof(RateCardPeriod.Descriptor))]
	[BMCollectionIsLockable(false)]
	[BMObjectIsLockable(false)]
	public sealed class RateCardPeriod
		: BusinessEntity<RateCardElement, RateCardPeriodCollection, RateCardPeriod, RateCardPeriodData, RateCardPeriodDataBuffer, BOEditContext<RateCardPeriodDataBuffer>>.BMObject,
		  ICopyProcessor<RateCardPeriod, CopyOptions>, ICopyable<RateCardPeriod>, IProposalCurrencyChangeTarget, IAlgorithmChangeHandler
	{
		#region Constructors

		/// <summary>
		/// Private, so no code outside this class can construct one with new; the shown code never
		/// constructs one directly.
		/// </summary>
		private RateCardPeriod()
		{
		}

		#endregion

		#region Properties

		internal RateCardPeriodManager SubEntityManager
		{
			// Comes from the owning collection; Bases resolves its child collection through this
			// manager.
			get { return this.parentCollection.Manager; }
		}

		#endregion

		#region Property Descriptors

		public abstract class Properties : BusinessObject.Properties
		{
			#region Constructors

			protected Properties() { }

			#endregion

			#region DirectRate (Decimal-Property -> Public)

			public sealed class DirectRateProperty : BODecimalPropertyDescriptor<RateCardPeriod>
			{
				#region Constructors

				/// <summary>
				/// DirectRate has no index, so one shared descriptor serves every period.
				/// </summary>
				private DirectRateProperty() : base(PropertyIds.DirectRate) { }

				#endregion

				#region Methods

				public static DirectRateProperty GetDescriptor() { return DirectRateProperty.sharedDescriptor; }

				/// <summary>
				/// Precision comes from the workspace system setting, the same setting that
				/// currency conversion rounds the direct rate to.
				/// </summary>
				protected sealed override int? CoreGetPrecision(IComponentContext context) { return (int) context.Workspace.SystemSettings.DirectRateDecimals; }
				protected sealed override BOPropertyValue<double> CoreGetValue(RateCardPeriod component) { return component.dataBuffer.DirectRate.ToPropertyValue(); }
				/// <summary>
				/// An empty value stores null rather than zero, and DataEquals and ContentCleared
				/// both treat null as different from 0.
				/// </summary>
				protected sealed override void CoreSetValue(RateCardPeriod component, BOPropertyValue<double> value) { component.dataBuffer.DirectRate = value.ToNullable(); }
				#endregion

				private static readonly DirectRateProperty sharedDescriptor = new DirectRateProperty();
			}

			#endregion

			#region BurdenRate (Indexable-Decimal-Property -> Public)

			public sealed class BurdenRateProperty : BODecimalPropertyDescriptor<RateCardPeriod>
			{
				#region Constructors

				/// <summary>
				/// An index must lie in 0..32766 (Int16.MaxValue is excluded), so index 32767 or -1
				/// throws IndexOutOfRangeException; the unindexed base id skips the check.
				/// </summary>
				private BurdenRateProperty(BOPropertyId id) : base(id)
				{
					#region Contracts

					int? position = this.Position;

					if (position.HasValue)
					{
						if (position.Value < 0 || position.Value >= Int16.MaxValue)
							throw new IndexOutOfRangeException();
					}

					#endregion
				}

				#endregion

				#region Properties

				/// <summary>
				/// Null only for the unindexed base descriptor that the parameterless GetDescriptor
				/// returns.
				/// </summary>
				public int? Position
				{
					get
					{
						if (!this.Id.HasIndex)
							return null;

						return this.Id.GetIndexOfType<int>();
					}
				}

				#endregion

				#region Methods

				public static BurdenRateProperty GetDescriptor() { return BurdenRateProperty.sharedDescriptor; }
				/// <summary>
				/// Builds a new descriptor on every call, so each BurdenRateCollection indexer read
				/// or write allocates one; out-of-range positions throw from the constructor.
				/// </summary>
				public static BurdenRateProperty GetDescriptor(int position) { return new BurdenRateProperty(RateCardPeriod.Properties.BurdenRateProperty.BaseId.Indexed(position)); }

				/// <summary>
				/// An unindexed base id maps to the shared descriptor and an int-indexed id gets a
				/// new one; any other id returns false so Descriptor can try the next family.
				/// </summary>
				internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
				{
					#region Preconditions

					if (propertyId.Base == RateCardPeriod.Properties.BurdenRateProperty.BaseId)
					{
						if (!propertyId.HasIndex)
						{
							value = RateCardPeriod.Properties.BurdenRateProperty.GetDescriptor();
							return true;
						}

						if (propertyId.HasIndexOfType<int>())
						{
							value = new RateCardPeriod.Properties.BurdenRateProperty(propertyId);
							return true;
						}
					}

					#endregion

					value = null;
					return false;
				}

				/// <summary>
				/// Only indexed descriptors hold a value; the base descriptor stands for the whole
				/// family.
				/// </summary>
				protected sealed override bool CoreSupportsValue() { return this.Id.HasIndex; }

				/// <summary>
				/// A rate is undefined when there is no algorithm, when the position is outside the
				/// algorithm's burden cost elements, or when that element's type does not support a
				/// rate; with three elements, position 3 is undefined.
				/// </summary>
				protected sealed override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
				{
					if (!this.Id.HasIndex)
						return false;

					var algorithm = context.Proposal.Algorithm;
					
					if (algorithm == null)
						return true;

					// Has a value here because unindexed ids returned above.
					int position = this.Position.Value;

					if (position < 0 || position >= algorithm.BurdenCostElements.Count)
						return true;

					return !algorithm.BurdenCostElements[position].Type.SupportsRate();
				}

				/// <summary>
				/// Fixed at six decimals, unlike DirectRate, which follows the system setting.
				/// </summary>
				protected sealed override int? CoreGetPrecision(IComponentContext context) { return 6; }
				/// <summary>
				/// A missing position reads as empty, not as zero.
				/// </summary>
				protected sealed override BOPropertyValue<double> CoreGetValue(RateCardPeriod component) { return component.dataBuffer.BurdenRates.TryGetValue(this.Position.Value, out double value) ? value : BOPropertyDescriptor<RateCardPeriod, double>.EmptyValue; }

				/// <summary>
				/// An empty value removes the rate. A real value stores it and drops any cost at
				/// the same position, bumping the cost version only if a cost was removed. The rate
				/// version is bumped in both branches.
				/// </summary>
				protected sealed override void CoreSetValue(RateCardPeriod component, BOPropertyValue<double> value)
				{
					if (value.IsEmpty)
					{
						component.dataBuffer.BurdenRates.Remove(this.Position.Value);
					}
					else
					{
						component.dataBuffer.BurdenRates[this.Position.Value] = value.Value;

						if (component.dataBuffer.BurdenCosts.Remove(this.Position.Value))
							component.OnBurdenCostsChanged();
					}

					component.OnBurdenRatesChanged();
				}

				#endregion

				internal static readonly BOCorePropertyId BaseId = PropertyIds.BurdenRate;
				private static readonly BurdenRateProperty sharedDescriptor = new BurdenRateProperty(RateCardPeriod.Properties.BurdenRateProperty.BaseId);
			}

			#endregion

			#region BurdenCost (Indexable-Decimal-Property 2-> Public)

			/// <summary>
			/// Mirrors BurdenRateProperty for costs, except that undefined depends only on the
			/// position range and editability depends on the element type.
			/// </summary>
			public sealed class BurdenCostProperty : BODecimalPropertyDescriptor<RateCardPeriod>
			{
				#region Constructors

				private BurdenCostProperty(BOPropertyId id) : base(id)
				{
					#region Contracts

					int? position = this.Position;

					if (position.HasValue)
					{
						if (position.Value < 0 || position.Value >= Int16.MaxValue)
							throw new IndexOutOfRangeException();
					}

					#endregion
				}

				#endregion

				#region Properties

				public int? Position
				{
					get
					{
						if (!this.Id.HasIndex)
							return null;

						return this.Id.GetIndexOfType<int>();
					}
				}

				#endregion

				#region Methods

				public static BurdenCostProperty GetDescriptor() { return BurdenCostProperty.sharedDescriptor; }
				public static BurdenCostProperty GetDescriptor(int position) { return new BurdenCostProperty(RateCardPeriod.Properties.BurdenCostProperty.BaseId.Indexed(position)); }

				internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
				{
					#region Preconditions

					if (propertyId.Base == RateCardPeriod.Properties.BurdenCostProperty.BaseId)
					{
						if (!propertyId.HasIndex)
						{
							value = RateCardPeriod.Properties.BurdenCostProperty.GetDescriptor();
							return true;
						}

						if (propertyId.HasIndexOfType<int>())
						{
							value = new RateCardPeriod.Properties.BurdenCostProperty(propertyId);
							return true;
						}
					}

					#endregion

					value = null;
					return false;
				}

				protected sealed override bool CoreSupportsValue() { return this.Id.HasIndex; }

				/// <summary>
				/// The element type does not matter here: any position inside the algorithm's
				/// element list is defined.
				/// </summary>
				protected sealed override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
				{
					if (!this.Id.HasIndex)
						return false;

					var algorithm = context.Proposal.Algorithm;

					if (algorithm == null)
						return true;

					int position = this.Position.Value;

					if (position < 0)
						return true;

					if (position >= algorithm.BurdenCostElements.Count)
						return true;

					return false;
				}

				/// <summary>
				/// Read-only unless the burden cost element at this position supports actual
				/// values.
				/// </summary>
				protected sealed override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) { return !context.Proposal.Algorithm.BurdenCostElements[this.Position.Value].Type.SupportsActual(); }
				protected sealed override BOPropertyValue<double> CoreGetValue(RateCardPeriod component) { return component.dataBuffer.BurdenCosts.TryGetValue(this.Position.Value, out double value) ? value : BOPropertyDescriptor<RateCardPeriod, double>.EmptyValue; }

				/// <summary>
				/// Symmetric to the rate setter: storing a cost drops any rate at the same position
				/// and bumps the rate version when that happens.
				/// </summary>
				protected sealed override void CoreSetValue(RateCardPeriod component, BOPropertyValue<double> value)
				{
					if (value.IsEmpty)
					{
						component.dataBuffer.BurdenCosts.Remove(this.Position.Value);
					}
					else
					{
						component.dataBuffer.BurdenCosts[this.Position.Value] = value.Value;

						if (component.dataBuffer.BurdenRates.Remove(this.Position.Value))
							component.OnBurdenRatesChanged();
					}

					component.OnBurdenCostsChanged();
				}

				#endregion

				internal static readonly BOCorePropertyId BaseId = PropertyIds.BurdenCost;
				private static readonly BurdenCostProperty sharedDescriptor = new BurdenCostProperty(RateCardPeriod.Properties.BurdenCostProperty.BaseId);
			}

			#endregion
		}

		#endregion

		#region BurdenRateCollection

		/// <summary>
		/// Holds no values of its own; each member reads the parent's current data buffer, so it
		/// always reflects the buffer in place.
		/// </summary>
		[DebuggerDisplay("Count = {" + nameof(Count) + "}")]
		public sealed class BurdenRateCollection : IReadOnlyCollection<KeyValuePair<int, double>>
		{
			private RateCardPeriod parent;
			/// <summary>
			/// Bumped by OnChanged; enumerators capture it on their first step and compare it on
			/// each later step.
			/// </summary>
			private int version;

			#region Contructors

			internal BurdenRateCollection(RateCardPeriod parent)
			{
				this.parent = parent;
			}

			#endregion

			#region Properties

			public RateCardPeriod Parent
			{
				get { return this.parent; }
			}

			public int Count
			{
				get
				{
					// The count is read inside the parent's accessible scope, like every other
					// buffer access here.
					using (var context = this.parent.OpenAccessibleScope())
						return this.parent.dataBuffer.BurdenRates.Count;
				}
			}

			/// <summary>
			/// Null means no rate at that position; assigning null goes through the descriptor and
			/// removes the entry.
			/// </summary>
			public double? this[int position]
			{
				get { return RateCardPeriod.Properties.BurdenRateProperty.GetDescriptor(position).GetNullableValue(this.parent); }
				set { RateCardPeriod.Properties.BurdenRateProperty.GetDescriptor(position).SetNullableValue(this.parent, value); }
			}

			#endregion

			#region Methods

			/// <summary>
			/// Does nothing when already empty; otherwise it empties the map, bumps the version and
			/// invalidates validation for the whole burden rate family.
			/// </summary>
			public void Clear()
			{
				using (var context = this.parent.OpenAccessibleScope())
				{
					if (this.parent.dataBuffer.BurdenRates.Count != 0)
					{
						this.parent.dataBuffer.BurdenRates.Clear();
						this.OnChanged();
						this.parent.ValidationManager.Invalidate(Properties.BurdenRateProperty.BaseId);
					}
				}
			}

			#endregion

			#region Auxillary Methods

			internal void OnChanged()
			{
				this.version++;
			}

			#endregion

			#region IEnumerable Implementation

			/// <summary>
			/// Lazy enumerator that opens a fresh scope for each item instead of holding one across
			/// yields. The first step captures the buffer and version; each later step throws
			/// InvalidOperationException if either has changed, for example after a rate is set
			/// between MoveNext calls. An empty map captures them and stops at once.
			/// </summary>
			public IEnumerator<KeyValuePair<int, double>> GetEnumerator()
			{
				RateCardPeriodDataBuffer targetDataBuffer = null;
				var targetVersion = -1;
				for (var index = 0;; index++)
				{
					KeyValuePair<int, double> next;

					using (var scope = this.parent.OpenAccessibleScope())
					{
						#region Preconditions

						if (index == 0)
						{
							targetDataBuffer = this.parent.dataBuffer;
							targetVersion = this.version;
						}
						else
						{
							if (targetVersion != this.version || targetDataBuffer != this.parent.dataBuffer)
								throw new InvalidOperationException(AssertionMessage.InvalidEnumerator);
						}

						#endregion

						if (index >= targetDataBuffer.BurdenRates.Count)
							break;

						// Items come out by ordinal through GetAt, so the order is the buffer
						// map's own order.
						next = targetDataBuffer.BurdenRates.GetAt(index);
					}

					// The yield sits outside the using block, so the scope is already closed while
					// the caller handles the item.
					yield return next;
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator();
			}

			#endregion
		}

		#endregion

		#region BurdenCostCollection

		/// <summary>
		/// Same design as BurdenRateCollection, applied to the cost map and the cost descriptors.
		/// </summary>
		[DebuggerDisplay("Count = {" + nameof(Count) + "}")]
		public sealed class BurdenCostCollection : IReadOnlyCollection<KeyValuePair<int, double>>
		{
			private RateCardPeriod parent;
			private int version;

			#region Contructors

			internal BurdenCostCollection(RateCardPeriod parent)
			{
				this.parent = parent;
			}

			#endregion

			#region Properties

			public RateCardPeriod Parent
			{
				get { return this.parent; }
			}

			public int Count
			{
				get
				{
					using (var context = this.parent.OpenAccessibleScope())
						return this.parent.dataBuffer.BurdenCosts.Count;
				}
			}

			public double? this[int position]
			{
				get { return RateCardPeriod.Properties.BurdenCostProperty.GetDescriptor(position).GetNullableValue(this.parent); }
				set { RateCardPeriod.Properties.BurdenCostProperty.GetDescriptor(position).SetNullableValue(this.parent, value); }
			}

			#endregion

			#region Methods

			public void Clear()
			{
				using (var context = this.parent.OpenAccessibleScope())
				{
					if (this.parent.dataBuffer.BurdenCosts.Count != 0)
					{
						this.parent.dataBuffer.BurdenCosts.Clear();
						this.OnChanged();
						this.parent.ValidationManager.Invalidate(Properties.BurdenCostProperty.BaseId);
					}
				}
			}

			#endregion

			#region Auxillary Methods

			internal void OnChanged()
			{
				this.version++;
			}

			#endregion

			#region IEnumerable Implementation

			public IEnumerator<KeyValuePair<int, double>> GetEnumerator()
			{
				RateCardPeriodDataBuffer targetDataBuffer = null;
				var targetVersion = -1;
				for (var index = 0; ; index++)
				{
					KeyValuePair<int, double> next;

					using (var scope = this.parent.OpenAccessibleScope())
					{
						#region Preconditions

						if (index == 0)
						{
							targetDataBuffer = this.parent.dataBuffer;
							targetVersion = this.version;
						}
						else
						{
							if (targetVersion != this.version || targetDataBuffer != this.parent.dataBuffer)
								throw new InvalidOperationException(AssertionMessage.InvalidEnumerator);
						}

						#endregion

						if (index >= targetDataBuffer.BurdenCosts.Count)
							break;

						next = targetDataBuffer.BurdenCosts.GetAt(index);
					}

					yield return next;
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator();
			}

			#endregion
		}

		#endregion

		#region Descriptor

		/// <summary>
		/// Ids are tried in order: direct rate, burden rate, burden cost, and anything else goes to
		/// the base descriptor.
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			public Descriptor() { }

			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.DirectRate)
					return RateCardPeriod.Properties.DirectRateProperty.GetDescriptor();

				IBOPropertyDescriptor descriptor;

				if (RateCardPeriod.Properties.BurdenRateProperty.TryGetDescriptor(propertyId, out descriptor))
					return descriptor;

				if (RateCardPeriod.Properties.BurdenCostProperty.TryGetDescriptor(propertyId, out descriptor))
					return descriptor;

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion

		#region Validation Rules

		public abstract class Rules
		{
			/// <summary>
			/// The array is empty, so GetValidationRules returns no rules specific to this entity.
			/// </summary>
			private static readonly BOValidationRule[] rules =
			{
			};

			#region Construction

			internal Rules() { }

			#endregion

			#region Methods

			internal static BOValidationRule[] GetRules() { return Rules.rules; }

			#endregion
		}

		#endregion

		#region Overrides

		/// <summary>
		/// After the base update, re-registers this period in the parent collection's identity
		/// index, which is keyed by TimeFrame.
		/// </summary>
		internal override void UpdateIndexes()
		{
			base.UpdateIndexes();

			this.parentCollection.identityIndex.Update(this);
		}

		/// <summary>
		/// A new period needs a TimeFrame as its initialization state: null throws
		/// InvalidOperationException, and any other type fails the cast.
		/// </summary>
		protected sealed override void OnInitializeNew()
		{
			base.OnInitializeNew();

			if (this.editContext.InitializationState == null)
				throw new InvalidOperationException();

			this.period = (TimeFrame) this.editContext.InitializationState;
		}

		protected sealed override void UpdateContent(RateCardPeriodData source)
		{
			// The stored period becomes a TimeFrame using the proposal's rate card timescale;
			// PushContent casts it back to DateTime.
			this.period = source.Period.ToTimeFrame(this.ParentProposal.RateCardTimescaleInternal);
			this.dataBuffer.DirectRate = source.DirectRate;
			this.UpdateBurdenRateContent(source.BurdenValues);
		}

		/// <summary>
		/// Both maps are cleared first so no entry from earlier content survives. A value whose
		/// type is Rate goes to the rate map and every other type goes to the cost map.
		/// </summary>
		private void UpdateBurdenRateContent(DataContainer<BurdenValueData> burdenValues)
		{
			this.dataBuffer.BurdenRates.Clear();
			this.dataBuffer.BurdenCosts.Clear();

			foreach (var value in burdenValues)
			{
				if (value.Type == BurdenValueType.Rate)
					this.dataBuffer.BurdenRates.Add(value.Position, value.Value);
				else
					this.dataBuffer.BurdenCosts.Add(value.Position, value.Value);
			}
		}

		protected sealed override void PushContent(RateCardPeriodData target)
		{
			target.Period = (DateTime) this.period;
			target.DirectRate = this.dataBuffer.DirectRate;
			target.BurdenValues = this.GetBurdenRateContent();
		}

		/// <summary>
		/// Flattens rates first and then costs into a list sized to their exact total; rates {0:
		/// 1.5} and costs {2: 300} give [(0, Rate, 1.5), (2, Cost, 300)].
		/// </summary>
		private DataContainer<BurdenValueData> GetBurdenRateContent()
		{
			var result = new DataContainer<BurdenValueData>(this.dataBuffer.BurdenRates.Count + this.dataBuffer.BurdenCosts.Count);

			foreach (var rate in this.dataBuffer.BurdenRates)
				result.Add(new BurdenValueData(rate.Key, BurdenValueType.Rate, rate.Value));

			foreach (var cost in this.dataBuffer.BurdenCosts)
				result.Add(new BurdenValueData(cost.Key, BurdenValueType.Cost, cost.Value));

			return result;
		}

		/// <summary>
		/// Comparing both GetValueOrDefault and HasValue makes null differ from 0.0, although both
		/// give 0 as the default value.
		/// </summary>
		private static bool DataEquals(RateCardPeriodDataBuffer x, RateCardPeriodDataBuffer y)
		{
			return x.DirectRate.GetValueOrDefault() == y.DirectRate.GetValueOrDefault()
			    && x.DirectRate.HasValue == y.DirectRate.HasValue
			    && x.BurdenRates.Equals(y.BurdenRates)
			    && x.BurdenCosts.Equals(y.BurdenCosts);
		}

		protected sealed override void UpdateModificationFlags()
		{
			// The master modification flag is set whenever the current buffer differs from the
			// original buffer kept by the edit context.
			this.editContext.SetModificationFlags(CoreDataFlags.Master, !RateCardPeriod.DataEquals(this.dataBuffer, editContext.OriginalDataBuffer));
		}

		/// <summary>
		/// A new period never counts as cleared while a proposal restore operation is active.
		/// Otherwise it is cleared only when it has no direct rate, no rates, no costs and no
		/// bases.
		/// </summary>
		protected sealed override bool ContentCleared()
		{
			if (this.IsNew() && EditClient.Current.GetService<IProposalRestoreOperation>() != null)
				return false;

			return !this.dataBuffer.DirectRate.HasValue
			    && this.dataBuffer.BurdenRates.Count == 0
			    && this.dataBuffer.BurdenCosts.Count == 0
			    && this.Bases.CoreCount == 0;
		}

		/// <summary>
		/// A change to the bases collection counts as a content change of this period; changes from
		/// other child collections go to the base class.
		/// </summary>
		protected sealed override void OnChildCollectionChanged(BusinessObjectCollection sender, CoreCollectionChangedEventArgs e)
		{
			if (sender == this.bases)
				this.ContentChanged();
			else
				base.OnChildCollectionChanged(sender, e);
		}

		protected sealed override BOValidationRule[] GetValidationRules() { return Rules.GetRules(); }

		#endregion

		#region Designtime

		#region Period

		public TimeFrame Period
		{
			get
			{
				using (this.OpenAccessibleScope())
					return this.period;
			}
		}

		#endregion

		#region DirectRate (Decimal-Property -> Public)

		public double? DirectRate
		{
			get { return Properties.DirectRateProperty.GetDescriptor().GetNullableValue(this); }
			set { Properties.DirectRateProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		#endregion

		#region BurdenRate (Decimal-Property -> Public)

		public BurdenRateCollection Rates
		{
			get
			{
				using (this.OpenAccessibleScope())
				{
					if (this.burdenRates == null)
						this.burdenRates = new BurdenRateCollection(this);

					return this.burdenRates;
				}
			}
		}

		#endregion

		#region BurdenCost (Decimal-Property -> Public)

		public BurdenCostCollection Costs
		{
			get
			{
				using (this.OpenAccessibleScope())
				{
					if (this.burdenCosts == null)
						this.burdenCosts = new BurdenCostCollection(this);

					return this.burdenCosts;
				}
			}
		}

		#endregion

		#endregion

		#region Headers

		#region Fields

		/// <summary>
		/// Kept outside the data buffer, so DataEquals ignores it. It is set by OnInitializeNew,
		/// UpdateContent and the copy path.
		/// </summary>
		internal TimeFrame period;
		private BurdenRateCollection burdenRates;
		private BurdenCostCollection burdenCosts;

		#endregion //Fields

		#endregion //Headers

		#region Handles

		internal BOKeyIndex<TimeFrame,RateCardPeriod>.Handle identityIndexHandle;

		#endregion //Handles

		#region Composition

		#region Relations

		internal RateCardPeriodBaseCollection bases;

		/// <summary>
		/// A reference to a <see cref="RateCardPeriodBaseCollection"/> used for adding, removing or iterating items of type <see cref="RateCardPeriodBase"/>, which are children of this entity.
		/// <seealso cref="VALNOTEC.ProPricer.Model.RateCardPeriodBase"/>
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public RateCardPeriodBaseCollection Bases
		{
			// Resolved through the manager on each access; the bases field is what
			// OnChildCollectionChanged compares against.
			get { return this.SubEntityManager.Base.ResolveCollection(this); }
		}

		#endregion //Relations

		#endregion //Composition

		#region ICopyable<RateCardPeriod>

		public void CopyTo(RateCardPeriod target)
		{
			this.DoCopyTo<RateCardPeriod, CopyOptions>(target, CopyOptions.Default);
		}

		public void CopyTo(RateCardPeriod target, CopyOptions options)
		{
			this.DoCopyTo<RateCardPeriod, CopyOptions>(target, options);
		}

		/// <summary>
		/// Copies nothing unless options.Content is set. The target's period is saved before the
		/// import and restored after it, so the target gets rates, costs and bases but keeps its
		/// own time frame.
		/// </summary>
		void ICopyProcessor<RateCardPeriod, CopyOptions>.CopyTo(RateCardPeriod target, CopyOptions options)
		{
			if (!options.Content)
				return;

			this.EnsureSameComponentContext(target);

			var period = target.period;

			target.ImportContent(this.ExportContent(), CoreDataFlags.None);
			target.period = period;

			RateCardPeriod.CopyBases(this, target);
		}

		/// <summary>
		/// The target's bases are deleted first, then each source base is copied into a new item.
		/// If a copy or EndEdit throws, that item's edit is cancelled and the exception is
		/// rethrown.
		/// </summary>
		private static void CopyBases(RateCardPeriod source, RateCardPeriod target)
		{
			target.Bases.DeleteAll();

			foreach (var sourceBase in source.Bases.ItemsToCopy())
			{
				var targetBase = target.Bases.AddNew();

				try
				{
					sourceBase.CopyTo(targetBase);
					targetBase.EndEdit();
				}
				catch
				{
					targetBase.CancelEdit();
					throw;
				}
			}
		}

		/// <summary>
		/// True for a non-zero direct rate or any burden cost; burden rates alone never trigger a
		/// change because Change leaves them untouched.
		/// </summary>
		bool IProposalCurrencyChangeTarget.NeedsChange()
		{
			return this.dataBuffer.DirectRate.HasValue && this.dataBuffer.DirectRate.Value != 0
			    || this.dataBuffer.BurdenCosts.Count != 0;
		}

		/// <summary>
		/// The direct rate is converted only when the parent's rate type is a cost rate, and it is
		/// rounded to the system decimals: 100 at exchange rate 1.1 with 2 decimals gives 110.00.
		/// Costs are multiplied without rounding. The buffer is written directly, so the wrappers'
		/// version counters are not bumped.
		/// </summary>
		void IProposalCurrencyChangeTarget.Change(ProposalCurrencyChangeOperation operation)
		{
			var exchangeRate = (double) operation.GetExchangeRate();

			if (this.dataBuffer.DirectRate.HasValue && this.Parent.RateType.IsCostRate())
				this.dataBuffer.DirectRate = PPMath.Round(this.dataBuffer.DirectRate.Value * exchangeRate, this.ParentWorkspace.SystemSettings.DirectRateDecimals);

			for (int i = 0; i < this.dataBuffer.BurdenCosts.Count; ++i)
				this.dataBuffer.BurdenCosts.SetValueAt(i, this.dataBuffer.BurdenCosts.GetAt(i).Value * exchangeRate);
		}

		#endregion

		#region IAlgorithmChangeHandler Implementation

		/// <summary>
		/// Burden values go out as a flat list, which AlgorithmChangeRateCard.Update may rewrite by
		/// reference. Only when it reports a change are the maps reloaded and this period
		/// registered as changed.
		/// </summary>
		void IAlgorithmChangeHandler.OnAlgorithmChanged(AlgorithmChangedContext context)
		{
			var burdenValues = this.GetBurdenRateContent();
			if (AlgorithmChangeRateCard.Update(ref burdenValues, context.Info))
			{
				this.UpdateBurdenRateContent(burdenValues);
				context.AddChangedObject(this);
			}
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// Bumps the version only if the wrapper exists; without a wrapper no enumerator over it
		/// can be open.
		/// </summary>
		private void OnBurdenRatesChanged()
		{
			if (this.burdenRates != null)
				this.burdenRates.OnChanged();
		}

		private void OnBurdenCostsChanged()
		{
			if (this.burdenCosts != null)
				this.burdenCosts.OnChanged();
		}

		#endregion
	}
}
