/*
 * Defines the generic base for saved selections: an entity whose edited data is a scalar buffer
 * plus a child collection of criteria items, and which turns those criteria into an object filter.
 * Loading and saving run through UpdateContent and PushContent. In both, the buffer is always
 * transferred and the criteria only when the Master1 flag is set. Edits to the buffer raise the
 * Master flag. Edits to the criteria raise Master1 and invalidate the Criteria rule. When an edit
 * starts, the filter built from the pre-edit criteria is kept. GetFilter returns that stored
 * filter during the edit, while GetActualFilter builds a new filter from the current criteria.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.Selection;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
    public abstract class Selection<TParent, TCollection, TObject, TData, TDataBuffer> : UniqueNamedEntity<TParent, TCollection, TObject, TData, TDataBuffer, SelectionEditContext<TDataBuffer>>
        where TParent : class, ICoreObject, IIdProvider
        where TCollection : Selection<TParent, TCollection, TObject, TData, TDataBuffer>.BMCollection
        where TObject : Selection<TParent, TCollection, TObject, TData, TDataBuffer>.BMObject
        where TData : SelectionData
        where TDataBuffer : SelectionDataBuffer
    {
        protected Selection()
        {
        }

        #region Nested Types

        #region BMCollection

        /// <summary>
        /// Base for the collection that holds selection objects. It is exposed to callers through
        /// ISelectionCollection&lt;TObject&gt;.
        /// </summary>
        public abstract class BMCollection : UniqueNamedEntity<TParent, TCollection, TObject, TData, TDataBuffer, SelectionEditContext<TDataBuffer>>.BMCollection
            , ISelectionCollection<TObject>
        {
            private protected BMCollection()
            {
            }
        }

        #endregion // BMCollection

        #region BMObject

        /// <summary>
        /// Base for one selection object. It owns the criteria child collection and exposes
        /// filtering, field lookup and copying over its content.
        /// </summary>
        public abstract class BMObject : UniqueNamedEntity<TParent, TCollection, TObject, TData, TDataBuffer, SelectionEditContext<TDataBuffer>>.BMObject
            , ISelection
            , ICopyable<TObject>
            , ISelectionFieldProvider
            , ICopyProcessor<TObject, CopyOptions>
        {
            /// <summary>
            /// Child collection of criteria items, with this object as its parent. It is created in
            /// OnInitializeNew or UpdateContent and released in DisposeChildContent.
            /// </summary>
            private SelectionCriteria criteria;

            #region Initialization

            private protected BMObject()
            {
            }

            #endregion // Initialization

            #region ISelection

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] ISelectionCollection<ISelection> ISelection.ParentCollection => (ISelectionCollection<ISelection>)parentCollection;
            #endregion // ISelection

            #region Private Members

            /// <summary>
            /// Base initialization runs first. Then the data buffer gets its new-object defaults,
            /// and the criteria collection is created with this object as parent.
            /// </summary>
            protected override void OnInitializeNew()
            {
                base.OnInitializeNew();

                dataBuffer.InitializeNew();
                ChildEntity<ISelection, SelectionCriteria, SelectionCriteriaItem, SelectionCriteriaItemData, SelectionCriteriaItemDataBuffer, BOEditContext<SelectionCriteriaItemDataBuffer>>.BMCollection
                    .Initialize(ref criteria, this);
            }

            protected override void UpdateContent(TData source)
            {
                dataBuffer.UpdateContent(source);

                // Criteria are applied only when the source carries the Master1 flag, so a load
                // carrying only the Master flag leaves the current criteria collection as it is.
                if (source.dataFlags[CoreDataFlags.Master1])
                {
                    ChildEntity<ISelection, SelectionCriteria, SelectionCriteriaItem, SelectionCriteriaItemData, SelectionCriteriaItemDataBuffer, BOEditContext<SelectionCriteriaItemDataBuffer>>.BMCollection
                        .InitializeOrUpdate(ref criteria, this, source.Criteria);
                }
            }

            protected override void PushContent(TData target)
            {
                dataBuffer.PushContent(target);

                // The same Master1 flag decides whether criteria are written, which mirrors
                // UpdateContent.
                if (target.dataFlags[CoreDataFlags.Master1])
                {
                    target.Criteria = criteria.GetContent();
                }
            }

            protected override void UpdateModificationFlags()
            {
                // Covers only the scalar buffer. Criteria changes are tracked separately through
                // Master1 in OnChildCollectionEdited.
                editContext.SetModificationFlags(CoreDataFlags.Master, !dataBuffer.DataEquals(editContext.OriginalDataBuffer));
            }

            /// <summary>
            /// Any edit to the criteria collection marks Master1 as modified, so PushContent
            /// includes the criteria. It also invalidates the Criteria property so its rules run
            /// again.
            /// </summary>
            protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e)
            {
                editContext.SetModificationFlags(CoreDataFlags.Master1, true);
                ValidationManager.Invalidate(PropertyIds.Criteria);
            }

            protected override void DeleteChildContent(IUndoContext undoContext)
            {
                // The criteria children are handled before the base content. The same
                // child-then-base order is used in DisposeChildContent.
                DeleteChildContent(criteria, undoContext);
                base.DeleteChildContent(undoContext);
            }

            protected override void DisposeChildContent()
            {
                Dispose(ref criteria);
                base.DisposeChildContent();
            }

            internal abstract bool ContainsField(Field field);
            internal abstract Field GetField(string name, System.Type valueType, SelectionFieldCategory category);

            protected override void InitializeEditContext()
            {
                base.InitializeEditContext();

                // A filter is stored only when a pre-edit buffer exists. It is built from the
                // criteria as they are before any edit, and GetFilter returns it for the rest of
                // the edit.
                if (editContext.OriginalDataBuffer != null)
                {
                    editContext.OriginalFilter = CreateFilter();
                }
            }

            protected override BOValidationRule[] GetValidationRules()
            {
                return Rules.GetRules();
            }

            #endregion // Private Members

            #region Public Members

            public string Name
            {
                get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
                set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
            }

            public string Description
            {
                get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
                set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
            }

            public SelectionCriteria Criteria
            {
                get
                {
                    EnsureIsAccessible();
                    return criteria;
                }
            }
            #endregion // Public Members

            #region ISelectionFieldProvider

            bool ISelectionFieldProvider.ContainsField(Field field)
            {
                return ContainsField(field);
            }

            Field ISelectionFieldProvider.GetField(string name, System.Type valueType, SelectionFieldCategory category)
            {
                return GetField(name, valueType, category);
            }

            #endregion // ISelectionFieldProvider

            #region IFilteredSelection

            /// <summary>
            /// Answers false while the object is being edited. Otherwise every criteria item's
            /// field must support sourceType. An empty criteria list therefore answers true.
            /// </summary>
            public bool IsApplicableFor(System.Type sourceType)
            {
                if (sourceType == null)
                {
                    throw new ArgumentNullException(nameof(sourceType));
                }

                using (this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();

                    if (IsEditing())
                    {
                        return false;
                    }

                    foreach (SelectionCriteriaItem item in Criteria.items)
                    {
                        if (!item.Field.IsSupported(sourceType))
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }

            /// <summary>
            /// While editing, validation runs first. The filter is then built from the current,
            /// possibly unsaved, criteria.
            /// </summary>
            public System.Func<object, bool> GetActualFilter()
            {
                using (this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();

                    if (IsEditing())
                    {
                        ValidationManager.Validate();
                    }

                    return CreateFilter();
                }
            }

            /// <summary>
            /// Fails the state check for a new object. During an edit it returns the filter
            /// captured in InitializeEditContext, and outside an edit it builds one from the
            /// current criteria.
            /// </summary>
            public System.Func<object, bool> GetFilter()
            {
                using (this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();
                    EnsureStateCondition(!IsNew());

                    return editContext != null
                        ? editContext.OriginalFilter
                        : CreateFilter();
                }
            }

            /// <summary>
            /// Wraps the object-typed filter as a typed delegate. This works because a method
            /// taking object can bind to a delegate taking any reference type, which is why TSource
            /// is constrained to class.
            /// </summary>
            public System.Func<TSource, bool> GetFilter<TSource>() where TSource : class
            {
                return new System.Func<TSource, bool>(this.GetFilter().Invoke);
            }

            private System.Func<object, bool> CreateFilter()
            {
                return SelectionFilterBuilder.GetFilter(criteria);
            }

            #endregion // IFilteredSelection

            #region ICopyable<TObject>

            public void CopyTo(TObject target)
            {
                CopyTo(target, CopyOptions.Default);
            }

            /// <summary>
            /// Casts this to TObject so the generic copy routine receives the concrete type. The
            /// actual copy is carried out by the ICopyProcessor implementation below.
            /// </summary>
            public void CopyTo(TObject target, CopyOptions options)
            {
                ((TObject)(object)this).DoCopyTo(target, options);
            }

            void ICopyProcessor<TObject, CopyOptions>.CopyTo(TObject target, CopyOptions options)
            {
                // When the Content option is off, nothing is copied and the target stays as it
                // was.
                if (!options.Content)
                {
                    return;
                }

                // Content is moved as exported data, not member by member, and is imported with
                // CoreDataFlags.None.
                target.ImportContent(ExportContent(), CoreDataFlags.None);
            }

            #endregion // ICopyable<TObject>

            #region Nested Types

            internal abstract class DataFlags : Selection.DataFlags
            {
                protected DataFlags()
                {
                }
            }

            public class Descriptor : Selection.Descriptor
            {
                public Descriptor()
                {
                }
            }

            public abstract class Rules : Selection.Rules
            {
                protected Rules()
                {
                }
            }

            public abstract class Properties : Selection.Properties
            {
                protected Properties()
                {
                }
            }

            public abstract class Fields : Selection.Fields
            {
                protected Fields()
                {
                }
            }

            #endregion // Nested Types
        }

        #endregion // BMObject

        #endregion // Nested Types
    }
}
