/*
 * Models one entry of a resource set table: it is keyed by a single ResourceSet and owns a
 * collection of detail rows, each of which may name another resource set. The parent collection
 * keeps an index of elements by resource set. UpdateIndexes refreshes this element's entry in that
 * index, and the unique-key rule reads it to flag a second element with the same resource set.
 * Dependencies are followed through the detail rows: GetUsedTableElements walks outward from this
 * element, IsUsing searches that walk, and copying uses it to refuse self or circular references
 * before importing content. Content moves to and from the data transfer object under the Master
 * and Detail flags.
 */
namespace VALNOTEC.ProPricer.Model
{
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;

[BODescriptorType(typeof(Descriptor))]
[BOBaseModelType(typeof(BOBaseModel.Element))]
[BMDefaultDataFlags(CoreDataFlags.Master | CoreDataFlags.Detail)]
public sealed class ResourceSetTableElement : BusinessEntity<ResourceSetTable, ResourceSetTableElementCollection, ResourceSetTableElement, ResourceSetTableElementData, ResourceSetTableElementDataBuffer, BOEditContext<ResourceSetTableElementDataBuffer>>.BMObject, IAccessTagNode, ICopyProcessor<ResourceSetTableElement, CopyOptions>, ICopyable<ResourceSetTableElement>
{
    /// <summary>
    /// Slot in which the parent collection's resource set index stores this element's handle;
    /// ResourceSetIndexController reads and writes it so the index can find this item again to
    /// update or remove it.
    /// </summary>
    internal BOKeyIndex<ResourceSet, ResourceSetTableElement>.Handle resourceSetIndexHandle;

    private ResourceSetTableElementDetailCollection details;


    // Constructs the object.
    private ResourceSetTableElement()
    {
    }


    internal sealed class DataFlags : BusinessEntity.DataFlags
    {
        internal const CoreDataFlags Details = CoreDataFlags.Detail;
        internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Detail;


        private DataFlags()
        {
        }
    }


    private sealed class Descriptor : BODescriptor
    {
        public Descriptor()
        {
        }


        public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
        {
            return base.GetPropertyDescriptor(propertyId);
        }
    }


    /// <summary>
    /// The parent's indexes are brought current first, so a resource set changed during the edit is
    /// seen. Any element other than this one found under the same resource set then fails the rule.
    /// Example: if two elements are both keyed to resource set A, each finds the other and both
    /// report the error.
    /// </summary>
    internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
    {
        EditManager.UpdateIndexes(this.parentCollection);

        BOKeyIndex<ResourceSet, ResourceSetTableElement>.Enumerator en = this.parentCollection.resourceSetIndex.FindAll(this.dataBuffer.ResourceSet).GetEnumerator();
        try
        {
            while (en.MoveNext())
            {
                // The index also returns this element under its own key, so it is skipped rather
                // than counted as a duplicate.
                if (ReferenceEquals(en.Current, this)) continue;

                sender.SetErrorInfo(this, ref errorInfo);
                return false;
            }
        }
        finally
        {
            ((System.IDisposable)(en)).Dispose();
        }

        return true;
    }


    internal override void UpdateIndexes()
    {
        base.UpdateIndexes();

        // Re-keys this element in the parent's resource set index, since its resource set may have
        // changed since it was added.
        this.parentCollection.resourceSetIndex.Update(this);
    }


    #region 12.3 components

    // Determines the component title.
    protected override string GetComponentTitle()
    {
        return this.ResourceSet.GetNameOrDefault();
    }

    #endregion

    #region 12.4 components

    // Initializes the child collections.
    protected override void OnInitializeNew()
    {
        base.OnInitializeNew();

        ResourceSetTableElementDetailCollection.Initialize(ref this.details, this);
    }

    // Updates the content of this object with <see cref="source"/>.
    protected override void UpdateContent(ResourceSetTableElementData source)
    {
        // The master part carries only the resource set id, which is turned back into an object by
        // resolving it against the parent library's resource sets.
        if (source.dataFlags[CoreDataFlags.Master])
        {
            // Update the properties of the native storage.
            this.dataBuffer.ResourceSet = this.ParentLibrary.ResourceSets.Resolve(source.ResourceSetId);
        }

        if (source.GetDataFlags(CoreDataFlags.Detail))
        {
            // Update the contained entities.
            ResourceSetTableElementDetailCollection.InitializeOrUpdate(ref this.details, this, source.Details);
        }
    }

    // Pushes the content of this contract to its data transfer object counterpart.
    protected override void PushContent(ResourceSetTableElementData target)
    {
        if (target.dataFlags[CoreDataFlags.Master])
        {
            // Update the data transfer object properties.
            target.ResourceSetId = this.dataBuffer.ResourceSet.Id;
        }

        if (target.GetDataFlags(CoreDataFlags.Detail))
        {
            // Update the data transfer object children.
            target.Details = this.details.GetContent();
        }
    }

