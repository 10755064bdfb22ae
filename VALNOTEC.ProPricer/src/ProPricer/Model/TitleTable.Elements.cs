/*
 * Gives a table its titles through the sub-entity manager, and passes title changes and pending
 * title deletions on to each SummaryFieldDefinition that currently references the table. Both
 * relays return at once when the table is not referenced. Reference owners of any other type are
 * skipped.
 */
using System.Diagnostics;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class TitleTable
    {
        #region Elements Collection

        /// <summary>
        /// Gets the titles in the current table. The collection will be loaded and cached if necessary.
        /// </summary>
        /// <value>The title collection.</value>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TitleCollection Elements
        {
            // Each access goes through the manager rather than reading the elements field, so
            // ResolveCollection decides when the collection is loaded.
            [DebuggerStepThrough]
            get { return SubEntityManager.Element.ResolveCollection(this); }
        }

        #endregion

        #region Events

        internal void OnElementsChanged(CoreCollectionChangeReason reason, Title item)
        {
            // Skips the reference lookup entirely for an unreferenced table.
            if (!IsReferenced())
                return;

            foreach (IBOReference reference in ReferenceManager.GetActiveReferences(this))
            {
                SummaryFieldDefinition sfd = reference.Owner as SummaryFieldDefinition;
                if (sfd != null)
                    sfd.OnValuesChanged(reason, item);
            }
        }

        /// <summary>
        /// The transaction is passed through so each summary field can react to the deletion inside
        /// the same transaction.
        /// </summary>
        internal void OnElementDeleting(Title item, Transaction transaction)
        {
            if (!IsReferenced())
                return;

            foreach (IBOReference reference in ReferenceManager.GetActiveReferences(this))
            {
                SummaryFieldDefinition sfd = reference.Owner as SummaryFieldDefinition;
                if (sfd != null)
                    sfd.OnValueDeleting(item, transaction);
            }
        }

        #endregion
    }
}
