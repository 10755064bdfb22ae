/*
 * Holds three model types: the task collection of a proposal, the library collection of resource
 * groups, and the resource group entity itself. TaskCollection creates its summary item buffer in
 * OnPreInitialize, refreshes visibility when permissions or the security mode change, and takes
 * its permissions from the proposal's default task permission info while that is active. It passes
 * each change to the summary field text info before the base handler runs. ResourceGroup reads and
 * writes Name and Description through shared descriptors backed by its data buffer, and it
 * requires a present, unique name. It flags edits by comparing master data, decides through the
 * proposal's rate tables whether it applies, and copies content between groups that share a
 * component context.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Model.Core;

using CORE = VALNOTEC.ProPricer.Model.Core;
using DATA = VALNOTEC.ProPricer.Data;
using DATACORE = VALNOTEC.ProPricer.Data.Core;
using DTO = VALNOTEC.ProPricer.Data.Core.DTO;
using GEN = VALNOTEC.ProPricer.Model.General;
using COLLECTIONS = VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class TaskCollection : CORE.EntityModels.UniqueNamedEntity<VALNOTEC.ProPricer.Model.Proposal, VALNOTEC.ProPricer.Model.TaskCollection, VALNOTEC.ProPricer.Model.Task, DTO.TaskData, CORE.DataBuffers.TaskDataBuffer, CORE.EditContexts.TaskEditContext>.BMCollection, GEN.ISummaryFieldValueList<VALNOTEC.ProPricer.Model.Task>
    {
        /// <summary>
        /// Keeps its default value until OnPreInitialize replaces it with a new SetBuffer built
        /// with argument 0, so code that reads it earlier sees the default.
        /// </summary>
        internal COLLECTIONS.SetBuffer<VALNOTEC.ProPricer.Model.Task> summaryItems = default(COLLECTIONS.SetBuffer<VALNOTEC.ProPricer.Model.Task>);

        private TaskCollection()
        {
        }

        /// <summary>
        /// Hides the base Manager with a cast to TaskManager; if the base manager were any other
        /// type the cast would throw InvalidCastException.
        /// </summary>
        internal new CORE.Managers.TaskManager Manager { get { return (CORE.Managers.TaskManager)base.Manager; } }
        /// <summary>
        /// The task name type is read from the owning proposal's TaskIdTypeInternal each time, so a
        /// change there shows up here at once.
        /// </summary>
        internal DATA.NameType NameType { get { return Parent.TaskIdTypeInternal; } }

        public VALNOTEC.ProPricer.Model.Task AddNew(GEN.IEditClient client, GEN.ITaskAutoNumbersProvider autoNumbersProvider)
        {
            // Passes the edit client and the auto-number provider to AddNewCore unchanged.
            return AddNewCore(client, autoNumbersProvider);
        }

        protected override void OnPreInitialize()
        {
            base.OnPreInitialize();

            // The buffer is created only after the base pre-initialization, so any base step still
            // sees the default value.
            summaryItems = new COLLECTIONS.SetBuffer<VALNOTEC.ProPricer.Model.Task>(0);
        }

        internal void OnPermissionInfoChanged(Task item)
        {
            // A change on one task refreshes only that task's visible state, while a security mode
            // change below refreshes the whole collection.
            UpdateVisibleState(item);
        }

        internal void OnSecurityModeChanged()
        {
            UpdateVisibleState();
        }

        internal void OnDefaultPermissionInfoChanged()
        {
            // The full refresh happens only when the default task permission info is active,
            // because only then does it set the collection's permissions (see GetPermissionsCore);
            // the manager is notified in either case.
            if (Parent.defaultTaskPermissionInfo.IsActive())
            {
                UpdateVisibleState();
            }

            Manager.OnDefaultPermissionInfoChanged();
        }

        protected override DATA.PermissionSet GetPermissionsCore()
        {
            var permissionInfo = Parent.DefaultTaskPermissionInfo;
            // While the proposal's default task permission info is active, the current user's
            // permissions come from it; otherwise the base rules decide.
            return permissionInfo.IsActive() ? permissionInfo.GetCurrentUserPermissions() : base.GetPermissionsCore();
        }

        protected override void OnChanged(GEN.CoreCollectionChangedEventArgs e)
        {
            // The null-conditional skips the text info when none exists, and the cast assumes each
            // changed item is a Task; the base handler runs afterwards in both cases.
            Parent.SubEntityManager.summaryFieldTextInfo?.OnTasksChanged(e.Reason, (Task)e.Item);
            base.OnChanged(e);
        }
    }

    /// <summary>
    /// Collection of resource groups within a library; the private constructor means outside code
    /// cannot create it with new.
    /// </summary>
    public sealed class ResourceGroupLibrary : CORE.EntityModels.UniqueNamedEntity<VALNOTEC.ProPricer.Model.Library, VALNOTEC.ProPricer.Model.ResourceGroupLibrary, VALNOTEC.ProPricer.Model.ResourceGroup, DTO.ResourceGroupData, CORE.DataBuffers.ResourceGroupDataBuffer, CORE.BOEditContext<CORE.DataBuffers.ResourceGroupDataBuffer>>.BMCollection
    {
        private ResourceGroupLibrary()
        {
        }
    }

    /// <summary>
    /// Binds the entity to its nested Descriptor and the library base model, and marks its
    /// collection as not supporting partial content.
    /// </summary>
    [CORE.BODescriptorType(typeof(VALNOTEC.ProPricer.Model.ResourceGroup.Descriptor))]
    [CORE.BOBaseModelType(typeof(CORE.BOBaseModel.Library))]
    [CORE.BMCollectionSupportsPartialContent(false)]
    public sealed class ResourceGroup : CORE.EntityModels.UniqueNamedEntity<VALNOTEC.ProPricer.Model.Library, VALNOTEC.ProPricer.Model.ResourceGroupLibrary, VALNOTEC.ProPricer.Model.ResourceGroup, DTO.ResourceGroupData, CORE.DataBuffers.ResourceGroupDataBuffer, CORE.BOEditContext<CORE.DataBuffers.ResourceGroupDataBuffer>>.BMObject, GEN.IStandardObject, CORE.ICopyProcessor<VALNOTEC.ProPricer.Model.ResourceGroup, Operations.CopyOptions>, Operations.ICopyable<VALNOTEC.ProPricer.Model.ResourceGroup>, VALNOTEC.ProPricer.Data.INameProvider
    {
        /// <summary>
        /// One array shared by all instances and returned by GetValidationRules: a name must be
        /// present and unique, and both rules work through the Name descriptor.
        /// </summary>
        private static readonly GEN.BOValidationRule[] rules =
        {
            new GEN.Rules.BORequiredPropertyRule(NameProperty.GetDescriptor()),
            new GEN.Rules.BOUniqueNameRule(NameProperty.GetDescriptor())
        };

        /// <summary>
        /// Adds AccessTags to the inherited flags, and All hides the base All with Master combined
        /// with AccessTags.
        /// </summary>
        internal sealed new class DataFlags : General.BusinessEntity.DataFlags
        {
            internal const DATA.Core.CoreDataFlags AccessTags = DATA.Core.CoreDataFlags.AccessTags;

            internal new const DATA.Core.CoreDataFlags All = DATA.Core.CoreDataFlags.Master | DataFlags.AccessTags;

            private DataFlags()
            {
            }
        }

        private sealed class Descriptor : VALNOTEC.ProPricer.Model.General.BODescriptor
        {
            /// <summary>
            /// Name and Description ids resolve to this type's shared descriptors; any other id
            /// falls through to the base descriptor.
            /// </summary>
            public override VALNOTEC.ProPricer.Model.General.IBOPropertyDescriptor GetPropertyDescriptor(VALNOTEC.ProPricer.Model.General.BOPropertyId propertyId)
            {
                if (propertyId == VALNOTEC.ProPricer.Model.General.PropertyIds.Name) { return VALNOTEC.ProPricer.Model.ResourceGroup.NameProperty.GetDescriptor(); }
                if (propertyId == VALNOTEC.ProPricer.Model.General.PropertyIds.Description) { return VALNOTEC.ProPricer.Model.ResourceGroup.DescriptionProperty.GetDescriptor(); }

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        public sealed class NameProperty : CORE.BONamePropertyDescriptor<VALNOTEC.ProPricer.Model.ResourceGroup>
        {
            /// <summary>
            /// A single instance serves every group; GetDescriptor always returns it, and the
            /// private constructor keeps it the only one.
            /// </summary>
            private static readonly NameProperty sharedDescriptor = new NameProperty();

            public static ResourceGroup.NameProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private NameProperty()
            {
            }

            protected override GEN.BOPropertyValue<string> CoreGetValue(VALNOTEC.ProPricer.Model.ResourceGroup component)
            {
                return component.dataBuffer.Name;
            }

            protected override void CoreSetValue(VALNOTEC.ProPricer.Model.ResourceGroup component, GEN.BOPropertyValue<string> value)
            {
                // Only the unwrapped Value is stored, so the buffer holds a plain string.
                component.dataBuffer.Name = value.Value;
            }
        }

        public sealed class DescriptionProperty : CORE.BODescriptionPropertyDescriptor<VALNOTEC.ProPricer.Model.ResourceGroup>
        {
            /// <summary>
            /// Works like NameProperty but reads and writes the data buffer's Description.
            /// </summary>
            private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

            public static ResourceGroup.DescriptionProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private DescriptionProperty()
            {
            }

            protected override GEN.BOPropertyValue<string> CoreGetValue(VALNOTEC.ProPricer.Model.ResourceGroup component)
            {
                return component.dataBuffer.Description;
            }

            protected override void CoreSetValue(VALNOTEC.ProPricer.Model.ResourceGroup component, GEN.BOPropertyValue<string> value)
            {
                component.dataBuffer.Description = value.Value;
            }
        }

        private ResourceGroup()
        {
        }

        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();
            // Base initialization runs first, then the standard buffer fields of a new group are
            // set up.
            CORE.BOStandardDataBuffer.InitializeNew(dataBuffer);
        }

        protected override void UpdateContent(DTO.ResourceGroupData source)
        {
            base.UpdateContent(source);
            // Base fields come in first, then the standard fields handled by BOStandardDataBuffer;
            // PushContent below follows the same order toward the DTO.
            CORE.BOStandardDataBuffer.UpdateContent(dataBuffer, source);
        }

        protected override void PushContent(DTO.ResourceGroupData target)
        {
            base.PushContent(target);
            CORE.BOStandardDataBuffer.PushContent(dataBuffer, target);
        }

        private static bool MasterDataEquals(CORE.DataBuffers.ResourceGroupDataBuffer x, CORE.DataBuffers.ResourceGroupDataBuffer y)
        {
            // Master data equality rests entirely on the standard buffer comparison.
            return CORE.BOStandardDataBuffer.Equals(x, y);
        }

        protected override void UpdateModificationFlags()
        {
            base.UpdateModificationFlags();
            // After the base flags are set, the Master flag gets true when the current buffer's
            // master data differs from the edit context's original, and false when they match.
            editContext.SetModificationFlags(DATA.Core.CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }

        protected override GEN.BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        /// <summary>Gets or sets the Name of the Standard Object.</summary>
        public string Name
        {
            // Reads and writes go through the shared descriptor rather than the buffer directly,
            // so any handling in the descriptor's GetValue and SetValue applies.
            get { return NameProperty.GetDescriptor().GetValue(this); }
            set { NameProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>Gets or sets the Description of the Standard Object.</summary>
        public string Description
        {
            get { return DescriptionProperty.GetDescriptor().GetValue(this); }
            set { DescriptionProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>Determines whether a Standard Resource Group is applicable for a certain Quote or Proposal.</summary>
        public bool IsApplicableFor(Proposal target, bool ignoreDefaultFactor = false)
        {
            // A null target returns false before any scope is opened.
            if (target == null)
            {
                return false;
            }

            // Returns true only if every check passes: same library, both a direct rate table and
            // a CER table, a CER element for this group, the default factor found in the factor
            // rate table unless ignored, and for each derivative element a direct rate element, a
            // supported currency and a found factor. The using blocks dispose both scopes on every
            // return.
            using (this.OpenSynchronizationScope())
            using (var dependencyScope = new General.OpenScope())
            {
                // A group from another library is rejected before the target is opened in the
                // dependency scope.
                if (ParentLibrary != target.Library)
                {
                    return false;
                }

                dependencyScope.Open(target);
                var directRateTable = target.DirectRateTable;

                if (directRateTable == null)
                {
                    return false;
                }

                var cerTable = target.CerTable;

                if (cerTable == null)
                {
                    return false;
                }

                // A missing factor rate table does not fail on its own: with a non-null factor and
                // a null table, the null-conditional yields null, the comparison holds and the
                // method returns false.
                var factorRateTable = target.FactorRateTable;
                var cerTableElement = cerTable.Elements.Find(this);

                if (cerTableElement == null)
                {
                    return false;
                }

                dependencyScope.Open(cerTableElement);

                // With ignoreDefaultFactor true, only the CER element's own factor is skipped; the
                // factors of the derivative elements below are still checked.
                if (!ignoreDefaultFactor)
                {
                    var defaultFactor = cerTableElement.Factor;

                    if ((defaultFactor != null) && (factorRateTable?.Elements.Find(defaultFactor) == null))
                    {
                        return false;
                    }
                }

                foreach (var derivativeElement in cerTableElement.DerivativeElements.items)
                {
                    // Each derivative element's resource needs an element in the direct rate
                    // table; if one derivative element out of three lacks one, the result is
                    // false.
                    var directRateTableElement = directRateTable.Elements.Find(derivativeElement.Resource);

                    if (directRateTableElement == null)
                    {
                        return false;
                    }

                    var currency = directRateTableElement.RateCurrency;

                    // A null currency passes, but a set currency must be one that the target
                    // supports.
                    if ((currency != null) && (!target.Supports(currency)))
                    {
                        return false;
                    }

                    var factor = derivativeElement.Factor;

                    if ((factor != null) && (factorRateTable?.Elements.Find(factor) == null))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public void CopyTo(VALNOTEC.ProPricer.Model.ResourceGroup target)
        {
            // Uses CopyOptions.Default and goes through the same DoCopyTo path as the overload
            // below.
            this.DoCopyTo(target, VALNOTEC.ProPricer.Model.Operations.CopyOptions.Default);
        }

        public void CopyTo(VALNOTEC.ProPricer.Model.ResourceGroup target, VALNOTEC.ProPricer.Model.Operations.CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void CORE.ICopyProcessor<VALNOTEC.ProPricer.Model.ResourceGroup, Operations.CopyOptions>.CopyTo(VALNOTEC.ProPricer.Model.ResourceGroup target, Operations.CopyOptions options)
        {
            // When options.Content is false nothing is copied and the target's context is not
            // checked.
            if (!options.Content)
            {
                return;
            }

            EnsureCanOverwrite(target);
            // The target must share this group's component context first; then it receives this
            // group's exported content with CoreDataFlags.None.
            target.ImportContent(ExportContent(), DATA.Core.CoreDataFlags.None);
        }

        private void EnsureCanOverwrite(VALNOTEC.ProPricer.Model.ResourceGroup target)
        {
            this.EnsureSameComponentContext(target);
        }

        public AccessTagSet AccessTags
        {
            // Access tags are read and set through the base CoreGetAccessTags and
            // CoreSetAccessTags members.
            get { return CoreGetAccessTags(); }
        }

        public void SetAccessTags(COLLECTIONS.SetBuffer<AccessTag> accessTags)
        {
            CoreSetAccessTags(accessTags);
        }
    }
}
