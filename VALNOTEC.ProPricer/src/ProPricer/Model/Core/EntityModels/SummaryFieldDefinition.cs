/*
 * Base for summary field definitions kept in an ordered collection of at most 100 items. Callers
 * can reorder the collection with a position function. The collection also serves as
 * ISummaryFieldValueManager, forwarding standard-value resolution to abstract methods that
 * subclasses supply. Each definition is a uniquely named entity whose properties all read and
 * write through shared core descriptors, and it reports its position from the collection's stored
 * index.
 */
using System;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
    /// <summary>
    /// Self-referencing generic base: TData and TDataBuffer fix the data transfer and buffer types,
    /// and TCollection and TObject are the concrete subclasses of the nested types.
    /// </summary>
    public abstract class SummaryFieldDefinition<TParent, TCollection, TObject, TData, TDataBuffer> : UniqueNamedEntity<TParent, TCollection, TObject, TData, TDataBuffer, BOEditContext<TDataBuffer>>
        where TParent : class, VALNOTEC.ProPricer.Model.General.ICoreObject, VALNOTEC.ProPricer.Data.IIdProvider
        where TCollection : SummaryFieldDefinition<TParent, TCollection, TObject, TData, TDataBuffer>.BMCollection
        where TObject : SummaryFieldDefinition<TParent, TCollection, TObject, TData, TDataBuffer>.BMObject
        where TData : VALNOTEC.ProPricer.Data.Core.DTO.SummaryFieldDefinitionCoreData
        where TDataBuffer : VALNOTEC.ProPricer.Model.Core.DataBuffers.SummaryFieldDefinitionCoreDataBuffer<TData>
    {
        /// <summary>
        /// Ordered list of definitions that also resolves standard values for them.
        /// </summary>
        public abstract class BMCollection : UniqueNamedEntity<TParent, TCollection, TObject, TData, TDataBuffer, BOEditContext<TDataBuffer>>.BMCollection,
            VALNOTEC.ProPricer.Model.General.ISummaryFieldDefinitionList<TObject>,
            VALNOTEC.ProPricer.Model.General.IBusinessObjectCollection<TObject>,
            VALNOTEC.ProPricer.Model.General.IBusinessObjectCollection,
            VALNOTEC.ProPricer.Model.General.ICoreCollection,
            VALNOTEC.ProPricer.Model.General.ICoreComponent,
            VALNOTEC.ProPricer.Model.General.ITrackableComponent,
            VALNOTEC.ProPricer.Model.General.ISecureComponent,
            VALNOTEC.ProPricer.Model.General.IParentContent,
            VALNOTEC.Core.Collections.ICountProvider,
            VALNOTEC.ProPricer.Model.General.ICoreObservableCollection,
            VALNOTEC.ProPricer.Model.General.ICoreCollection<TObject>,
            ISummaryFieldValueManager
        {
            /// <summary>
            /// Base checks run first. The limit is then checked against the current count: with 99
            /// items one more can be added, and the 101st add throws a BCException naming the
            /// limit.
            /// </summary>
            internal override void EnsureCanAdd(object state)
            {
                base.EnsureCanAdd(state);

                if (this.items.Count == 100)
                    throw new VALNOTEC.ProPricer.Model.General.BCException(this, VALNOTEC.ProPricer.General.ExceptionMessage.Format(BOExceptionMessage.MaxItemsLimit.Value, 100, BMObject.GetDescriptor().DefaultDescription.Value));
            }

            /// <summary>
            /// Sealed to true, so subclasses cannot turn ordering off; Position depends on the
            /// stored order.
            /// </summary>
            protected sealed override bool KeepItemOrder()
            {
                return true;
            }

            /// <summary>
            /// Read-only indexer that returns the item typed as TObject.
            /// </summary>
            public TObject this[int index]
            {
                get { return base[index]; }
            }

            /// <summary>
            /// Subclasses supply the lookup of a standard value by id, with or without the field it
            /// belongs to; the explicit interface members below forward here.
            /// </summary>
            protected abstract VALNOTEC.ProPricer.Model.General.ISummaryFieldStandardValue ResolveStandardValue(VALNOTEC.ProPricer.Model.General.ISummaryFieldDefinition field, VALNOTEC.ProPricer.Data.EntityId id);
            protected abstract VALNOTEC.ProPricer.Model.General.ISummaryFieldStandardValue ResolveStandardValue(VALNOTEC.ProPricer.Data.EntityId id);

            /// <summary>
            /// provider maps each item to an int that UpdateItemOrder uses to set the new order.
            /// </summary>
            public void UpdateOrder(Func<TObject, int> provider)
            {
                this.UpdateItemOrder(provider);
            }

            /// <summary>
            /// The collection is its own definition list for the value manager.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            VALNOTEC.ProPricer.Model.General.ISummaryFieldDefinitionList<VALNOTEC.ProPricer.Model.General.ISummaryFieldDefinition> ISummaryFieldValueManager.Definitions { get { return this; } }
            /// <summary>
            /// Explicit forwarders, so the interface reaches the subclass resolvers without making
            /// them public.
            /// </summary>
            VALNOTEC.ProPricer.Model.General.ISummaryFieldStandardValue ISummaryFieldValueManager.ResolveStandardValue(VALNOTEC.ProPricer.Model.General.ISummaryFieldDefinition field, VALNOTEC.ProPricer.Data.EntityId id) { return this.ResolveStandardValue(field, id); }
            VALNOTEC.ProPricer.Model.General.ISummaryFieldStandardValue ISummaryFieldValueManager.ResolveStandardValue(VALNOTEC.ProPricer.Data.EntityId id) { return this.ResolveStandardValue(id); }
        }

        [BOBaseModelType(typeof(BOBaseModel.List))]
        public abstract class BMObject : UniqueNamedEntity<TParent, TCollection, TObject, TData, TDataBuffer, BOEditContext<TDataBuffer>>.BMObject,
            VALNOTEC.ProPricer.Model.General.ISummaryFieldDefinition,
            VALNOTEC.ProPricer.Model.General.IBusinessObject,
            VALNOTEC.ProPricer.Model.General.ICoreEditableObject,
            VALNOTEC.ProPricer.Model.General.ICoreObject,
            VALNOTEC.ProPricer.Model.General.ICoreComponent,
            VALNOTEC.ProPricer.Model.General.ITrackableComponent,
            VALNOTEC.ProPricer.Model.General.ISecureComponent,
            VALNOTEC.ProPricer.Model.General.IBOComponent,
            VALNOTEC.ProPricer.Data.IIdProvider,
            VALNOTEC.Core.IIdProvider<VALNOTEC.ProPricer.Data.EntityId>,
            VALNOTEC.ProPricer.Data.IEditableNameProvider,
            VALNOTEC.ProPricer.Data.INameProvider,
            VALNOTEC.ProPricer.Data.IPositionProvider
        {
            /// <summary>
            /// Subclasses return this definition's standard values; the list is exposed as
            /// ISummaryFieldDefinition.ValueList.
            /// </summary>
            protected abstract VALNOTEC.ProPricer.Model.General.ISummaryFieldStandardValueList<VALNOTEC.ProPricer.Model.General.ISummaryFieldStandardValue> GetValueList();

            /// <summary>
            /// Sealed, so the buffer's defaults are always applied after the base initialization.
            /// </summary>
            protected sealed override void OnInitializeNew()
            {
                base.OnInitializeNew();
                this.dataBuffer.InitializeDefaults();
            }

            /// <summary>
            /// Copies a data transfer object into the buffer; PushContent below copies the other
            /// way.
            /// </summary>
            protected sealed override void UpdateContent(TData source)
            {
                this.dataBuffer.UpdateContent(source);
            }

            protected sealed override void PushContent(TData target)
            {
                this.dataBuffer.PushContent(target);
            }

            /// <summary>
            /// Rules come from the shared summary field core definition.
            /// </summary>
            protected override VALNOTEC.ProPricer.Model.General.BOValidationRule[] GetValidationRules()
            {
                return VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Rules.GetRules();
            }

            public string Name
            {
                get { return VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.NameProperty.GetDescriptor().GetValue(this); }
                set { VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.NameProperty.GetDescriptor().SetValue(this, value); }
            }
            public VALNOTEC.ProPricer.Data.SummaryFieldDataType DataType
            {
                get { return VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.DataTypeProperty.GetDescriptor().GetValue(this); }
                set { VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.DataTypeProperty.GetDescriptor().SetValue(this, value); }
            }
            /// <summary>
            /// Stored as a byte, so the length ranges from 0 to 255.
            /// </summary>
            public byte MaxLength
            {
                get { return VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.MaxLengthProperty.GetDescriptor().GetValue(this); }
                set { VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.MaxLengthProperty.GetDescriptor().SetValue(this, value); }
            }
            public VALNOTEC.ProPricer.Data.SummaryFieldSortType SortType
            {
                get { return VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.SortTypeProperty.GetDescriptor().GetValue(this); }
                set { VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.SortTypeProperty.GetDescriptor().SetValue(this, value); }
            }
            public bool Required
            {
                get { return VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.RequiredProperty.GetDescriptor().GetValue(this); }
                set { VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.RequiredProperty.GetDescriptor().SetValue(this, value); }
            }
            public bool AddToList
            {
                get { return VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.AddToListProperty.GetDescriptor().GetValue(this); }
                set { VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.AddToListProperty.GetDescriptor().SetValue(this, value); }
            }
            public bool PromptToAdd
            {
                get { return VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.PromptToAddProperty.GetDescriptor().GetValue(this); }
                set { VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.PromptToAddProperty.GetDescriptor().SetValue(this, value); }
            }
            /// <summary>
            /// The default is a standard value interface, chosen from this definition's value list.
            /// </summary>
            public VALNOTEC.ProPricer.Model.General.ISummaryFieldStandardValue DefaultValue
            {
                get { return VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.DefaultValueProperty.GetDescriptor().GetValue(this); }
                set { VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.DefaultValueProperty.GetDescriptor().SetValue(this, value); }
            }
            /// <summary>
            /// Reads the stored index under a synchronization scope after an accessibility check,
            /// which may throw. Because KeepItemOrder is true, the index follows the collection
            /// order.
            /// </summary>
            public int Position
            {
                get
                {
                    using var synchronization = this.OpenSynchronizationScope();
                    EnsureIsAccessible();
                    return this.index;
                }
            }
            /// <summary>
            /// ParentCollection typed to implement ISummaryFieldDefinition
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            VALNOTEC.ProPricer.Model.General.ISummaryFieldDefinitionList<VALNOTEC.ProPricer.Model.General.ISummaryFieldDefinition> VALNOTEC.ProPricer.Model.General.ISummaryFieldDefinition.ParentCollection { get { return this.parentCollection; } }

            /// <summary>
            /// ValueList typed to implement ISummaryFieldDefinition
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            VALNOTEC.ProPricer.Model.General.ISummaryFieldStandardValueList<VALNOTEC.ProPricer.Model.General.ISummaryFieldStandardValue> VALNOTEC.ProPricer.Model.General.ISummaryFieldDefinition.ValueList { get { return this.GetValueList(); } }

            /// <summary>
            /// These nested types add no members; they expose the shared core flag, descriptor,
            /// rule and property types under this generic class.
            /// </summary>
            internal abstract class DataFlags : VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.DataFlags
            {
            }

            public class Descriptor : VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Descriptor
            {
            }

            public abstract class Rules : VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Rules
            {
            }

            public abstract class Properties : VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties
            {
            }

        }
    }
}
