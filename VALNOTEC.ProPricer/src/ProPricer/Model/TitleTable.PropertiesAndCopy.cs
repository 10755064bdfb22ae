/*
 * Routes the table's public properties through their shared descriptors and copies one title table
 * into another. A copy can replace the table's own content, copy its titles, or do both. Titles
 * are matched by name: existing target titles are edited in place and missing ones are added. When
 * both are requested, target titles that have no surviving source counterpart are deleted first.
 * Titles are then copied in an order taken from the parent-title link.
 */
using System.Collections.Generic;
using System.Linq;

using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class TitleTable
    {
        /// <summary>
        /// Direct property access goes through the same descriptors that generic descriptor-based
        /// access uses.
        /// </summary>
        public string Name
        {
            get { return NameProperty.GetDescriptor().GetValue(this); }
            set { NameProperty.GetDescriptor().SetValue(this, value); }
        }

        public string Description
        {
            get { return DescriptionProperty.GetDescriptor().GetValue(this); }
            set { DescriptionProperty.GetDescriptor().SetValue(this, value); }
        }

        public Folder ParentFolder
        {
            get { return ParentFolderProperty.GetDescriptor().GetValue(this); }
            set { ParentFolderProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Every title table reports the same folder category.
        /// </summary>
        FolderCategory IFolderItem.ParentFolderType { get { return FolderCategory.TitleTable; } }

        public SummaryFieldSortType SortType
        {
            get { return SortTypeProperty.GetDescriptor().GetValue(this); }
            set { SortTypeProperty.GetDescriptor().SetValue(this, value); }
        }

        #region Copy Operations

        #region ICopyable<TitleTable>

        /// <summary>
        /// Copies content from the current entity into a target entity using the default copy options.
        /// </summary>
        /// <param name="target">The title table that content will be copied into.</param>
        public void CopyTo(TitleTable target)
        {
            this.DoCopyTo<TitleTable, TitleTableCopyOptions>(target, TitleTableCopyOptions.Default);
        }

        /// <summary>
        /// Copies content from the current entity into a target entity using the specified copy options.
        /// </summary>
        /// <param name="target">The title table that elements will be copied into.</param>
        /// <param name="options">Options that determine what content to copy.</param>
        public void CopyTo(TitleTable target, TitleTableCopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void ICopyProcessor<TitleTable, TitleTableCopyOptions>.CopyTo(TitleTable target, TitleTableCopyOptions options)
        {
            // When neither content nor elements is requested, the target is left untouched.
            if (!options.Content && !options.Elements)
                return;

            if (options.Content)
            {
                // With both flags set, a target title is deleted only when its name has no source
                // title or the filter rejects that source. For example, with source A and B, a
                // filter that rejects B, and target A, B and C, the titles B and C are deleted and
                // A is kept for updating.
                if (options.Elements)
                    target.Elements.Delete(targetElement =>
                    {
                        Title source = Elements.Find(targetElement.Name);
                        return source == null || (options.ElementFilter != null && !options.ElementFilter(source));
                    });
                else
                    target.Elements.DeleteAll();

                // Runs after the deletions, so the import sees only the surviving titles.
                target.ImportContent(ExportContent(), CoreDataFlags.None);
            }

            if (options.Elements)
            {
                // The candidate set starts from ItemsToCopy and is then narrowed by the optional
                // filter.
                IEnumerable<Title> relevantElements = Elements.ItemsToCopy();
                if (options.ElementFilter != null)
                    relevantElements = relevantElements.Where(options.ElementFilter);

                // Ordered by the same ParentTitle link used for deletions, so a parent's placement
                // in the sequence follows the nesting of titles.
                relevantElements = relevantElements.DependenceOrder(TitleDependency);

                foreach (Title element in relevantElements)
                {
                    Title targetElement = target.Elements.Find(element.Name);
                    // New titles come from AddNew, and existing ones are opened with BeginEdit, so
                    // both paths finish through EndEdit below.
                    if (targetElement == null)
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
                        // Only the failing title's edit is cancelled before the exception is
                        // rethrown; titles copied earlier in the loop keep their changes.
                        targetElement.CancelEdit();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Yields the single parent of a title, or nothing for a root title.
        /// </summary>
        private static IEnumerable<Title> TitleDependency(Title title)
        {
            if (title.ParentTitle != null)
                return Iterators.Single(title.ParentTitle);
            else
                return Iterators.Empty<Title>();
        }

        #endregion

        #endregion
    }
}
