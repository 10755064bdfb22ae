/*
 * Gathers the AccountingCalendarInfo objects of an import in insertion order and looks them up by
 * Id; Add builds each item through the factory, so its name check applies here.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class AccountingCalendarInfoCollection
    {
        private IList<AccountingCalendarInfo> items;

        public AccountingCalendarInfoCollection()
        {
            items = new List<AccountingCalendarInfo>();
        }

        public void Add(Guid id, string name, string description, List<AccountingHour> accountingHours)
        {
            var info = AccountingCalendarInfo.Factory.Create(id, name, description, accountingHours);
            items.Add(info);
        }

        /// <summary>
        /// Linear search that returns the first match, or null when no item has that Id; Add does
        /// not reject duplicate Ids, so a later duplicate is never returned.
        /// </summary>
        public AccountingCalendarInfo Find(Guid id)
        {
            return items.FirstOrDefault(r => r.Id == id);
        }

        public int Count
        {
            get { return items.Count; }
        }
    }
}
