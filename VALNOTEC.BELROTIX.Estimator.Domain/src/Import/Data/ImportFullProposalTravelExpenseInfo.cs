/*
 * Describes one named travel expense with its resource, indirect pool, rate band, fee and field
 * assignments, plus a collection of such expenses that can be searched by name. Instances are
 * built only through the nested Factory.
 */
using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
	public sealed class ImportFullProposalTravelExpenseInfo : IFullProposalSourceDataProvider
    {
        ResourceFieldAssignmentCollection externalCustomFields = null;
        CustomResourceFieldAssignmentCollection customFields = null;

        private ImportFullProposalTravelExpenseInfo(string name, ResourceInfo resource, IndirectPoolInfo burdenPool, RateBandInfo rateBand, ResourceFieldAssignmentCollection externalCustomFields, CustomResourceFieldAssignmentCollection customFields, double? fee)
        {
            // Only name is required; resource, burdenPool and rateBand may be null. Null field
            // collections are replaced with empty ones, so ResourceFields and CustomFields never
            // return null.
            Name = name ?? throw new ArgumentNullException("name");
            this.externalCustomFields = externalCustomFields ?? new ResourceFieldAssignmentCollection();
            this.customFields = customFields ?? new CustomResourceFieldAssignmentCollection();
            Fee = fee;
            Resource = resource;
            IndirectPool = burdenPool;
            RateBand = rateBand;
        }

        public string Name { get; private set; }
        public ResourceInfo Resource { get; private set; }
        public IndirectPoolInfo IndirectPool { get; private set; }
        public RateBandInfo RateBand { get; private set; }

        public double? Fee { get; private set; }

        public ResourceFieldAssignmentCollection ResourceFields
        {
            get { return this.externalCustomFields; }
        }

        public CustomResourceFieldAssignmentCollection CustomFields
        {
            get { return this.customFields; }
        }

        public AccountingCalendarInfo AccountingCalendar { get; private set; }

        public static class Factory
        {
            public static ImportFullProposalTravelExpenseInfo Create(string name, ResourceInfo resource, IndirectPoolInfo burdenPool, RateBandInfo rateBand, ResourceFieldAssignmentCollection externalCustomFields, CustomResourceFieldAssignmentCollection customFields, double? fee)
            {
                return new ImportFullProposalTravelExpenseInfo(
                    name, resource, burdenPool, rateBand, externalCustomFields, customFields, fee);
            }
        }
    }

    public sealed class ImportFullProposalTravelExpenseInfoCollection : DataCollection<ImportFullProposalTravelExpenseInfo>
    {
        public ImportFullProposalTravelExpenseInfoCollection() : base() { }

        /// <summary>
        /// Matches by exact, case-sensitive name over the base collection's items, so
        /// Contains("Airfare") does not find an expense named "airfare". Returns false on an empty
        /// collection.
        /// </summary>
        public bool Contains(string name)
        {
            return GetItems().Any(e => e.Name == name);
        }
    }
}