    #endregion

    #region 12.5 components

    /// <summary>
    /// Master data consists of the resource set reference alone, compared by identity rather than
    /// by value.
    /// </summary>
    private static bool MasterDataEquals(ResourceSetTableElementDataBuffer x, ResourceSetTableElementDataBuffer y)
    {
        return
            ReferenceEquals(x.ResourceSet, y.ResourceSet);
    }

    protected override void UpdateModificationFlags()
    {
        // The Master flag is set whenever the current resource set is a different object from the
        // one in the original data buffer.
        this.editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
    }

    #endregion

    #region 12.6 COMPONENTS.

    /// <summary>
    /// Any edit to the details marks detail data as modified and invalidates Elements, so
    /// ElementsRequiredRule is evaluated again.
    /// </summary>
    protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e)
    {
        this.editContext.SetModificationFlags(CoreDataFlags.Detail, true);
        this.ValidationManager.Invalidate(PropertyIds.Elements);
    }

    #endregion

    #region 12.11 COMPONENTS.

    protected override void DeleteChildContent(IUndoContext undoContext)
    {
        // Child details are deleted before the base content, both within the same undo context.
        CoreComponent.DeleteChildContent(this.details, undoContext);

        base.DeleteChildContent(undoContext);
    }

    #endregion

    #region 12.12 COMPONENTS.

    protected override void DisposeChildContent()
    {
        CoreComponent.Dispose(ref this.details);

        base.DisposeChildContent();
    }

    #endregion

    #region ACCESS TAG SET MIXIN.

    protected override BusinessObject GetAccessTagSetProvider()
    {
        // Access tags come from the referenced resource set; a null data buffer or a null resource
        // set yields null.
        return this.dataBuffer?.ResourceSet;
    }

    #endregion

    #region VALIDATION MIXIN.

    // Contains validation rules for this object.
    private static readonly BOValidationRule[] rules = new BOValidationRule[] {
        new BORequiredPropertyRule(Properties.ResourceSetProperty.GetDescriptor()),
        new BOUniqueKeyRule<ResourceSet>(Properties.ResourceSetProperty.GetDescriptor()),
        new ElementsRequiredRule(),
    };

    protected override BOValidationRule[] GetValidationRules()
    {
        return rules;
    }

    public sealed class ElementsRequiredRule : BOValidationRule
    {
        internal ElementsRequiredRule()
        {
        }


        protected override bool CoreIsDependentOf(BOPropertyId propertyId)
        {
            return propertyId.IsAnyOf(PropertyIds.Elements);
        }


        internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
        {
            // An element with no permanent detail rows fails the rule.
            if ((((ResourceSetTableElement)(component))).Elements.PermanentItemCount > 0)
                return true;

            errorInfo.Message = BOExceptionMessage.ResourceSet_ElementsRequired;
            errorInfo.InvalidProperties.Add(PropertyIds.Elements, BOPropertyDescription.Elements);
            return false;
        }
    }

    #endregion

    #region 9.9 PROPERTIES.

    public sealed class Properties : BusinessObject.Properties
    {
        private Properties()
        {
        }


        public sealed class ResourceSetProperty : BOReferencePropertyDescriptor<ResourceSetTableElement, ResourceSet>
        {
            /// <summary>
            /// A single shared instance is returned by GetDescriptor and used both by the
            /// ResourceSet property and by the validation rules.
            /// </summary>
            private static readonly ResourceSetProperty sharedDescriptor = new ResourceSetProperty();


            [System.Diagnostics.DebuggerStepThrough]
            public static new ResourceSetProperty GetDescriptor()
            {
                return ResourceSetProperty.sharedDescriptor;
            }


            private ResourceSetProperty() : base(PropertyIds.ResourceSet)
            {
            }


            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }


            protected override BOPropertyValue<ResourceSet> CoreGetValue(ResourceSetTableElement component)
            {
                return component.dataBuffer.ResourceSet;
            }


            protected override void CoreSetValue(ResourceSetTableElement component, BOPropertyValue<ResourceSet> value)
            {
                component.dataBuffer.ResourceSet = value.Value;
            }


            /// <summary>
            /// On top of the base checks, the resource set can be replaced only when
            /// EnsureIsNotUsed passes for this element.
            /// </summary>
            protected override void EnsureValidValue(ResourceSetTableElement component, BOPropertyValue<ResourceSet> value)
            {
                base.EnsureValidValue(component, value);

                component.EnsureIsNotUsed();
            }
        }
    }

    public ResourceSet ResourceSet
    {
        get
        {
            return Properties.ResourceSetProperty.GetDescriptor().GetValue(this);
        }

        set
        {
            Properties.ResourceSetProperty.GetDescriptor().SetValue(this, value);
        }
    }

    // Gets the child collection 'Elements'.
    public ResourceSetTableElementDetailCollection Elements
    {
        get
        {
            // The details are handed out only inside a synchronization scope and after the
            // accessibility check.
            using (this.OpenSynchronizationScope())
            {
                this.EnsureIsAccessible();

                return this.details;
            }
        }
    }

    #endregion

