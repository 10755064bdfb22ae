/*
 * Holds one entry of a proposal's rate card: a library resource with an optional burden pool, a
 * weight, an optional direct rate, and burden rates and burden costs keyed by position. All values
 * live in a data buffer. UpdateContent fills it from a data transfer object by resolving ids
 * against the proposal library, and PushContent writes it back with rates and costs merged into
 * one list tagged by type. Public properties read and write the buffer through shared descriptors
 * nested under Properties, and the Descriptor class maps property ids, including indexed burden
 * ids, to those descriptors. A position holds a rate or a cost but not both. The lazily created
 * Rates and Costs views keep version counters that the descriptors bump, and their enumerators
 * throw if the version or the buffer changes during enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model {

	/// <summary>
	/// Neither single objects nor collections of this type are lockable. Uniqueness of Resource
	/// within the parent collection is enforced by the unique key rule together with
	/// ValidateUniqueKeyRule.
	/// </summary>
	[BODescriptorType(typeof(Descriptor))]
	[BMObjectIsLockable(false)]
	[BMCollectionIsLockable(false)]
	public sealed class RateCardPeriodBase :
		BusinessEntity<RateCardPeriod, RateCardPeriodBaseCollection, RateCardPeriodBase, RateCardPeriodBaseData, RateCardPeriodBaseDataBuffer, BOEditContext<RateCardPeriodBaseDataBuffer>>.BMObject,
		ICopyProcessor<RateCardPeriodBase, CopyOptions>, ICopyable<RateCardPeriodBase>, IProposalCurrencyChangeTarget, ILibraryReferenceContainer, IAlgorithmChangeHandler {

		#region Construction

		/// <summary>
		/// The constructor is private, so code outside this class cannot create instances with new.
		/// </summary>
		private RateCardPeriodBase() {
		}

		#endregion

		#region State

		/// <summary>
		/// These views stay null until Rates or Costs is first read. Until then,
		/// OnBurdenRatesChanged and OnBurdenCostsChanged have no version counter to bump.
		/// </summary>
		private BurdenRateCollection burdenRates;
		private BurdenCostCollection burdenCosts;

		internal BOKeyIndex<RateCardPeriodBaseDataBuffer, RateCardPeriodBase>.Handle identityIndexHandle;

		#endregion



		/// <summary>
		/// Reads the Manager of the owning collection, so parentCollection must already be set.
		/// </summary>
		internal RateCardPeriodBaseManager SubEntityManager {
			get { return parentCollection.Manager; }
		}



		#region Overriden BusinessObject members

		/// <summary>
		/// Refreshes the parent collection's indexes first, so the lookup sees current buffer
		/// values rather than stale ones. FindAll may return this object among the matches, and
		/// ReferenceEquals skips it. For example, when two periods name the same resource, each
		/// finds the other, sets the error info and returns false.
		/// </summary>
		internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo) {
			EditManager.UpdateIndexes(parentCollection);

			foreach (var other in parentCollection.identityIndex.FindAll(dataBuffer)) {
				if (!ReferenceEquals(other, this)) {
					sender.SetErrorInfo(this, ref errorInfo);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Base indexes are updated first, then this object's entry in the parent's identity index,
		/// so uniqueness lookups see its current key.
		/// </summary>
		internal override void UpdateIndexes() {
			base.UpdateIndexes();

			parentCollection.identityIndex.Update(this);
		}

		protected override string GetComponentTitle() {
			return Resource.GetNameOrDefault();
		}

		/// <summary>
		/// A new period starts with a weight of 1, so the required Weight rule is met from the
		/// start.
		/// </summary>
		protected override void OnInitializeNew() {
			base.OnInitializeNew();

			dataBuffer.Weight = 1;
		}

		/// <summary>
		/// Ids are resolved against the proposal library. A null BurdenPoolId leaves no explicit
		/// pool, and ActualBurdenPool then falls back to the resource's pool in the direct rate
		/// table.
		/// </summary>
		protected override void UpdateContent(RateCardPeriodBaseData source) {
			dataBuffer.Resource = ParentProposal.Library.Resources.Resolve(source.ResourceId);
			dataBuffer.BurdenPool = (source.BurdenPoolId != null) ? ParentProposal.Library.BurdenPools.Resolve(source.BurdenPoolId.Value) : null;
			dataBuffer.Weight = source.Weight;
			dataBuffer.DirectRate = source.DirectRate;
			UpdateBurdenRateContent(source.BurdenValues);
		}

		/// <summary>
		/// Both maps are replaced entirely from the flat list. Entries of type Rate go to the
		/// rates, and every other type goes to the costs. For example, [(0, Rate, 0.15), (2, Cost,
		/// 40)] gives rates {0: 0.15} and costs {2: 40}.
		/// </summary>
		private void UpdateBurdenRateContent(DataContainer<BurdenValueData> burdenValues) {
			dataBuffer.BurdenRates.Clear();
			dataBuffer.BurdenCosts.Clear();

			foreach (var value in burdenValues) {
				if (value.Type == BurdenValueType.Rate)
					dataBuffer.BurdenRates.Add(value.Position, value.Value);
				else
					dataBuffer.BurdenCosts.Add(value.Position, value.Value);
			}
		}

		/// <summary>
		/// Resource.Id is read without a null check, so this relies on a resource being set, as the
		/// required Resource rule demands. BurdenPoolId is written only when an explicit pool
		/// exists.
		/// </summary>
		protected override void PushContent(RateCardPeriodBaseData target) {
			target.ResourceId = dataBuffer.Resource.Id;
			if (dataBuffer.BurdenPool != null)
				target.BurdenPoolId = dataBuffer.BurdenPool.Id;
			target.Weight = dataBuffer.Weight;
			target.DirectRate = dataBuffer.DirectRate;
			target.BurdenValues = GetBurdenRateContent();
		}

		/// <summary>
		/// The list is the inverse of UpdateBurdenRateContent. It is sized to the total count and
		/// filled with all rates first, then all costs, each in map order and tagged with its type.
		/// </summary>
		private DataContainer<BurdenValueData> GetBurdenRateContent() {
			var values = new DataContainer<BurdenValueData>(dataBuffer.BurdenRates.Count + dataBuffer.BurdenCosts.Count);

			foreach (var v in dataBuffer.BurdenRates)
				values.Add(new BurdenValueData(v.Key, BurdenValueType.Rate, v.Value));

			foreach (var v in dataBuffer.BurdenCosts)
				values.Add(new BurdenValueData(v.Key, BurdenValueType.Cost, v.Value));

			return values;
		}

		/// <summary>
		/// Library objects are compared by reference, while numbers and the two maps are compared
		/// by value. UpdateModificationFlags uses the result to decide the Master flag.
		/// </summary>
		private static bool MasterDataEquals(RateCardPeriodBaseDataBuffer x, RateCardPeriodBaseDataBuffer y) {
			return
				ReferenceEquals(x.Resource, y.Resource) &&
				ReferenceEquals(x.BurdenPool, y.BurdenPool) &&
				x.Weight == y.Weight &&
				x.DirectRate == y.DirectRate &&
				x.BurdenRates.Equals(y.BurdenRates) &&
				x.BurdenCosts.Equals(y.BurdenCosts);
		}

		/// <summary>
		/// The Master flag is set whenever the buffer differs from the one captured when editing
		/// began. Changing the weight from 1 to 2 sets it, and changing it back to 1 clears it
		/// again.
		/// </summary>
		protected override void UpdateModificationFlags() {
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
		}

		/// <summary>
		/// Returns one static rule array that every instance shares.
		/// </summary>
		protected override BOValidationRule[] GetValidationRules() {
			return Rules.GetRules();
		}

		#endregion



		#region Properties

		public Resource Resource {
			get { return Properties.ResourceProperty.GetDescriptor().GetValue(this); }
			set { Properties.ResourceProperty.GetDescriptor().SetValue(this, value); }
		}

		public BurdenPool BurdenPool {
			get { return Properties.BurdenPoolProperty.GetDescriptor().GetValue(this); }
			set { Properties.BurdenPoolProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Gives the pool that takes effect: the explicit pool if one is set, otherwise the
		/// resource's pool from the direct rate table, or null when there is no resource.
		/// </summary>
		public BurdenPool ActualBurdenPool {
			get { return Properties.BurdenPoolProperty.GetDescriptor().GetActualPropertyValue(this).Value; }
		}

		public double Weight {
			get { return Properties.WeightProperty.GetDescriptor().GetValue(this); }
			set { Properties.WeightProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Null means no direct rate. The descriptor converts between null and an empty property
		/// value.
		/// </summary>
		public Nullable<double> DirectRate {
			get { return Properties.DirectRateProperty.GetDescriptor().GetNullableValue(this); }
			set { Properties.DirectRateProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		/// <summary>
		/// The view is created once, inside a synchronization scope, so later calls return the same
		/// instance, whose version counter tracks changes.
		/// </summary>
		public BurdenRateCollection Rates {
			get {
				using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope()) {
					EnsureIsAccessible();

					if (burdenRates == null)
						burdenRates = new BurdenRateCollection(this);

					return burdenRates;
				}
			}
		}

		public BurdenCostCollection Costs {
			get {
				using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope()) {
					EnsureIsAccessible();

					if (burdenCosts == null)
						burdenCosts = new BurdenCostCollection(this);

					return burdenCosts;
				}
			}
		}

		#endregion



		/// <summary>
		/// Defers to the proposal's price manager inside an accessible scope.
		/// </summary>
		public CardRateInfo GetRateInfo() {
			using (Workspace.SynchronizationScope scope = OpenAccessibleScope()) {

				return ParentProposal.PriceManager.GetRateInfo(this);
			}
		}

		#region ICopyable<RateCardPeriodBase> Members

		public void CopyTo(RateCardPeriodBase target) {
			this.DoCopyTo(target, CopyOptions.Default);
		}

		public void CopyTo(RateCardPeriodBase target, CopyOptions options) {
			this.DoCopyTo(target, options);
		}

		#endregion

		#region ICopyProcessor<RateCardPeriodBase,CopyOptions>

		/// <summary>
		/// Only the Content option has an effect here. The target must share this object's
		/// component context, and the exported content is imported with no modification flags.
		/// </summary>
		void ICopyProcessor<RateCardPeriodBase, CopyOptions>.CopyTo(RateCardPeriodBase target, CopyOptions options) {
			if (options.Content) {
				this.EnsureSameComponentContext(target);

				target.ImportContent(ExportContent(), CoreDataFlags.None);
			}
		}

		#endregion

		#region IProposalCurrencyChangeTarget

		/// <summary>
		/// A change is needed only for a nonzero direct rate or at least one burden cost. Burden
		/// rates are left out of this test and of Change.
		/// </summary>
		bool IProposalCurrencyChangeTarget.NeedsChange() {
			return (dataBuffer.DirectRate != null && dataBuffer.DirectRate.Value != 0) || dataBuffer.BurdenCosts.Count != 0;
		}

		/// <summary>
		/// The direct rate is rounded to the system's DirectRateDecimals, while costs are
		/// multiplied without rounding. For example, a rate of 50 with an exchange rate of 1.1 and
		/// 2 decimals gives 55.000000000000007, which rounds to 55.
		/// </summary>
		void IProposalCurrencyChangeTarget.Change(ProposalCurrencyChangeOperation operation) {
			var exchangeRate = operation.GetExchangeRate();

			if (dataBuffer.DirectRate != null)
				dataBuffer.DirectRate = PPMath.Round(dataBuffer.DirectRate.Value * exchangeRate, ParentWorkspace.SystemSettings.DirectRateDecimals);

			// Iterating by index with SetValueAt keeps each position key and replaces only its
			// amount.
			for (int i = 0; i < dataBuffer.BurdenCosts.Count; i++)
				dataBuffer.BurdenCosts.SetValueAt(i, dataBuffer.BurdenCosts.GetAt(i).Value * exchangeRate);
		}

		#endregion

		#region ILibraryReferenceContainer

		/// <summary>
		/// Passes both library references held in the buffer to the resolver.
		/// </summary>
		void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver) {
			resolver.Resolve(dataBuffer.Resource);
			resolver.Resolve(dataBuffer.BurdenPool);
		}

		#endregion

		#region IAlgorithmChangeHandler

		/// <summary>
		/// Burden values go through the flat list so AlgorithmChangeRateCard can rework their
		/// positions. The buffer is rebuilt, and this object is reported as changed, only when
		/// Update returns true.
		/// </summary>
		void IAlgorithmChangeHandler.OnAlgorithmChanged(AlgorithmChangedContext context) {
			var burdenValues = GetBurdenRateContent();

			if (AlgorithmChangeRateCard.Update(ref burdenValues, context.Info)) {
				UpdateBurdenRateContent(burdenValues);
				context.AddChangedObject(this);
			}
		}

		#endregion

		/// <summary>
		/// The version is bumped only when a view exists. Without one, no enumerator can be running
		/// against it.
		/// </summary>
		private void OnBurdenRatesChanged() {
			if (burdenRates != null)
				burdenRates.OnChanged();
		}

		private void OnBurdenCostsChanged() {
			if (burdenCosts != null)
				burdenCosts.OnChanged();
		}


		/// <summary>
		/// Known ids map to the shared descriptors. Burden rate and burden cost ids map to a new
		/// descriptor per indexed call. Any other id falls back to the base class.
		/// </summary>
		private sealed class Descriptor : BODescriptor {
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId) {
				if (propertyId == PropertyIds.Resource)
					return Properties.ResourceProperty.GetDescriptor();

				if (propertyId == PropertyIds.BurdenPool)
					return Properties.BurdenPoolProperty.GetDescriptor();

				if (propertyId == PropertyIds.Weight)
					return Properties.WeightProperty.GetDescriptor();

				if (propertyId == PropertyIds.DirectRate)
					return Properties.DirectRateProperty.GetDescriptor();

				IBOPropertyDescriptor descriptor;
				if (Properties.BurdenRateProperty.TryGetDescriptor(propertyId, out descriptor))
					return descriptor;

				if (Properties.BurdenCostProperty.TryGetDescriptor(propertyId, out descriptor))
					return descriptor;

				return base.GetPropertyDescriptor(propertyId);
			}
		}


		/// <summary>
		/// The internal constructor on an abstract class means no instance is ever made, and the
		/// class cannot be derived outside this assembly. It only holds the static rule array.
		/// </summary>
		public abstract class Rules {
			internal Rules() {
			}

			internal static BOValidationRule[] GetRules() {
				return rules;
			}

			/// <summary>
			/// Built once per type. Resource and Weight are required, Resource must be unique in
			/// the parent collection, and proposal rules check the resource and the burden pool.
			/// </summary>
			private static readonly BOValidationRule[] rules = {
				new BORequiredPropertyRule(Properties.ResourceProperty.GetDescriptor()),
				new BORequiredPropertyRule(Properties.WeightProperty.GetDescriptor()),
				new BOUniqueKeyRule<Resource>((IBOPropertyDescriptor<Resource>)Properties.ResourceProperty.GetDescriptor()),
				new BOProposalResourceRule(Properties.ResourceProperty.GetDescriptor(), null, false),
				new BOProposalBurdenPoolRule(Properties.BurdenPoolProperty.GetDescriptor()),
			};
		}


		public abstract class Properties : BusinessObject.Properties {
			protected Properties() {
			}


			/// <summary>
			/// A single shared descriptor per type, reached through GetDescriptor, reads and writes
			/// the buffer's Resource.
			/// </summary>
			public sealed class ResourceProperty : BOProposalResourcePropertyDescriptor<RateCardPeriodBase> {
				public static ResourceProperty GetDescriptor() {
					return sharedDescriptor;
				}

				private ResourceProperty()
					: base(PropertyIds.Resource) {
				}

				protected override BOPropertyValue<Resource> CoreGetValue(RateCardPeriodBase component) {
					return component.dataBuffer.Resource;
				}

				protected override void CoreSetValue(RateCardPeriodBase component, BOPropertyValue<Resource> value) {
					component.dataBuffer.Resource = value.Value;
				}

				private static readonly ResourceProperty sharedDescriptor = new ResourceProperty();

				#region BOBaseResourcePropertyDescriptor overrides

				/// <summary>
				/// Periods skip the rate currency check and have no rate band, so both overrides
				/// return fixed values.
				/// </summary>
				protected override bool ValidateRateCurrency {
					get { return false; }
				}

				protected override RateBand GetRateBandValue(RateCardPeriodBase component) {
					return null;
				}

				/// <summary>
				/// After the base checks, the resource's element is looked up in the proposal's
				/// direct rate table. Any element whose rate type is not Hours is rejected with
				/// Resource_OnlyHoursAllowed.
				/// </summary>
				protected override void EnsureValidValue(RateCardPeriodBase component, BOPropertyValue<Resource> value) {
					base.EnsureValidValue(component, value);

					var rateTableElement = Optional.Value(component.ParentProposal.DirectRateTable.Elements.Find(value.Value));

					if (((IRateTypeProvider)rateTableElement).RateType != RateType.Hours)
						throw BOPropertyExceptions.InvalidValue(component, this, value, BOPropertyExceptionMessage.Resource_OnlyHoursAllowed, false);
				}

				#endregion
			}


			public sealed class BurdenPoolProperty : BOProposalBurdenPoolPropertyDescriptor<RateCardPeriodBase> {
				public static BurdenPoolProperty GetDescriptor() {
					return sharedDescriptor;
				}

				private BurdenPoolProperty()
					: base(PropertyIds.BurdenPool) {
				}

				/// <summary>
				/// Read-only status is decided per component. The per-component override blocks a
				/// pool until a resource is set, because the default pool depends on the resource.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
					return BOPropertyAttribute.Dynamic(true);
				}

				protected override bool CoreIsReadOnly(RateCardPeriodBase component) {
					return component.dataBuffer.Resource == null;
				}

				protected override BOPropertyValue<BurdenPool> CoreGetValue(RateCardPeriodBase component) {
					return component.dataBuffer.BurdenPool;
				}

				protected override void CoreSetValue(RateCardPeriodBase component, BOPropertyValue<BurdenPool> value) {
					component.dataBuffer.BurdenPool = value.Value;
				}

				protected override bool CoreSupportsActualValue() {
					return true;
				}

				/// <summary>
				/// An explicit pool wins. Otherwise the default derived from the resource is used.
				/// </summary>
				protected override BOPropertyValue<BurdenPool> CoreGetActualValue(RateCardPeriodBase component) {
					return component.dataBuffer.BurdenPool ?? GetDefaultBurdenPool(component);
				}

				/// <summary>
				/// Returns null when there is no resource. Otherwise it reads the burden pool from
				/// the resource's element in the direct rate table.
				/// </summary>
				private static BurdenPool GetDefaultBurdenPool(RateCardPeriodBase component) {
					var resource = component.dataBuffer.Resource;

					if (resource == null)
						return null;

					return ((IEditableBurdenPoolProvider)Optional.Value(component.ParentProposal.DirectRateTable.Elements.Find(resource))).BurdenPool;
				}

				private static readonly BurdenPoolProperty sharedDescriptor = new BurdenPoolProperty();
			}


			/// <summary>
			/// Weight is a factor value stored directly in the buffer.
			/// </summary>
			public sealed class WeightProperty : BOFactorPropertyDescriptor<RateCardPeriodBase> {
				public static WeightProperty GetDescriptor() {
					return sharedDescriptor;
				}

				private WeightProperty()
					: base(PropertyIds.Weight) {
				}

				protected override BOPropertyValue<double> CoreGetValue(RateCardPeriodBase component) {
					return component.dataBuffer.Weight;
				}

				protected override void CoreSetValue(RateCardPeriodBase component, BOPropertyValue<double> value) {
					component.dataBuffer.Weight = value.Value;
				}

				private static readonly WeightProperty sharedDescriptor = new WeightProperty();
			}


			public sealed class DirectRateProperty : BODecimalPropertyDescriptor<RateCardPeriodBase> {
				public static DirectRateProperty GetDescriptor() {
					return sharedDescriptor;
				}

				private DirectRateProperty()
					: base(PropertyIds.DirectRate) {
				}

				/// <summary>
				/// Precision comes from the same DirectRateDecimals setting that the currency
				/// change uses for rounding.
				/// </summary>
				protected override int? CoreGetPrecision(IComponentContext context) {
					return context.Workspace.SystemSettings.DirectRateDecimals;
				}

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
					return BOPropertyAttribute.Dynamic(true);
				}

				protected override bool CoreIsReadOnly(RateCardPeriodBase component) {
					return false;
				}

				/// <summary>
				/// The nullable stored value is converted to and from the property's empty value.
				/// </summary>
				protected override BOPropertyValue<double> CoreGetValue(RateCardPeriodBase component) {
					return BOPropertyValue.ToPropertyValue(component.dataBuffer.DirectRate);
				}

				protected override void CoreSetValue(RateCardPeriodBase component, BOPropertyValue<double> value) {
					component.dataBuffer.DirectRate = BOPropertyValue.ToNullable(value);
				}

				private static readonly DirectRateProperty sharedDescriptor = new DirectRateProperty();
			}


			/// <summary>
			/// The unindexed base id has one shared descriptor that carries no value, since
			/// CoreSupportsValue is false for it. Indexed descriptors are built fresh for each
			/// request.
			/// </summary>
			public sealed class BurdenRateProperty : BODecimalPropertyDescriptor<RateCardPeriodBase> {
				internal static readonly BOCorePropertyId BaseId = PropertyIds.BurdenRate;

				public static BurdenRateProperty GetDescriptor() {
					return sharedDescriptor;
				}

				/// <summary>
				/// Returns a new instance on every call. The constructor throws
				/// IndexOutOfRangeException for positions outside 0 to 32766.
				/// </summary>
				public static BurdenRateProperty GetDescriptor(int position) {
					return new BurdenRateProperty(BaseId.Indexed(position));
				}

				/// <summary>
				/// Claims only ids whose base is the burden rate id. Without an index it returns
				/// the shared descriptor. With an int index it builds a new descriptor, which can
				/// still throw on range. Anything else returns false.
				/// </summary>
				internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value) {
					if (propertyId.Base == BaseId) {
						if (!propertyId.HasIndex) {
							value = GetDescriptor();
							return true;
						}

						if (propertyId.HasIndexOfType<int>()) {
							value = new BurdenRateProperty(propertyId);
							return true;
						}
					}

					value = null;
					return false;
				}

				private BurdenRateProperty(BOPropertyId id)
					: base(id) {
					// A null position, meaning the unindexed base id, is allowed. Positions -1 and
					// 32767 both throw.
					int? p = Position;
					if (p != null && (p < 0 || p >= 32767))
						throw new IndexOutOfRangeException();
				}

				public int? Position {
					get { return Id.HasIndex ? Id.GetIndexOfType<int>() : (int?)null; }
				}

				protected sealed override bool CoreSupportsValue() {
					return Id.HasIndex;
				}

				/// <summary>
				/// An indexed rate is undefined when there is no algorithm, when the position lies
				/// outside BurdenCostElements, or when that element's type does not support a rate.
				/// With three elements, position 3 is undefined.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) {
					if (!Id.HasIndex)
						return false;

					var algorithm = context.Proposal.Algorithm;

					if (algorithm == null)
						return true;

					var position = Position.Value;

					if (position < 0 || position >= algorithm.BurdenCostElements.Count)
						return true;

					return !algorithm.BurdenCostElements[position].Type.SupportsRate();
				}

				/// <summary>
				/// Burden rates always carry 6 decimals, regardless of system settings.
				/// </summary>
				protected override int? CoreGetPrecision(IComponentContext context) {
					return 6;
				}

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
					return BOPropertyAttribute.Dynamic(true);
				}

				protected override bool CoreIsReadOnly(RateCardPeriodBase component) {
					return false;
				}

				/// <summary>
				/// A position with no stored rate reads as the empty value, not as zero.
				/// </summary>
				protected override BOPropertyValue<double> CoreGetValue(RateCardPeriodBase component) {
					double value;
					return component.dataBuffer.BurdenRates.TryGetValue(Position.Value, out value) ? value : EmptyValue;
				}

				/// <summary>
				/// Setting a value removes any cost at the same position, which keeps rate and cost
				/// exclusive per position. The cost view is bumped only if a cost was actually
				/// removed. For example, with a cost of 40 at position 2, setting a rate of 0.1 at
				/// position 2 drops that cost.
				/// </summary>
				protected override void CoreSetValue(RateCardPeriodBase component, BOPropertyValue<double> value) {
					var position = Position.Value;

					if (value.IsEmpty) {
						component.dataBuffer.BurdenRates.Remove(position);
					}
					else {
						component.dataBuffer.BurdenRates[position] = value.Value;

						if (component.dataBuffer.BurdenCosts.Remove(position))
							component.OnBurdenCostsChanged();
					}

					// The rate view is bumped in both branches, even when an empty value removed
					// nothing.
					component.OnBurdenRatesChanged();
				}

				private static readonly BurdenRateProperty sharedDescriptor = new BurdenRateProperty(BaseId);
			}


			/// <summary>
			/// Mirrors BurdenRateProperty for costs, except for the undefined, read-only and
			/// precision rules.
			/// </summary>
			public sealed class BurdenCostProperty : BODecimalPropertyDescriptor<RateCardPeriodBase> {
				internal static readonly BOCorePropertyId BaseId = PropertyIds.BurdenCost;

				public static BurdenCostProperty GetDescriptor() {
					return sharedDescriptor;
				}

				public static BurdenCostProperty GetDescriptor(int position) {
					return new BurdenCostProperty(BaseId.Indexed(position));
				}

				internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value) {
					if (propertyId.Base == BaseId) {
						if (!propertyId.HasIndex) {
							value = GetDescriptor();
							return true;
						}

						if (propertyId.HasIndexOfType<int>()) {
							value = new BurdenCostProperty(propertyId);
							return true;
						}
					}

					value = null;
					return false;
				}

				private BurdenCostProperty(BOPropertyId id)
					: base(id) {
					int? p = Position;
					if (p != null && (p < 0 || p >= 32767))
						throw new IndexOutOfRangeException();
				}

				public int? Position {
					get { return Id.HasIndex ? Id.GetIndexOfType<int>() : (int?)null; }
				}

				protected sealed override bool CoreSupportsValue() {
					return Id.HasIndex;
				}

				/// <summary>
				/// Unlike rates, a cost is undefined only when there is no algorithm or the
				/// position is out of range. The element type is not checked.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) {
					if (!Id.HasIndex)
						return false;

					var algorithm = context.Proposal.Algorithm;

					if (algorithm == null)
						return true;

					var position = Position.Value;

					return position < 0 || position >= algorithm.BurdenCostElements.Count;
				}

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
					// The cost is read-only when the element type does not support actual values.
					// Without an index, an algorithm or a position in range, it is read-only.
					var algorithm = context.Proposal.Algorithm;

					if (!Id.HasIndex || algorithm == null || Position.Value < 0 || Position.Value >= algorithm.BurdenCostElements.Count)
						return BOPropertyAttribute.Create(true, true);

					return BOPropertyAttribute.Create(true, !algorithm.BurdenCostElements[Position.Value].Type.SupportsActual());
				}

				protected override bool CoreIsReadOnly(RateCardPeriodBase component) {
					return false;
				}

				protected override BOPropertyValue<double> CoreGetValue(RateCardPeriodBase component) {
					double value;
					return component.dataBuffer.BurdenCosts.TryGetValue(Position.Value, out value) ? value : EmptyValue;
				}

				protected override void CoreSetValue(RateCardPeriodBase component, BOPropertyValue<double> value) {
					var position = Position.Value;

					// An empty value removes the cost. Setting a value drops any rate at that
					// position and bumps the rate view only if a rate was removed.
					if (value.IsEmpty) {
						component.dataBuffer.BurdenCosts.Remove(position);
					}
					else {
						component.dataBuffer.BurdenCosts[position] = value.Value;

						if (component.dataBuffer.BurdenRates.Remove(position))
							component.OnBurdenRatesChanged();
					}

					component.OnBurdenCostsChanged();
				}

				private static readonly BurdenCostProperty sharedDescriptor = new BurdenCostProperty(BaseId);
			}
		}


		/// <summary>
		/// A read-only enumeration of position and rate pairs. Writes go through the indexer, so
		/// they pass through the property descriptors.
		/// </summary>
		[System.Diagnostics.DebuggerDisplay("Count = {Count}")]
		public sealed class BurdenRateCollection : IReadOnlyCollection<KeyValuePair<int, double>> {
			private RateCardPeriodBase parent;
			/// <summary>
			/// Bumped by OnChanged after every change made through descriptors or Clear.
			/// Enumerators compare it with the value they captured.
			/// </summary>
			private int version;

			internal BurdenRateCollection(RateCardPeriodBase parent) {
				this.parent = parent;
			}

			public RateCardPeriodBase Parent {
				get { return parent; }
			}

			public int Count {
				get {
					using (Workspace.SynchronizationScope scope = parent.OpenAccessibleScope()) {
						return parent.dataBuffer.BurdenRates.Count;
					}
				}
			}

			/// <summary>
			/// Each access builds a new indexed descriptor. A position outside 0 to 32766 throws
			/// IndexOutOfRangeException.
			/// </summary>
			public double? this[int position] {
				get {
					return Properties.BurdenRateProperty.GetDescriptor(position).GetNullableValue(parent);
				}
				set {
					Properties.BurdenRateProperty.GetDescriptor(position).SetNullableValue(parent, value);
				}
			}

			/// <summary>
			/// Does nothing when already empty. Otherwise it clears the buffer directly, bumps the
			/// version and invalidates validation for the burden rate base id.
			/// </summary>
			public void Clear() {
				using (Workspace.SynchronizationScope scope = parent.OpenAccessibleScope()) {
					if (parent.dataBuffer.BurdenRates.Count == 0)
						return;

					parent.dataBuffer.BurdenRates.Clear();
					OnChanged();

					parent.ValidationManager.Invalidate(Properties.BurdenRateProperty.BaseId);
				}
			}

			internal void OnChanged() {
				version++;
			}

			/// <summary>
			/// Each step opens its own scope, so no scope is held across a yield. The first step
			/// captures the buffer and version, and later steps throw if either has changed. For
			/// example, setting a rate through the indexer after the first item makes the next
			/// MoveNext throw.
			/// </summary>
			public IEnumerator<KeyValuePair<int, double>> GetEnumerator() {
				RateCardPeriodBaseDataBuffer targetDataBuffer = null;
				int targetVersion = -1;
				int index = 0;

				for (;;) {
					KeyValuePair<int, double> value;

					using (Workspace.SynchronizationScope scope = parent.OpenAccessibleScope()) {
						if (index == 0) {
							targetDataBuffer = parent.dataBuffer;
							targetVersion = version;
						}
						else if (targetVersion != version || !ReferenceEquals(targetDataBuffer, parent.dataBuffer))
							throw new InvalidOperationException(AssertionMessage.InvalidEnumerator);

						if (index >= targetDataBuffer.BurdenRates.Count)
							yield break;

						value = targetDataBuffer.BurdenRates.GetAt(index);
					}

					// The value is yielded after the scope has closed, so the caller's code runs
					// without that scope held.
					yield return value;

					index++;
				}
			}

			IEnumerator IEnumerable.GetEnumerator() {
				return GetEnumerator();
			}
		}


		/// <summary>
		/// Mirrors BurdenRateCollection over the buffer's burden costs, with its own version
		/// counter bumped by OnBurdenCostsChanged.
		/// </summary>
		[System.Diagnostics.DebuggerDisplay("Count = {Count}")]
		public sealed class BurdenCostCollection : IReadOnlyCollection<KeyValuePair<int, double>> {
			private RateCardPeriodBase parent;
			private int version;

			internal BurdenCostCollection(RateCardPeriodBase parent) {
				this.parent = parent;
			}

			public RateCardPeriodBase Parent {
				get { return parent; }
			}

			public int Count {
				get {
					using (Workspace.SynchronizationScope scope = parent.OpenAccessibleScope()) {
						return parent.dataBuffer.BurdenCosts.Count;
					}
				}
			}

			public double? this[int position] {
				get {
					return Properties.BurdenCostProperty.GetDescriptor(position).GetNullableValue(parent);
				}
				set {
					Properties.BurdenCostProperty.GetDescriptor(position).SetNullableValue(parent, value);
				}
			}

			/// <summary>
			/// Does nothing when no costs exist. Otherwise it clears, bumps the version and
			/// invalidates validation for the burden cost base id.
			/// </summary>
			public void Clear() {
				using (Workspace.SynchronizationScope scope = parent.OpenAccessibleScope()) {
					if (parent.dataBuffer.BurdenCosts.Count == 0)
						return;

					parent.dataBuffer.BurdenCosts.Clear();
					OnChanged();

					parent.ValidationManager.Invalidate(Properties.BurdenCostProperty.BaseId);
				}
			}

			internal void OnChanged() {
				version++;
			}

			/// <summary>
			/// Uses the same capture-then-check scheme as the rate enumerator, but against the cost
			/// map and this view's version.
			/// </summary>
			public IEnumerator<KeyValuePair<int, double>> GetEnumerator() {
				RateCardPeriodBaseDataBuffer targetDataBuffer = null;
				int targetVersion = -1;
				int index = 0;

				for (;;) {
					KeyValuePair<int, double> value;

					using (Workspace.SynchronizationScope scope = parent.OpenAccessibleScope()) {
						if (index == 0) {
							targetDataBuffer = parent.dataBuffer;
							targetVersion = version;
						}
						else if (targetVersion != version || !ReferenceEquals(targetDataBuffer, parent.dataBuffer))
							throw new InvalidOperationException(AssertionMessage.InvalidEnumerator);

						if (index >= targetDataBuffer.BurdenCosts.Count)
							yield break;

						value = targetDataBuffer.BurdenCosts.GetAt(index);
					}

					yield return value;

					index++;
				}
			}

			IEnumerator IEnumerable.GetEnumerator() {
				return GetEnumerator();
			}
		}
	}
}
