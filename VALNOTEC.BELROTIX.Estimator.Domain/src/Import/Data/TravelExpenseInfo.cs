/*
 * Describes one named travel expense with its resource, indirect pool, rate band and two
 * custom-field collections. It is created only through the nested Factory because the constructor
 * is private. All values are set once at construction, and no code in this class calls the private
 * setters again.
 */
using System;
using Core = VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class TravelExpenseInfo : ISourceDataProvider
    {
        private CustomResourceFieldAssignmentCollection externalCustomFields;
        private CustomResourceFieldAssignmentCollection customFields;
        /// <summary>
        /// Name is required and throws on null, while resource, burden pool and rate band may be
        /// null; missing custom-field collections become empty ones, so ResourceFields and
        /// CustomFields never return null.
        /// </summary>
        private TravelExpenseInfo(
            string name,
            ResourceInfo resource,
            IndirectPoolInfo burdenPool,
            RateBandInfo rateBand,
            CustomResourceFieldAssignmentCollection externalCustomFields,
            CustomResourceFieldAssignmentCollection customFields)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));

            this.externalCustomFields = externalCustomFields ?? new CustomResourceFieldAssignmentCollection();
            this.customFields = customFields ?? new CustomResourceFieldAssignmentCollection();
            
            Resource = resource;
            IndirectPool = burdenPool;
            RateBand = rateBand;
        }

        public string Name { get; private set; }
        
        public ResourceInfo Resource { get; private set; }

        public IndirectPoolInfo IndirectPool { get; private set; }

        public RateBandInfo RateBand { get; private set; }
        
        /// <summary>
        /// Returns the held collection itself, so changes made through it affect this expense.
        /// </summary>
        public CustomResourceFieldAssignmentCollection ResourceFields => externalCustomFields;
         
        public CustomResourceFieldAssignmentCollection CustomFields => customFields;

        public AccountingCalendarInfo AccountingCalendar { get; private set; }

        public static class Factory
        {
            /// <summary>
            /// Passes its arguments unchanged to the private constructor, so the same null rules
            /// apply.
            /// </summary>
            public static TravelExpenseInfo Create(
                string name,
                ResourceInfo resource,
                IndirectPoolInfo burdenPool,
                RateBandInfo rateBand,
                CustomResourceFieldAssignmentCollection externalCustomFields,
                CustomResourceFieldAssignmentCollection customFields)
            {
                return new TravelExpenseInfo(name, resource, burdenPool, rateBand, externalCustomFields, customFields);
            }
        }
    }
}
