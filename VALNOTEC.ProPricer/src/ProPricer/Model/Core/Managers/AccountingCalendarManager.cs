/*
 * Binds the generic unique-named-entity manager to the accounting calendars held by a Library. The
 * inherited BMManager does the managing, and this class only supplies the accessor pair for the
 * Library's accountingCalendars field. Its parameterless constructor is private, so code outside
 * the class cannot create it with new.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using Element = AccountingCalendar;  // Ease sub-managers generic type referral without hurting usage elegancy.

	sealed class AccountingCalendarManager: UniqueNamedEntity<Library, AccountingCalendarLibrary, AccountingCalendar, AccountingCalendarData, AccountingCalendarDataBuffer, BOEditContext<AccountingCalendarDataBuffer>>.BMManager
	{
		#region Constructor(s)
		AccountingCalendarManager() {}
		#endregion


		#region Abstraction Implementation
		protected override AccountingCalendarLibrary GetCollectionValue(Library parent) { return parent.accountingCalendars; }
		protected override void SetCollectionValue(Library parent, AccountingCalendarLibrary value) { parent.accountingCalendars = value; }
		#endregion
	}
}
