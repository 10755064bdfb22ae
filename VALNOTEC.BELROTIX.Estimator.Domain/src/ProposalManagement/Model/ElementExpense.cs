/*
 * An immutable value object for one expense within a destination element. It holds up to three
 * rate sets, each paired with its own override flag, plus an optional resource and field values
 * keyed by definition id. The constructor replaces a missing resource with ResourceInfo.Empty and
 * a missing field list with none. Update rebuilds the object with the same expense id, and
 * GetSnapshot flattens everything into a TravelElementExpenseSnapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using SharedKernel = VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ElementExpense : SharedKernel.ValueObjects.ValueObject<ElementExpense>
    {
        /// <summary>
        /// This is the identity used as the key in DestinationElement's expense dictionary.
        /// </summary>
        private EntityId expense;
        /// <summary>
        /// The three rate slots line up by position with the three override flags and with
        /// RateInfo, RateInfo2 and RateInfo3 in the snapshot.
        /// </summary>
        private RateInfo ratesInfo;
        private RateInfo ratesInfo2;
        private RateInfo ratesInfo3;
        private bool isDefaultRateOverride;
        private bool isDefaultRate2Override;
        private bool isDefaultRate3Override;
        private ResourceInfo resource;
        private IDictionary<EntityId, ResourceFieldInfo> resourceFields;

        /// <summary>
        /// Only the first override flag must be passed; the second and third default to false, and
        /// the resource and fields default to absent.
        /// </summary>
        public ElementExpense(EntityId expense, RateInfo ratesInfo, RateInfo ratesInfo2, RateInfo ratesInfo3, bool isDefaultRateOverride,
            bool isDefaultRate2Override = false, bool isDefaultRate3Override = false, ResourceInfo resource = null, IEnumerable<ResourceFieldInfo> resourceFields=null)
        {
            // Only the expense id is required; the rates may be null, and a missing rate set
            // gives an empty snapshot.
            this.expense = expense ?? throw new ArgumentNullException(nameof(expense));
            this.isDefaultRateOverride = isDefaultRateOverride;
            this.isDefaultRate2Override = isDefaultRate2Override;
            this.isDefaultRate3Override = isDefaultRate3Override;
            // Substituting ResourceInfo.Empty lets GetResourceSnapshot read resource.Id and
            // resource.Conflicted without a null check.
            this.resource = resource ?? ResourceInfo.Empty;
            resourceFields = resourceFields ?? Enumerable.Empty<ResourceFieldInfo>();
            // Duplicate field definitions make ToDictionary throw ArgumentException.
            this.resourceFields = resourceFields.ToDictionary(k => k.Definition);
            this.ratesInfo = ratesInfo;
            this.ratesInfo2 = ratesInfo2;
            this.ratesInfo3 = ratesInfo3;
        }

        #region Properties
        public EntityId Expense => expense;
        public RateInfo RatesInfo => ratesInfo;
        public bool IsDefaultRateOverride => isDefaultRateOverride;

        public RateInfo RatesInfo2 => ratesInfo2;
        public bool IsDefaultRate2Override => isDefaultRate2Override;
        public RateInfo RatesInfo3 => ratesInfo3;
        public bool IsDefaultRate3Override => isDefaultRate3Override;
        public ResourceInfo Resource => resource;
        #endregion
        public IEnumerable<ResourceFieldInfo> GetResourceFieldInfoList()
        {
            return resourceFields.Values;
        }

        /// <summary>
        /// Returns only the id of the chosen value, not the whole ResourceFieldInfo. A null
        /// definition is rejected before the lookup, and an unknown one throws
        /// ResourceFieldNotFoundException with the definition's value cast to Guid.
        /// </summary>
        public EntityId GetResourceFieldValue(EntityId definition)
        {
            if (definition == null)
                throw new ArgumentNullException(nameof(definition));

            if (!resourceFields.TryGetValue(definition, out var resourceField))
            {
                throw new ResourceFieldNotFoundException((Guid)definition.Value);
            }
            return resourceField.Value;
        }

        /// <summary>
        /// Nothing is carried over except the expense id. If resource and resourceFieldsInfo are
        /// left out, the result has ResourceInfo.Empty and no fields, whatever this instance held.
        /// Likewise, omitted flags two and three become false.
        /// </summary>
        public ElementExpense Update(RateInfo rateInfo, RateInfo rateInfo2, RateInfo rateInfo3, 
            bool isRateOverride, bool isRate2Override = false, bool isRate3Override = false, ResourceInfo resource = null,
            IEnumerable<ResourceFieldInfo> resourceFieldsInfo = null)
        {
            return new ElementExpense(expense, rateInfo, rateInfo2, rateInfo3, isRateOverride, isRate2Override, isRate3Override, resource, resourceFieldsInfo);
        }
        #region ValueObject Impl
        /// <summary>
        /// All nine attributes count toward equality, including the three override flags, so two
        /// expenses with the same rates but different flags are not equal.
        /// </summary>
        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new List<object> {
                expense, ratesInfo, ratesInfo2, ratesInfo3, isDefaultRateOverride, isDefaultRate2Override, isDefaultRate3Override, resource, resourceFields };
        }

        /// <summary>
        /// Each missing rate set becomes a default RateInfoSnapshot, so all three snapshot rate
        /// slots are always filled.
        /// </summary>
        public TravelRateTableSnapshot.TravelElementExpenseSnapshot GetSnapshot()
        {
            return new TravelRateTableSnapshot.TravelElementExpenseSnapshot
            {
                ExpenseId = expense.Value,
                IsDefaultRateOverride = isDefaultRateOverride,
                IsDefaultRate2Override = isDefaultRate2Override,
                IsDefaultRate3Override = isDefaultRate3Override,
                RateInfo = ratesInfo != null ? ratesInfo.GetSnapshot() : new RateInfoSnapshot(),
                RateInfo2 = ratesInfo2 != null ? ratesInfo2.GetSnapshot() : new RateInfoSnapshot(),
                RateInfo3 = ratesInfo3 != null ? ratesInfo3.GetSnapshot() : new RateInfoSnapshot(),
                Resource = GetResourceSnapshot(),
                ResourceFields = new List<ResourceIdentitySnapshot.ResourceFieldSnapshot>(GetResourceFieldSnapshots())
            };
        }

        /// <summary>
        /// The constructor guarantees resource is non-null, so its Id can be read directly;
        /// InputType may still be null and then maps to null.
        /// </summary>
        private ResourceIdentitySnapshot.ResourceSnapshot GetResourceSnapshot()
            => new ResourceIdentitySnapshot.ResourceSnapshot
            {
                Id = resource.Id.Nullable,
                InputType = resource.InputType?.Value,
                Conflicted = resource.Conflicted
            };
        /// <summary>
        /// The mapping matches DestinationElement: the definition's raw value, the selected value's
        /// raw id, and the conflict flag.
        /// </summary>
        private IEnumerable<ResourceIdentitySnapshot.ResourceFieldSnapshot> GetResourceFieldSnapshots()
            => resourceFields?.Values.Select(
                    rf => new ResourceIdentitySnapshot.ResourceFieldSnapshot
                    {
                        Definition = rf.Definition.Value,
                        Value = rf.Value.Value,
                        Conflicted = rf.Conflicted
                    }) ?? Enumerable.Empty<ResourceIdentitySnapshot.ResourceFieldSnapshot>();
        #endregion
    }
}
