/*
 * Converts every currency-dependent item in a library from one currency to another. Process
 * returns early when the currencies are equal or the library's edit context supplies no currency
 * change handler. Otherwise ProcessCore walks the materials with their cost sources, then the
 * burden, band, direct, scheduled, travel and work schedule tables, element by element. Each table
 * is opened before its elements are visited and closed afterwards. Each item is changed inside its
 * own edit, and only when it reports that it needs a change.
 */
using System.Diagnostics;

using VALNOTEC.Core;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Handlers;

namespace VALNOTEC.ProPricer.Model.Operations
{
    internal sealed class LibraryCurrencyChangeOperation : CurrencyChangeOperation
    {
        public static void Process(Library library, Currency oldCurrency, Currency newCurrency)
        {
            if (oldCurrency == newCurrency) return; // ensure that oldCurrency and newCurrency are not same.
            // Without a handler from the edit context, the change is skipped silently.
            ICurrencyChangeHandler handler; if (!library.EditContext.GetCurrencyChangeHandler(out handler)) return;

            new LibraryCurrencyChangeOperation(library, oldCurrency, newCurrency, handler).Process();
        }

        #region LibraryCurrencyChangeOperation members

        private LibraryCurrencyChangeOperation(Library library, Currency oldCurrency, Currency newCurrency, ICurrencyChangeHandler handler)
            : base(library, oldCurrency, newCurrency, handler)
        {
            this.Library = library;
        }

        public Library Library { get; private set; }

        protected override void ProcessCore()
        {
            // Materials and their cost sources are visited without opening anything; both are cast
            // to the change target interface before processing.
            foreach (MaterialLibrary materialLibrary in this.Library.MaterialLibraries.ItemsCore())
            {
                foreach (IMaterialClass material in materialLibrary.Materials.AllItemsCore())
                {
                    Process((ILibraryCurrencyChangeTarget)material);
                    foreach (IMaterialCostSourceClass costSource in ((IMaterial)material).CostSources.AllItemsCore())
                    {
                        Process((ILibraryCurrencyChangeTarget)costSource);
                    }
                }
            }

            foreach (BurdenRateTable burdenRateTable in this.Library.BurdenRateTables.items)
            {
                // Burden rate and work schedule tables use an OpenScope that the using block
                // disposes when the loop ends or throws; the other table kinds are opened directly
                // and closed in finally.
                using (OpenScope scope = default(OpenScope))
                {
                    scope.Open(burdenRateTable);
                    foreach (BurdenRateTableElement element in burdenRateTable.Elements.AllItemsCore())
                        Process(element);
                }
            }

            foreach (BandRateTable bandRateTable in this.Library.BandRateTables.items)
            {
                bandRateTable.Open();
                try
                {
                    foreach (BandRateTableElement element in bandRateTable.Elements.AllItemsCore())
                        Process(element);
                }
                finally { bandRateTable.Close(); }
            }
            foreach (DirectRateTable directRateTable in this.Library.ResourceRateTables.DirectRateTables.items)
            {
                directRateTable.Open();
                try
                {
                    foreach (DirectRateTableElement element in directRateTable.Elements.AllItemsCore())
                        Process(element);
                }
                finally { directRateTable.Close(); }
            }
            foreach (ScheduledRateTable scheduledRateTable in this.Library.ScheduledRateTables.items)
            {
                scheduledRateTable.Open();
                try
                {
                    foreach (ScheduledRateTableElement element in scheduledRateTable.Elements.AllItemsCore())
                        Process(element);
                }
                finally { scheduledRateTable.Close(); }
            }
            foreach (TravelRateTable travelRateTable in this.Library.TravelRateTables.items)
            {
                travelRateTable.Open();
                try
                {
                    foreach (TravelRateTableElement element in travelRateTable.Elements.AllItemsCore())
                        Process(element);
                }
                finally { travelRateTable.Close(); }
            }

            foreach (WorkScheduleTable workScheduleTable in this.Library.WorkScheduleTables.items)
            {
                using (OpenScope scope = default(OpenScope))
                {
                    scope.Open(workScheduleTable);
                    foreach (WorkScheduleTableElement element in workScheduleTable.Elements.AllItemsCore())
                        Process(element);
                }
            }
        }

        /// <summary>
        /// Items that need no change are skipped, so no edit is opened for them; otherwise the
        /// change runs between BeginEdit and EndEdit of this operation.
        /// </summary>
        public void Process(ILibraryCurrencyChangeTarget target)
        {
            if (!target.NeedsChange()) return;

            this.BeginEdit(target);
            target.Change(this);
            this.EndEdit(target);
        }

        #endregion
    }
}
