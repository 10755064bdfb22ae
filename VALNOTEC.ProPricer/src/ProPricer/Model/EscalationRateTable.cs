/*
 * Represents an escalation rate table that can copy its content and its named elements onto
 * another table. The public CopyTo overloads hand off to the base DoCopyTo, using the default
 * options when none are given. The explicit ICopyProcessor method does the copying: it first
 * prunes the target's elements, then imports the content, then merges the source elements by name.
 * Elements are not held by the table but resolved through the manager on each access.
 */
namespace VALNOTEC.ProPricer.Model
{
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.Core.Managers;
    using VALNOTEC.ProPricer.Model.General;
    using VALNOTEC.ProPricer.Model.Operations;
    using System;
    using System.Linq;

    public sealed class EscalationRateTable : RateTable<Library, EscalationRateTableCollection, EscalationRateTable, EscalationRateTableData, EscalationRateTableDataBuffer, BOEditContext<EscalationRateTableDataBuffer>>.BMObject, ICopyProcessor<EscalationRateTable, EscalationRateTableCopyOptions>, ICopyable<EscalationRateTable>
    {

        private EscalationRateTable() { }

        /// <summary>
        /// Casts the parent collection's manager to the escalation-specific type, which Elements
        /// uses to resolve this table's element collection.
        /// </summary>
        internal new EscalationRateTableManager SubEntityManager { get { return (EscalationRateTableManager)this.parentCollection.Manager; } }

        public override FolderCategory ParentFolderType { get { return FolderCategory.EscalationRateTable; } }


        public void CopyTo(EscalationRateTable target)
        {
            this.DoCopyTo(target, EscalationRateTableCopyOptions.Default);
        }
        public void CopyTo(EscalationRateTable target, EscalationRateTableCopyOptions options)
        {
            this.DoCopyTo(target, options);
        }


        internal EscalationRateTableElementCollection elements;

        void ICopyProcessor<EscalationRateTable, EscalationRateTableCopyOptions>.CopyTo(EscalationRateTable target, EscalationRateTableCopyOptions options)
        {
            // With neither content nor elements requested, the target is left untouched.
            if (!options.Content && !options.Elements) return; // Shortcut

            if (options.Content)
            {
                // When elements are copied too, a target element survives only if the source has
                // an element of the same name that passes the filter. For example, with target
                // elements A and B, source A, and a filter rejecting A, both are deleted.
                if (options.Elements)
                    target.Elements.Delete(targetElement => { var element = this.Elements.Find(targetElement.Name); return element == null || options.ElementFilter != null && !options.ElementFilter(element); });
                else
                    target.Elements.DeleteAll();

                // Content moves as an export/import round trip with no data flags.
                target.ImportContent(this.ExportContent(), CoreDataFlags.None);
            }

            if (options.Elements)
            {
                // Only the elements offered by ItemsToCopy are considered, narrowed further by the
                // optional filter.
                var elements = this.Elements.ItemsToCopy();
                if (options.ElementFilter != null)
                    elements = elements.Where(element => options.ElementFilter(element));

                foreach (var element in elements)
                {
                    EscalationRateTableElement targetElement;
                    // Matching is by name: an existing target element is reopened for editing,
                    // otherwise a new one is added, and EndEdit commits either case.
                    if ((targetElement = target.Elements.Find(element.Name)) == null)
                        targetElement = target.Elements.AddNew();
                    else
                        targetElement.BeginEdit();
                    try
                    {
                        element.CopyTo(targetElement);
                        targetElement.EndEdit();
                    }
                    catch
                    {
                        // Only the failing element's edit is rolled back. Elements committed
                        // earlier stay in the target, and the exception still propagates.
                        targetElement.CancelEdit();
                        throw;
                    }
                }
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public EscalationRateTableElementCollection Elements { get { return this.SubEntityManager.Element.ResolveCollection(this); } }

    }
}
