/*
 * Adapts the generic library replicator to accounting calendars by supplying their filter,
 * duplicate and name-prompt callbacks, a library's calendar collection and manager, and name
 * lookups. Source and target calendars are matched by name, so the name chosen on import decides
 * whether a calendar counts as existing or new.
 */
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using System;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class AccountingCalendarReplicator : LibraryEntityReplicator<Library, AccountingCalendar>
    {
        protected override Func<AccountingCalendar, bool> GetFilter() { return Filters.AccountingCalendar; }
        protected override VALNOTEC.ProPricer.Model.Replication.DuplicateOptionCallback<AccountingCalendar> GetDuplicateOptionCallback() { return DuplicateOptions.AccountingCalendar; }
        protected override VALNOTEC.ProPricer.Model.Replication.NamePromptCallback<AccountingCalendar> GetNamePromptCallback() { return DuplicateOptions.AccountingCalendarNamePrompt; }
        protected override IBusinessObjectCollection<AccountingCalendar> GetCollection(Library parent) { return parent.AccountingCalendars; }
        protected override BOManager<AccountingCalendar> GetManager(LibraryEntityManager container) { return container.AccountingCalendar; }
        /// <summary>
        /// Every calendar goes to the replicator's target library, whichever library it came from.
        /// </summary>
        protected override Library ResolveParent(Library source) { return Replicator.Target; }
        /// <summary>
        /// The name is swapped in after export and before import, so the target gets the source's
        /// content under the resolved name.
        /// </summary>
        protected override void ImportContent(AccountingCalendar source, AccountingCalendar target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator) { var data = source.ExportContent(); data.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator); target.ImportContent(data, Data.Core.CoreDataFlags.None); }
        protected override IBusinessObject FindTarget(AccountingCalendar source, Library targetParent) { return targetParent.AccountingCalendars.Find(source.Name); }
        /// <summary>
        /// A name counts as a duplicate whenever any calendar in the parent library already has it.
        /// </summary>
        protected override bool IsDuplicateName(string name, AccountingCalendar source, Library parent) { return parent.AccountingCalendars.Find(name) != null; }
        protected override int GetNameMaxLength(AccountingCalendar item) { return AccountingCalendar.NameProperty.GetDescriptor().GetMaxLength(item); }
    }
}
