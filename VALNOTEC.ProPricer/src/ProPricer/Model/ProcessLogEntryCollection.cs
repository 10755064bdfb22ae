/*
 * Adds log entries that record a proposal process run, with the current user, the UTC time, and
 * the hours, direct cost and price before and after the run. Each entry is built as master data,
 * added and committed at once, so the caller gets a finished entry. If the commit fails, the edit
 * is cancelled and the error is passed on.
 */
using System;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Represents a collection of process log entries belonging to a proposal
    /// </summary>
    public sealed class ProcessLogEntryCollection : BusinessEntity<Proposal, ProcessLogEntryCollection, ProcessLogEntry, ProcessLogEntryData, ProcessLogEntryDataBuffer, BOEditContext<ProcessLogEntryDataBuffer>>.BMCollection
    {
        #region Constructors

        private ProcessLogEntryCollection() { }

        #endregion

        public ProcessLogEntry Add(ProposalProcess process, ProposalTotals oldTotals, ProposalTotals newTotals = null, string comments = null)
        {
            using (var scope = OpenAccessibleScope())
            {
                var proposal = Parent;
                // Logging must be enabled on the proposal before any entry is built.
                EnsureStateCondition(proposal.EnableProcessLog);
                // Both totals must be given and share the same Currency instance, compared by
                // reference. newTotals defaults to null in the signature but still fails this
                // check when it is left out.
                EnsureStateCondition(oldTotals != null && newTotals != null && (object)oldTotals.Currency == (object)newTotals.Currency);

                var user = proposal.Parent.CurrentUser;

                // The currency is taken from the new totals; the check above makes it the same as
                // the old one.
                var data = new ProcessLogEntryData()
                {
                     DataFlags = CoreDataFlags.Master,
                     Process = process,
                     Time = DateTime.UtcNow,
                     UserId = user.Id,
                     UserName = user.Name,
                     UserDescription = user.Description,
                     // Log entry data
                     OldHours = oldTotals.Hours,
                     OldDirectCost = oldTotals.DirectCost,
                     OldPrice = oldTotals.Price,
                     NewHours = newTotals.Hours,
                     NewDirectCost = newTotals.DirectCost,
                     NewPrice = newTotals.Price,
                     CurrencyId = newTotals.Currency.Id,
                     Comments = comments
                };

                var entry = AddNewCore(null, data);
                try
                {
                    entry.EndEdit(null);
                }
                catch
                {
                    // If committing throws, the pending edit is cancelled before the exception is
                    // rethrown.
                    entry.CancelEdit(null);
                    throw;
                }

                return entry;
            }
        }

        #region Instance

        /// <summary>
        /// The add state must be a ProcessLogEntryData before the base checks run.
        /// </summary>
        internal override void EnsureCanAdd(object state)
        {
            EnsureStateCondition(state is ProcessLogEntryData);
            base.EnsureCanAdd(state);
        }

        #endregion
    }
}
