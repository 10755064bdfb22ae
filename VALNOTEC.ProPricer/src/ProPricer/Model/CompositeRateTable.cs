/*
 * Defines composite rate tables, their collection and their element collection, and copies one
 * composite table into another. The public CopyTo overloads pass the target and options to
 * DoCopyTo. The explicit ICopyProcessor.CopyTo works in two phases. The content phase checks the
 * base-table references, prunes the target's elements and imports the exported content. The
 * elements phase copies each source element onto the target element with the same resource, or
 * onto a new one. Element collections are resolved through the manager owned by the parent
 * collection, reached via SubEntityManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// The private constructor means instances come only from the generic BMCollection machinery,
    /// never from outside code; the same holds for the element collection below.
    /// </summary>
    public sealed class CompositeRateTableCollection : ResourceRateTable<CompositeRateTableCollection, CompositeRateTable, CompositeRateTableData, CompositeRateTableDataBuffer, BOEditContext<CompositeRateTableDataBuffer>, CompositeRateTableElementCollection>.BMCollection
    {
        CompositeRateTableCollection() { }
    }

    /// <summary>
    /// Represents a composite rate table.
    /// </summary>
    public sealed class CompositeRateTable :
        DerivedResourceRateTable<CompositeRateTableCollection, CompositeRateTable, CompositeRateTableData, CompositeRateTableDataBuffer, BOEditContext<CompositeRateTableDataBuffer>, CompositeRateTableElementCollection>.BMObject,
        ICopyable<CompositeRateTable>,
        ICopyProcessor<CompositeRateTable, CompositeRateTableCopyOptions>
    {
        CompositeRateTable() { }

        /// <summary>
        /// Casts the parent collection's manager, so a manager of any other type makes this getter
        /// throw InvalidCastException.
        /// </summary>
        internal CompositeRateTableManager SubEntityManager
        {
            [DebuggerStepThrough]
            get { return (CompositeRateTableManager)parentCollection.Manager; }
        }

        public override FolderCategory ParentFolderType => FolderCategory.CompositeRateTable;

        public void CopyTo(CompositeRateTable target)
        {
            // Uses CompositeRateTableCopyOptions.Default when no options are given.
            this.DoCopyTo(target, CompositeRateTableCopyOptions.Default);
        }

        public void CopyTo(CompositeRateTable target, CompositeRateTableCopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void ICopyProcessor<CompositeRateTable, CompositeRateTableCopyOptions>.CopyTo(CompositeRateTable target, CompositeRateTableCopyOptions options)
        {
            // Returns without touching the target when neither content nor elements are requested.
            if (!options.Content && !options.Elements)
                return;

            if (options.Content)
            {
                // Runs before any target element is deleted, so a rejected copy leaves the
                // target's elements as they were.
                EnsureCanOverwrite(target);

                // When elements will also be copied, this deletes only the target elements whose
                // resource is missing from the source or whose source element the filter rejects.
                // A null filter gives null == false, which is false, so nothing is deleted for
                // that reason. When elements are not copied, every target element is removed.
                if (options.Elements)
                    target.Elements.Delete(targetElement =>
                    {
                        var sourceElement = Elements.Find(targetElement.Resource);
                        return sourceElement == null || options.ElementFilter?.Invoke(sourceElement) == false;
                    });
                else
                    target.Elements.DeleteAll();

                // OriginalName is cleared on the exported snapshot before import, so the target
                // does not receive the source's value.
                var content = ExportContent();
                content.OriginalName = null;
                target.ImportContent(content, CoreDataFlags.None);
            }

            if (options.Elements)
            {
                // The filter is applied on top of ItemsToCopy, so an element must pass both to be
                // copied.
                var elements = Elements.ItemsToCopy<CompositeRateTableElement>();
                if (options.ElementFilter != null)
                    elements = elements.Where(options.ElementFilter);

                foreach (var sourceElement in elements)
                {
                    // Elements are matched by Resource. A new element from AddNew and an existing
                    // one put into BeginEdit both finish through the same EndEdit.
                    var targetElement = target.Elements.Find(sourceElement.Resource);
                    if (targetElement == null)
                        targetElement = target.Elements.AddNew();
                    else
                        targetElement.BeginEdit();
                    try
                    {
                        sourceElement.CopyTo(targetElement);
                        targetElement.EndEdit();
                    }
                    catch
                    {
                        // Only the failing element's edit is cancelled before rethrowing; elements
                        // copied earlier in the loop keep their new values.
                        targetElement.CancelEdit();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// targetBase holds this table's base, which the target would take on through the content
        /// import, and sourceBase holds the target's current base. A different base is rejected
        /// when it is the target itself (self reference) or when the target is a base of it
        /// (circular). For example, if this table's base is B and B is built on T, copying into T
        /// throws the circular-reference error.
        /// </summary>
        void EnsureCanOverwrite(CompositeRateTable target)
        {
            this.EnsureSameComponentContext(target);

            var targetBase = this.BaseRateTable;
            var sourceBase = target.BaseRateTable;
            if (sourceBase != targetBase)
            {
                if (target == targetBase)
                    throw new ProPricerException(BOPropertyExceptionMessage.SelfReference_RateTable);
                else if (target.IsBaseOf(targetBase))
                    throw new ProPricerException(BOPropertyExceptionMessage.CircularReference_RateTable);
            }
        }

        /// <summary>
        /// Element collections come from the element manager under SubEntityManager, keyed by this
        /// table.
        /// </summary>
        protected override CompositeRateTableElementCollection ResolveElements()
        {
            return SubEntityManager.Element.ResolveCollection(this);
        }
    }

    public sealed class CompositeRateTableElementCollection : ResourceRateTableElement<CompositeRateTable, CompositeRateTableElementCollection, CompositeRateTableElement, CompositeRateTableElementData, CompositeRateTableElementDataBuffer, BOEditContext<CompositeRateTableElementDataBuffer>>.BMCollection
    {
        CompositeRateTableElementCollection() { }
    }
}
