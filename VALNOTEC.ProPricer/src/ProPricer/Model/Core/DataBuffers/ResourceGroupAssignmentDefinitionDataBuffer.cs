/*
 * Buffers the editable state of a resource group assignment definition: the resource group
 * reference, its base level and factor. It also declares nested buffers for a filter item and a
 * derivative resource. Reference-typed members are assigned through SetReferenceField. Each nested
 * buffer owns field buffers that it binds to library or proposal field definitions, and it clones
 * and disposes them together with itself. UpdateResourceGroup refreshes BaseLevel and Factor from
 * the proposal's CER table element for the current group.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public abstract class ResourceGroupAssignmentDefinitionDataBuffer : BODataBuffer
    {
        /// <summary>
        /// Extends the CER table filter item with resource assignment field values bound to the
        /// proposal's field definitions.
        /// </summary>
        public sealed class BaseFilterItem : CerTableElementDataBuffer.BaseFilterItem
        {
            internal ResourceFieldsFilterBuffer ResourceAssignmentFields;

            private BaseFilterItem() { }

            internal override void Initialize(BusinessObject owner)
            {
                base.Initialize(owner);
                ResourceAssignmentFields.Initialize(this,
                    owner.GetProposal().ResourceFieldDefinitions);
            }

            protected override void InitializeClone()
            {
                base.InitializeClone();
                ResourceAssignmentFields.InitializeClone(this);
            }

            /// <summary>
            /// Disposes the field buffer before the base buffer.
            /// </summary>
            internal override void Dispose()
            {
                ResourceAssignmentFields.Dispose();
                base.Dispose();
            }

            /// <summary>
            /// The field buffer is filled from both the raw field data and the text form of the
            /// fields; PushContent writes both back.
            /// </summary>
            internal void UpdateContent(ResourceGroupAssignmentDefinitionData.BaseFilterItem source)
            {
                base.UpdateContent(source);
                ResourceAssignmentFields.UpdateContent(
                    source.ResourceAssignmentFields.Data, source.TextResourceAssignmentFields);
            }

            internal void PushContent(ResourceGroupAssignmentDefinitionData.BaseFilterItem target)
            {
                base.PushContent(target);
                ResourceAssignmentFields.PushContent(ref target.ResourceAssignmentFields.Data,
                    ref target.TextResourceAssignmentFields);
            }

            /// <summary>
            /// Non-key data is compared first; the flag lets callers treat items as equal
            /// regardless of resource assignment fields.
            /// </summary>
            internal bool DataEquals(BaseFilterItem other, bool ignoreResoureAssignmentFields = false)
            {
                return NonKeyDataEquals(other) && KeyDataEquals(other, ignoreResoureAssignmentFields);
            }

            internal bool KeyDataEquals(BaseFilterItem other, bool ignoreResoureAssignmentFields = false)
            {
                return base.KeyDataEquals(other) &&
                    (ignoreResoureAssignmentFields || ResourceAssignmentFields.DataEquals(other.ResourceAssignmentFields));
            }
        }

        private ResourceGroup resourceGroup;
        internal ResourceGroup ResourceGroup
        {
            get { return this.resourceGroup; }
            set { this.SetReferenceField(ref this.resourceGroup, value); }
        }

        internal string BaseLevel;

        private Factor factor;
        internal Factor Factor
        {
            get { return this.factor; }
            set { this.SetReferenceField(ref this.factor, value); }
        }

        internal ResourceGroupAssignmentDefinitionDataBuffer() { }

        /// <summary>
        /// Looks up the table element for the current ResourceGroup, copies its BaseLevel and
        /// Factor, and returns the element to the caller.
        /// </summary>
        internal CerTableElement UpdateResourceGroup()
        {
            var source = GetTableElement(this.ResourceGroup);
            BaseLevel = source.BaseLevel;
            Factor = source.Factor;
            return source;
        }

        internal CerTableElement GetTableElement(ResourceGroup group)
        {
            return this.Owner.ParentProposal.CerTable.Elements.Find(group);
        }

        /// <summary>
        /// ResourceFields binds to the library's field definitions, while ResourceAssignmentFields
        /// binds to the proposal's.
        /// </summary>
        public class DerivativeResource : BODataBuffer
        {
            private Resource resource;
            internal Resource Resource
            {
                get { return this.resource; }
                set { this.SetReferenceField(ref this.resource, value); }
            }

            internal ResourceFieldsRuleBuffer ResourceFields;
            internal ResourceFieldsRuleBuffer ResourceAssignmentFields;

            private BurdenPool burdenPool;
            internal BurdenPool BurdenPool
            {
                get { return this.burdenPool; }
                set { this.SetReferenceField(ref this.burdenPool, value); }
            }

            internal double? Fee;

            private RateBand rateBand;
            internal RateBand RateBand
            {
                get { return this.rateBand; }
                set { this.SetReferenceField(ref this.rateBand, value); }
            }

            private AccountingCalendar calendar;
            internal AccountingCalendar Calendar
            {
                get { return this.calendar; }
                set { this.SetReferenceField(ref this.calendar, value); }
            }

            private Currency currency;
            internal Currency Currency
            {
                get { return this.currency; }
                set { this.SetReferenceField(ref this.currency, value); }
            }

            internal double DefaultFactor;

            private Factor factor;
            internal Factor Factor
            {
                get { return this.factor; }
                set { this.SetReferenceField(ref this.factor, value); }
            }

            internal DerivativeResource() { }

            internal override void Initialize(BusinessObject owner)
            {
                base.Initialize(owner);
                ResourceFields.Initialize(this,
                    owner.GetLibrary().ResourceFieldDefinitions);
                ResourceAssignmentFields.Initialize(this,
                    owner.GetProposal().ResourceFieldDefinitions);
            }

            protected override void InitializeClone()
            {
                base.InitializeClone();
                ResourceFields.InitializeClone(this);
                ResourceAssignmentFields.InitializeClone(this);
            }

            /// <summary>
            /// Resets every member to empty. ResourceFields is only cleared, while
            /// ResourceAssignmentFields receives its own defaults.
            /// </summary>
            internal virtual void InitializeDefaults()
            {
                Resource = null;
                ResourceFields.Clear();
                ResourceAssignmentFields.InitializeDefaults();
                BurdenPool = null;
                Fee = null;
                RateBand = null;
                Calendar = null;
                Currency = null;
                DefaultFactor = 0;
                Factor = null;
            }

            internal override void Dispose()
            {
                ResourceAssignmentFields.Dispose();
                ResourceFields.Dispose();
                base.Dispose();
            }

            /// <summary>
            /// Fee, DefaultFactor and Factor are not compared. For currency, None ignores it and
            /// Value needs ==. ActualValue also treats a null currency as the proposal currency, so
            /// null on one side and the proposal currency on the other count as equal.
            /// </summary>
            internal bool KeyDataEquals(DerivativeResource other, CurrencyComparison currencyComparison = CurrencyComparison.Value)
            {
                return
                    this.Resource == other.Resource && ResourceFields.DataEquals(other.ResourceFields) &&
                    ResourceAssignmentFields.DataEquals(other.ResourceAssignmentFields) &&
                    this.BurdenPool == other.BurdenPool && this.RateBand == other.RateBand &&
                    this.Calendar == other.Calendar &&
                    (currencyComparison == CurrencyComparison.None || this.Currency == other.Currency ||
                        (currencyComparison == CurrencyComparison.ActualValue &&
                            (this.Currency != null
                                ? other.Currency == null && this.Currency == this.Proposal.Currency
                                : other.Currency == this.Proposal.Currency)));
            }

            private Proposal Proposal { get { return Owner.ComponentContext.Proposal; } }

            /// <summary>
            /// Read from the owner on each access; SetResource and SetRateBand compare it before
            /// and after their assignment.
            /// </summary>
            internal RateType RateType { get { return ((ICoreResourceGroupAssignmentDerivativeResourceDefinition)Owner).RateType; } }

            /// <summary>
            /// Does nothing if the resource is unchanged. Otherwise it assigns the resource,
            /// applies rate type transitions and, by default, resets ResourceFields from the
            /// proposal's defaults for the new resource.
            /// </summary>
            internal void SetResource(Resource value, bool applyResourceFieldDefaults = true)
            {
                if (this.Resource == value)
                    return;

                var oldRateType = RateType;
                this.Resource = value;
                ApplyRateType(oldRateType);

                if (applyResourceFieldDefaults)
                    ResourceFields.InitializeDefaults(
                        this.Proposal.GetResourceFieldDefaultValueProvider(value),
                        this.Proposal.ResourceInfoMap.GetResourceBoundFieldFilter());
            }

            internal void SetRateBand(RateBand value)
            {
                var oldRateType = RateType;
                this.RateBand = value;
                ApplyRateType(oldRateType);
            }

            /// <summary>
            /// Leaving Hours clears Calendar and leaving Cost clears Currency. Entering Cost sets
            /// the proposal's default currency for the current resource and rate band. Example:
            /// Hours to Cost clears Calendar and sets the default currency.
            /// </summary>
            private void ApplyRateType(RateType oldValue)
            {
                var newValue = RateType;
                if (newValue != RateType.Hours && oldValue == RateType.Hours)
                    Calendar = null;
                if (newValue != RateType.Cost && oldValue == RateType.Cost)
                    Currency = null;
                if (oldValue != RateType.Cost && newValue == RateType.Cost)
                    Currency = this.Proposal.GetDefaultCurrency(this.Resource, this.RateBand);
            }

            /// <summary>
            /// The resource field itself returns Resource. Any other field is read by position from
            /// ResourceFields or ResourceAssignmentFields, which needs field.Field to implement
            /// IPositionProvider.
            /// </summary>
            internal object GetValue(ResourceInfoMapField field)
            {
                return field.IsResource()
                    ? (object)this.Resource
                    : (field.IsResourceField()
                        ? ResourceFields
                        : ResourceAssignmentFields).GetValue(((IPositionProvider)field.Field).Position);
            }
        }
    }
}
