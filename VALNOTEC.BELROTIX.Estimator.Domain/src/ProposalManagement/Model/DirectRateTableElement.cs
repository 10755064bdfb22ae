/*
 * Describes one resource's row in a direct rate table as a value object. It holds the resource,
 * optional indirect pool, rate band and accounting calendar references, the rates, default
 * resource field values keyed by field definition, and a BTL position. No member changes an
 * instance after construction; Sync builds a replacement that keeps the same resource. CreateFrom
 * and GetSnapshot convert to and from the persisted snapshot shape.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class DirectRateTableElement : ValueObject<DirectRateTableElement>
    {
        private ResourceInfo resource;
        private IndirectPoolInfo indirectPool;
        private RateBandInfo rateBand;
        private AccountingCalendarInfo accountingCalendar;
        private RateInfo ratesInfo;
        /// <summary>
        /// Default field values keyed by field definition id, at most one per definition.
        /// </summary>
        private IDictionary<EntityId, ResourceFieldInfo> resourceFieldsInfo;
        /// <summary>
        /// Defaults to -1 when Create is called without a position.
        /// </summary>
        private short btlPosition;

        private DirectRateTableElement(
            ResourceInfo resource,
            IndirectPoolInfo indirectPool,
            RateBandInfo rateBand,
            RateInfo ratesInfo,
            IEnumerable<ResourceFieldInfo> resourceFieldsInfo,
            AccountingCalendarInfo accountingCalendar,
            short btlPosition)
        {
            // Only the resource is required, and the other references are stored as given.
            // GetSnapshot calls into each of them, so callers pass their Empty instances rather
            // than null.
            this.resource = resource
                ?? throw new ArgumentNullException(nameof(resource));
            this.indirectPool = indirectPool;
            this.rateBand = rateBand;
            this.accountingCalendar = accountingCalendar;
            this.ratesInfo = ratesInfo;
            // A null field list gives an empty map, and two entries with the same definition make
            // ToDictionary throw.
            resourceFieldsInfo = resourceFieldsInfo ?? new List<ResourceFieldInfo>();
            this.resourceFieldsInfo = resourceFieldsInfo.ToDictionary(k => k.Definition);
            this.btlPosition = btlPosition;
        }

        public ResourceInfo Resource
            => this.resource;

        public IndirectPoolInfo IndirectPool
            => this.indirectPool;

        public RateBandInfo RateBand
            => this.rateBand;

        public AccountingCalendarInfo AccountingCalendar
            => this.accountingCalendar;

        public RateInfo RatesInfo
            => this.ratesInfo;

        public IEnumerable<ResourceFieldInfo> GetDefaultResourceFieldsInfo()
            => this.resourceFieldsInfo.Values;

        public short BTLPosition
            => this.btlPosition;

        /// <summary>
        /// Throws ResourceFieldNotFoundException, carrying the definition's raw value, when no
        /// default exists for that definition.
        /// </summary>
        public EntityId GetDefaultResourceFieldValue(EntityId definition)
        {
            if (!this.resourceFieldsInfo.TryGetValue(definition, out var info))
            {
                throw new ResourceFieldNotFoundException(definition.Value);
            }

            return info.Value;
        }

        /// <summary>
        /// Returns a new element rather than changing this one. The resource is kept, and every
        /// other part is taken from the arguments.
        /// </summary>
        public DirectRateTableElement Sync(IndirectPoolInfo indirectPool, RateBandInfo rateBand, RateInfo ratesInfo, IEnumerable<ResourceFieldInfo> resourceFieldsInfo, AccountingCalendarInfo accountingCalendar, short btlPosition)
            => new DirectRateTableElement(
                this.resource,
                indirectPool,
                rateBand,
                ratesInfo,
                resourceFieldsInfo,
                accountingCalendar,
                btlPosition);

        /// <summary>
        /// These values, in this order, are the element's value-object attributes; the field map is
        /// passed as the dictionary object itself.
        /// </summary>
        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new List<object>() { resource, indirectPool, rateBand, ratesInfo, resourceFieldsInfo, accountingCalendar, btlPosition };
        }

        public DirectRateTableSnapshot.DirectRateElementSnapshot GetSnapshot()
            => new DirectRateTableSnapshot.DirectRateElementSnapshot
            {
                Resource = this.resource.GetSnapshot(),
                IndirectPool = this.indirectPool.GetSnapshot(),
                RateBand = this.rateBand.GetSnapshot(),
                AccountingCalendar = this.accountingCalendar.GetSnapshot(),
                RateInfo = this.ratesInfo.GetSnapshot(),
                BTLPosition = this.btlPosition,
                ResourceFields = this.resourceFieldsInfo.Values
                    .Select(rf => rf.GetSnapshot()).ToList()
            };

        /// <summary>
        /// Thin public wrapper over the private constructor; when btlPosition is omitted, the
        /// element gets -1.
        /// </summary>
        public static DirectRateTableElement Create(
            ResourceInfo resource,
            IndirectPoolInfo indirectPool,
            RateBandInfo rateBand,
            RateInfo ratesInfo,
            IEnumerable<ResourceFieldInfo> resourceFieldsInfo,
            AccountingCalendarInfo accountingCalendar,
            short btlPosition = -1)
            => new DirectRateTableElement(
                resource,
                indirectPool,
                rateBand,
                ratesInfo,
                resourceFieldsInfo,
                accountingCalendar,
                btlPosition);

        public static DirectRateTableElement CreateFrom(DirectRateTableSnapshot.DirectRateElementSnapshot snapshot)
        {
            if (snapshot is null)
            {
                throw new ArgumentNullException(nameof(snapshot));
            }

            var resource = ResourceInfo.CreateFrom(snapshot.Resource);
            var indirectPool = IndirectPoolInfo.CreateFrom(snapshot.IndirectPool);
            var rateBand = RateBandInfo.CreateFrom(snapshot.RateBand);
            var accountingCalendar = AccountingCalendarInfo.CreateFrom(snapshot.AccountingCalendar);
            // Field infos are built lazily and materialized by the constructor's ToDictionary.
            var resourceFields = snapshot.ResourceFields.Select(rf => ResourceFieldInfo.Create(rf.Definition, rf.Value, rf.Conflicted));
            var ratesInfo = RateInfo.Factory.CreateFrom(snapshot.RateInfo);
            return new DirectRateTableElement(
                resource,
                indirectPool,
                rateBand,
                ratesInfo,
                resourceFields,
                accountingCalendar,
                snapshot.BTLPosition
            );
        }
    }
}