#region 14.5 USED DEPENDENCIES.

    /// <summary>
    /// The reverse of IsUsing: it is true when other depends on this element, and false for null.
    /// </summary>
    public bool IsUsedBy(ResourceSetTableElement other)
    {
        return other != null && other.IsUsing(this);
    }


    /// <summary>
    /// Returns true only when other is a different, non-new element of the same parent and appears
    /// among the elements reached through this element's details. Example: if A's details name
    /// resource set B, and B's element names resource set C, then A is using the element for C.
    /// </summary>
    public bool IsUsing(ResourceSetTableElement other)
    {
        using (this.OpenSynchronizationScope())
        {
            if (other != null && !ReferenceEquals(other, this) && !other.IsNew() && other.Parent == this.Parent)
            {
                foreach (ResourceSetTableElement resourceSetTableElement in this.GetUsedTableElements())
                {
                    if (ReferenceEquals(resourceSetTableElement, other))
                        return true;
                }
            }

            return false;
        }
    }


    /// <summary>
    /// Performs a breadth-first walk in which visited also serves as the work queue. As Put appends
    /// newly reached elements, index i moves forward over them, so each element is expanded once
    /// and cycles end. This element is added before the loop, so reaching it again never yields it.
    /// Results are produced lazily.
    /// </summary>
    private IEnumerable<ResourceSetTableElement> GetUsedTableElements()
    {
        // Sized to the collection, because at most every sibling element can be visited.
        var visited = new VALNOTEC.Core.Collections.SetBuffer<ResourceSetTableElement>(this.ParentCollection.Count);
        visited.Add(this);

        for (int i = 0; i < visited.Count; i++)
        {
            ResourceSetTableElement sample = visited.GetAt(i);

            foreach (ResourceSetTableElementDetail element in sample.Elements.items)
            {
                ResourceSet resourceSet = element.ResourceSet;
                if (resourceSet == null)
                    continue;

                // Can be null when no element exists for the row's resource set; such a null is
                // skipped.
                var resourceSetTableElement = this.GetElement(resourceSet);
                if (resourceSetTableElement == null)
                    continue;

                // Elements already held in visited are neither yielded nor queued again.
                if (visited.Put(resourceSetTableElement))
                    yield return resourceSetTableElement;
            }
        }
    }

    #endregion

    /// <summary>
    /// Looks up the sibling element keyed to resourceSet through the parent collection's index.
    /// </summary>
    internal ResourceSetTableElement GetElement(ResourceSet resourceSet)
    {
        return this.ParentCollection.Find(resourceSet);
    }

    // Copies the properties of this component to another target component.
    public void CopyTo(ResourceSetTableElement target)
    {
        this.DoCopyTo(target, CopyOptions.Default);
    }


    // Copies the properties of this component to another target component.
    public void CopyTo(ResourceSetTableElement target, CopyOptions options)
    {
        this.DoCopyTo(target, options);
    }


    /// <summary>
    /// When options.Content is false, nothing is copied. Otherwise the overwrite checks run before
    /// this element's exported content is imported into target.
    /// </summary>
    void ICopyProcessor<ResourceSetTableElement, CopyOptions>.CopyTo(ResourceSetTableElement target, CopyOptions options)
    {
        if (!options.Content) return;

        this.EnsureCanOverwrite(target);
        target.ImportContent(this.ExportContent(), CoreDataFlags.None);
    }


    /// <summary>
    /// Ensures target shares this component context. Each detail's resource set is then checked: it
    /// may not equal target's own resource set, and its element may not already use target.
    /// Example: copying details that name X into the element keyed X throws the self-reference
    /// error.
    /// </summary>
    private void EnsureCanOverwrite(ResourceSetTableElement target)
    {
        this.EnsureSameComponentContext(target);

        foreach (ResourceSetTableElementDetail element in this.Elements.items)
        {
            ResourceSet resourceSet = element.ResourceSet;
            if (resourceSet == null) continue;

            if (ReferenceEquals(resourceSet, target.ResourceSet))
                throw new ProPricerException(BOPropertyExceptionMessage.SelfReference_ResourceSetElement);


            var resourceSetTableElement = this.GetElement(resourceSet);
            if (resourceSetTableElement == null) continue;

            if (resourceSetTableElement.IsUsing(target))
                throw new ProPricerException(BOPropertyExceptionMessage.CircularReference_ResourceSetElement);
        }
    }


    protected override string CoreDebugDisplay()
    {
        // The resource set name is shown as "(none)" when no resource set is assigned.
        string resourceSetName = (this.dataBuffer.ResourceSet != null)? this.dataBuffer.ResourceSet.Name : "(none)";
        return $"ResourceSet: \"{resourceSetName}\" {this.DebugDisplay_State()}";
    }
}
}
