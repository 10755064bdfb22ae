using System;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Rate table whose content and elements can be copied to another table under copy options, and
	/// which can be flagged as its collection's current table.
	/// </summary>
	public sealed class ScheduledRateTable :
		Core.EntityModels.RateTable<Library, ScheduledRateTableCollection, ScheduledRateTable, Data.Core.DTO.ScheduledRateTableData, Core.DataBuffers.ScheduledRateTableDataBuffer, Core.BOEditContext<Core.DataBuffers.ScheduledRateTableDataBuffer>>.BMObject,
		General.ICurrentTable,
		Core.ICopyProcessor<ScheduledRateTable, ScheduledRateTableCopyOptions>,
		ICopyable<ScheduledRateTable>
	{
		internal ScheduledRateTableElementCollection elements;

		#region Current
		/// <summary>
		/// Gets or sets a value indicating whether the item is 'current'.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the item is 'current'; otherwise, <see langword="false"/>.
		/// </value>
		public bool IsCurrent
		{
			get { return parentCollection.Current == this; }
			// Setting false clears the collection's current table only when this table is the
			// current one.
			set { if (value || parentCollection.Current == this) parentCollection.SetCurrent(value ? this : null); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		General.ICurrentTableContainer General.ICurrentTable.Container
		{
			get { return parentCollection; }
		}
		#endregion


		#region Content
		protected sealed override void OnDispose()
		{
			// Clears the cached field directly rather than calling SetCurrent, so disposal opens
			// no transaction, takes no lock and records no undo step.
			if (parentCollection.current == this)
				parentCollection.current = null;

			base.OnDispose();
		}
		#endregion


		#region Constructors
		ScheduledRateTable()
		{
		}
		#endregion


		#region Entity management
        internal new ProPricer.Model.Core.Managers.ScheduledRateTableManager SubEntityManager
        {
            // The cast assumes the parent collection's manager is always a
            // ScheduledRateTableManager; any other manager throws InvalidCastException.
            get { return (ProPricer.Model.Core.Managers.ScheduledRateTableManager)parentCollection.Manager; }
        }
		#endregion


		#region Copying
		public override Data.FolderCategory ParentFolderType
		{
			get
			{
				return Data.FolderCategory.ScheduledRateTable;
			}
		}

        public void CopyTo(ScheduledRateTable target)
        {
            Core.Extensions.DoCopyTo<ScheduledRateTable, ScheduledRateTableCopyOptions>(this, target, ScheduledRateTableCopyOptions.Default);
        }

        public void CopyTo(ScheduledRateTable target, ScheduledRateTableCopyOptions options)
        {
            Core.Extensions.DoCopyTo<ScheduledRateTable, ScheduledRateTableCopyOptions>(this, target, options);
        }

        void Core.ICopyProcessor<ScheduledRateTable, ScheduledRateTableCopyOptions>.CopyTo(ScheduledRateTable target, ScheduledRateTableCopyOptions options)
        {
            // if Content and Elements are false, nothing to do
            if (!options.Content && !options.Elements)
            {
                return;
            }


            // handle Content first since Elements can be dependent on Content
            if (options.Content)
            {
                // remove Elements that are not being copied
                if (options.Elements)
                {
                    // A target element is removed when the source has no element of the same name,
                    // or when the filter rejects the source element.
                    Func<ScheduledRateTableElement, bool> predicateToRemove = targetElement =>
                    {
                        var sourceElement = Elements.Find(targetElement.Name);
                        return sourceElement == null || options.ElementFilter != null && !options.ElementFilter(sourceElement);
                    };

                    target.Elements.Delete(predicateToRemove);
                }
                else // remove all Elements
                {
                    target.Elements.DeleteAll();
                }
                
                // Content is imported only after the target elements have been pruned.
                target.ImportContent(
                    ExportContent(), 
                    Data.Core.CoreDataFlags.None);
            }
            
            // overwrite the rest of the Elements
            if (options.Elements)
            {
                // The same filter applies here as in the pruning step, so an element the filter
                // rejects is neither kept nor copied.
                var itemsToCopy = from e in General.Extensions.ItemsToCopy(Elements)
                            where options.ElementFilter == null || options.ElementFilter(e)
                                  select e;
                                  

                foreach (var from in itemsToCopy)  
                {
                    // use with existing or create new
                    var to = target.Elements.Find(from.Name);
                    if (to == null)
                    {
                        to = target.Elements.AddNew();
                    }
                    else
                    {
                        to.BeginEdit();
                    }

                    try
                    { 
                        from.CopyTo(to);
                        to.EndEdit();
                    }
                    catch
                    {
                        // Undoes the pending edit or new element, then rethrows; elements copied
                        // in earlier iterations keep their changes.
                        to.CancelEdit();
                        throw;
                    }
                }
            }
        }
		#endregion


		/// <summary>
		/// Gets the value for the 'Elements' child collection property.
		/// </summary>
		/// <value>
		/// <see cref="ScheduledRateTableElementCollection"/> containing the rate table elements.
		/// </value>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ScheduledRateTableElementCollection Elements
		{
			get { return SubEntityManager.Element.ResolveCollection(this); }
		}
	}
}
