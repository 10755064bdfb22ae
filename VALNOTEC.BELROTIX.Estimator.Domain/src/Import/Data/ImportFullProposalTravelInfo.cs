/*
 * Models one imported travel entry tied to a task and PBS element, and a collection that holds
 * these entries. Each entry carries its destination, resource, pricing references, field
 * assignments and its own expense list. An entry is built through its nested Factory, and
 * afterwards only its name can change, through UpdateName. The collection finds entries either by
 * their own id or by the task id they were created with, so one task may own several travel
 * entries.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class ImportFullProposalTravelInfo : BaseInfo, IFullProposalSourceDataProvider
    {
        ResourceFieldAssignmentCollection externalCustomFields = null;
        CustomResourceFieldAssignmentCollection customFields = null;
        ImportFullProposalTravelExpenseInfoCollection expenses = null;

        private ImportFullProposalTravelInfo(Guid id, Guid taskId, PBSInfo pbs, string name, DestinationInfo destination, ResourceInfo resource, IndirectPoolInfo burdenPool, RateBandInfo rateBand, ResourceFieldAssignmentCollection externalCustomFields, CustomResourceFieldAssignmentCollection customFields, ImportFullProposalTravelExpenseInfoCollection expenses, double? fee)
          : base(id)
        {
            // TaskId is a plain value with no check, and it is what FindAllByTask filters on.
            TaskId = taskId;
            // pbs, name, destination and resource are required and throw ArgumentNullException
            // when null; burdenPool, rateBand and fee may be null.
            PBS = pbs ?? throw new ArgumentNullException("pbs");
            Name = name ?? throw new ArgumentNullException("name");
            Destination = destination ?? throw new ArgumentNullException("destination");
            Resource = resource ?? throw new ArgumentNullException("resource");
            // Null collections become empty ones, so ResourceFields, CustomFields and Expenses
            // never return null.
            this.externalCustomFields = externalCustomFields ?? new ResourceFieldAssignmentCollection();
            this.customFields = customFields ?? new CustomResourceFieldAssignmentCollection();
            this.expenses = expenses ?? new ImportFullProposalTravelExpenseInfoCollection();
            Fee = fee;
            IndirectPool = burdenPool;
            RateBand = rateBand;
        }

        public Guid TaskId { get; private set; }
        public PBSInfo PBS { get; private set; }
        public string Name { get; private set; }
        public DestinationInfo Destination { get; private set; }
        public ResourceInfo Resource { get; private set; }
        public IndirectPoolInfo IndirectPool { get; private set; }
        public RateBandInfo RateBand { get; private set; }

        public double? Fee { get; private set; }

        public ResourceFieldAssignmentCollection ResourceFields
        {
            get { return externalCustomFields; }
        }

        public CustomResourceFieldAssignmentCollection CustomFields
        {
            get { return customFields; }
        }

        public ImportFullProposalTravelExpenseInfoCollection Expenses
        {
            get { return expenses; }
        }

        public AccountingCalendarInfo AccountingCalendar { get; private set; }

        /// <summary>
        /// Rejects null or empty with InvalidOperationException and leaves the name unchanged when
        /// it is the same; otherwise it replaces it. The comparison is case-sensitive, so "Rome" to
        /// "rome" counts as a change.
        /// </summary>
        public void UpdateName(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new InvalidOperationException("Name can't be empty");

            if (Name == name)
                return;

            Name = name;
        }

        public static class Factory
        {
            public static ImportFullProposalTravelInfo Create(Guid id, Guid taskId, PBSInfo pbs, string name, DestinationInfo destination, ResourceInfo resource, IndirectPoolInfo burdenPool, RateBandInfo rateBand, ResourceFieldAssignmentCollection externalCustomFields, CustomResourceFieldAssignmentCollection customFields, ImportFullProposalTravelExpenseInfoCollection expenses, double? fee)
            {
                return new ImportFullProposalTravelInfo(
                    id, taskId, pbs, name, destination, resource, burdenPool, rateBand, externalCustomFields, customFields, expenses, fee);
            }
        }
    }

    public sealed class ImportFullProposalTravelInfoCollection : IEnumerable<ImportFullProposalTravelInfo>
    {
        IList<ImportFullProposalTravelInfo> items = null;

        public ImportFullProposalTravelInfoCollection()
        {
            items = new List<ImportFullProposalTravelInfo>();
        }

        public int Count => items.Count;

        public void Add(Guid id, Guid taskId, PBSInfo pbs, string name, DestinationInfo destination, ResourceInfo resource, IndirectPoolInfo burdenPool, RateBandInfo rateBand, ResourceFieldAssignmentCollection externalCustomFields, CustomResourceFieldAssignmentCollection customFields, ImportFullProposalTravelExpenseInfoCollection expenses, double? fee)
        {
            var proposalTravel = ImportFullProposalTravelInfo.Factory.Create(id, taskId, pbs, name, destination, resource, burdenPool, rateBand, externalCustomFields, customFields, expenses, fee);
            items.Add(proposalTravel);
        }

        /// <summary>
        /// Looks up by the entry's own id, not its task id; returns null when none matches.
        /// </summary>
        public ImportFullProposalTravelInfo Find(Guid id) 
        {
            return this.items.FirstOrDefault(a => a.Id == id);
        }

        /// <summary>
        /// Deferred query: the filter runs when the result is enumerated, so entries added before
        /// that point are included.
        /// </summary>
        public IEnumerable<ImportFullProposalTravelInfo> FindAllByTask(Guid taskId)
        {
            return items.Where(a => a.TaskId == taskId);
        }

        /// <summary>
        /// Uses the list's equality check for the entry type rather than an id lookup as Find does.
        /// </summary>
        public bool Contains(ImportFullProposalTravelInfo travel)
        {
            return items.Contains(travel);
        }

        public IEnumerator<ImportFullProposalTravelInfo> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
