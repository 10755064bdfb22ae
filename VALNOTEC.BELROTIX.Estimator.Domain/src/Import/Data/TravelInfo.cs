/*
 * Represents one imported travel item tied to a PBS element and a destination, with its resource,
 * indirect pool, rate band, custom fields and nested expense collection. It inherits its Guid
 * identity and the non-empty-id rule from BaseInfo and is created only through the nested Factory.
 * After construction, UpdateName is the only member here that changes it.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Import;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class TravelInfo : BaseInfo, ISourceDataProvider
    {
        private CustomResourceFieldAssignmentCollection externalCustomFields;
        private CustomResourceFieldAssignmentCollection customFields;
        private TravelExpenseInfoCollection expenses;
        /// <summary>
        /// The base constructor runs first, so an empty id throws before any other check. Then pbs,
        /// name, destination and resource are required, burden pool and rate band may be null, and
        /// absent collections become empty ones, so ResourceFields, CustomFields and Expenses never
        /// return null.
        /// </summary>
        private TravelInfo(
            Guid id,
            PBSInfo pbs,
            string name,
            DestinationInfo destination,
            ResourceInfo resource,
            IndirectPoolInfo burdenPool,
            RateBandInfo rateBand,
            CustomResourceFieldAssignmentCollection externalCustomFields,
            CustomResourceFieldAssignmentCollection customFields,
            TravelExpenseInfoCollection expenses) : base(id)
        {
            PBS = pbs ?? throw new ArgumentNullException(nameof(pbs));
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Destination = destination ?? throw new ArgumentNullException(nameof(destination));
            Resource = resource ?? throw new ArgumentNullException(nameof(resource));
            this.externalCustomFields = externalCustomFields ?? new CustomResourceFieldAssignmentCollection();
            this.customFields = customFields ?? new CustomResourceFieldAssignmentCollection();
            this.expenses = expenses ?? new TravelExpenseInfoCollection();
            IndirectPool = burdenPool;
            RateBand = rateBand;
        }

        public PBSInfo PBS { get; private set; }

        public string Name { get; private set; }

        public DestinationInfo Destination { get; private set; }

        public ResourceInfo Resource { get; private set; }

        public IndirectPoolInfo IndirectPool { get; private set; }

        public RateBandInfo RateBand { get; private set; }

        public CustomResourceFieldAssignmentCollection ResourceFields => externalCustomFields;

        public CustomResourceFieldAssignmentCollection CustomFields => customFields;

        /// <summary>
        /// Returns the held collection itself, so expenses added through it belong to this travel
        /// item.
        /// </summary>
        public TravelExpenseInfoCollection Expenses => expenses;

        public AccountingCalendarInfo AccountingCalendar { get; private set; }


        /// <summary>
        /// Throws InvalidOperationException for a null or empty name, whereas the constructor
        /// rejects only null; an equal name returns without assigning.
        /// </summary>
        public void UpdateName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new System.InvalidOperationException("Name can't be empty");
            }

            if (Name == name)
            {
                return;
            }

            Name = name;
        }

        public static class Factory
        {
            /// <summary>
            /// Passes its arguments straight to the private constructor.
            /// </summary>
            public static TravelInfo Create(
                Guid id, 
                PBSInfo pbs,
                string name,
                DestinationInfo destination,
                ResourceInfo resource,
                IndirectPoolInfo burdenPool,
                RateBandInfo rateBand,
                CustomResourceFieldAssignmentCollection externalCustomFields,
                CustomResourceFieldAssignmentCollection customFields,
                TravelExpenseInfoCollection expenses)
            {
                return new TravelInfo(id, pbs, name, destination, resource, burdenPool, rateBand, externalCustomFields, customFields, expenses);
            }
        }
    }
}
