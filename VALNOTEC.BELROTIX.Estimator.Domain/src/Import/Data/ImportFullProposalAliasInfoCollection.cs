/*
 * Keeps the aliases of a full-proposal import in insertion order, creating each one through
 * ImportFullProposalAliasInfo.Factory. No uniqueness is enforced, so the same id can be added
 * twice, and Find then returns the earlier alias.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class ImportFullProposalAliasInfoCollection : IEnumerable<ImportFullProposalAliasInfo>
    {
        #region Constructor 

        public ImportFullProposalAliasInfoCollection()
        {
            this.items = new List<ImportFullProposalAliasInfo>();
        }
        #endregion


        #region Public Methods 

        /// <summary>
        /// Returns nothing, so a caller needing the new alias looks it up with Find by id;
        /// constructor exceptions leave the list unchanged.
        /// </summary>
        public void Add(Guid id, Guid taskId, PBSInfo pbs, ResourceInfo resource, IndirectPoolInfo burdenPool, RateBandInfo rateBand, ResourceFieldAssignmentCollection externalCustomFields, CustomResourceFieldAssignmentCollection customFields, AccountingCalendarInfo accountingCalendar, String aliasName, byte resourceIdType)
        {
            var alias = ImportFullProposalAliasInfo.Factory.Create(id, taskId, pbs, resource, burdenPool, rateBand, externalCustomFields, customFields, accountingCalendar, aliasName, resourceIdType);
            this.items.Add(alias);
        }

        public ImportFullProposalAliasInfo Find(Guid id)
        {
            // Returns the first alias with the id in insertion order, or null when none matches.
            return this.items.FirstOrDefault(a => a.Id == id);
        }

        public IEnumerable<ImportFullProposalAliasInfo> FindAllByTask(Guid taskId)
        {
            // This is a deferred LINQ query over the live list: it is re-run on each enumeration
            // and reflects aliases added after the call.
            return this.items.Where(a => a.TaskId == taskId);
        }

        public Boolean Contains(ImportFullProposalAliasInfo alias)
        {
            // Uses List.Contains, so matching follows the aliases' Equals, which
            // ImportFullProposalAliasInfo itself does not override.
            return this.items.Contains(alias);
        }

        #endregion


        #region Private Fields 

        private IList<ImportFullProposalAliasInfo> items;

        public Int32 Count
        {
            get
            {
                return this.items.Count;
            }
        }

        #endregion

        #region IEnumerable<ImportFullProposalAliasInfo> implementation

        /// <see cref="IEnumerable{T}"/>
        public IEnumerator<ImportFullProposalAliasInfo> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }
        /// <see cref="IEnumerable{T}"/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion IEnumerable<ImportFullProposalAliasInfo> implementation
    }
}
