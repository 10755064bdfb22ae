/*
 * Holds one accounting calendar read during an import: a required name, an optional description
 * and its list of AccountingHour entries, keyed by the Id passed to BaseInfo. Instances are built
 * only through the nested Factory. Each one starts unprocessed and unconflicted until
 * MarkAsProcessed records the outcome.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class AccountingCalendarInfo : BaseInfo
    {
        private AccountingCalendarInfo(Guid id,
        string name,
        string description,
        List<AccountingHour> accountingHours)
        : base(id)
        {
            // An empty name is rejected with the same ArgumentNullException as a null one.
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            Name = name;
            Description = description;
            // The list reference is stored as given, so later changes the caller makes to that
            // list show through AccountingHours.
            AccountingHours = accountingHours;
            IsProcessed = false;
            IsConflicted = false;
        }

        public string Name { get; private set; }
        public string Description { get; private set; }
        public List<AccountingHour> AccountingHours { get; private set; }
        public bool IsConflicted { get; private set; }
        public bool IsProcessed { get; private set; }

        /// <summary>
        /// Sets both flags in one step; a second call overwrites the conflict flag with the newer
        /// value.
        /// </summary>
        public void MarkAsProcessed(bool isConflicted)
        {
            IsProcessed = true;
            IsConflicted = isConflicted;
        }

        public static class Factory
        {
            public static AccountingCalendarInfo Create(Guid id,
                string name,
                string description,
                List<AccountingHour> accountingHours)
            {
                return new AccountingCalendarInfo(id, name, description, accountingHours);
            }
        }
    }
}
