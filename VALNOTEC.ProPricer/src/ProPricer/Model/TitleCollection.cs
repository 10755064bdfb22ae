/*
 * Holds the titles of one title table and tells that owning table about every collection change
 * before the base handling runs, so the table can pass the change on to summary fields that
 * reference it. Deletions are whole-item only, since partial content deletion is reported as
 * unsupported. Any batch of titles being deleted is first reordered by the ParentTitle link and
 * then handed to the base delete.
 */
using System.Collections.Generic;

using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Represents a collection of Title Definition objects.
    /// </summary>
    public sealed partial class TitleCollection : VALNOTEC.ProPricer.Model.Core.EntityModels.UniqueNamedEntity<
            TitleTable, TitleCollection, Title, TitleData, Core.DataBuffers.TitleDataBuffer, Core.BOEditContext<Core.DataBuffers.TitleDataBuffer>>
            .BMCollection, ISummaryFieldValueList<Title>
    {
        private TitleCollection()
        {
        }

        #region Overrides

        protected override void OnChanged(CoreCollectionChangedEventArgs e)
        {
            // The owning table is notified before base.OnChanged runs, and the changed item is
            // passed on as a Title.
            Parent.OnElementsChanged(e.Reason, (Title)e.Item);
            base.OnChanged(e);
        }

        protected override bool SupportsPartialContentDeletions()
        {
            return false;
        }

        protected override void Delete(System.Collections.Generic.IReadOnlyList<Title> items)
        {
            // Uses the same parent-title link as the copy path in TitleTable, so the deletion
            // order depends on how titles nest rather than on the caller's list order.
            base.Delete(items.DependenceOrder(TitleDependency));
        }

        /// <summary>
        /// A title with a parent yields exactly that parent, and a root title yields an empty
        /// sequence.
        /// </summary>
        private static IEnumerable<Title> TitleDependency(Title title)
        {
            if (title.ParentTitle != null)
                return Iterators.Single(title.ParentTitle);
            else
                return Iterators.Empty<Title>();
        }
        #endregion
    }
}
