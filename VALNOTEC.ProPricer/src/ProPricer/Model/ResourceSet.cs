/*
 * ResourceSet is a uniquely named library entity with a name, description and access tags. Its
 * buffer handling, modification flag, validation, copying and property descriptors follow the same
 * pattern as RateBand. Its extra member, IsApplicableFor, decides whether the set fits a proposal.
 * It walks this set and every set nested in it through the proposal's resource set table. Each
 * resource reached must have an entry in the proposal's direct rate table whose currency, if set,
 * the proposal supports.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
    [BODescriptorType(typeof(Descriptor))]
    [BOBaseModelType(typeof(BOBaseModel.Library))]
    [BMCollectionSupportsPartialContent(false)]
    public sealed class ResourceSet : UniqueNamedEntity<Library, ResourceSetLibrary, ResourceSet, ResourceSetData, ResourceSetDataBuffer, BOEditContext<ResourceSetDataBuffer>>.BMObject,
        IStandardObject,
        IIdProvider,
        VALNOTEC.Core.IIdProvider<EntityId>,
        IEditableNameProvider,
        INameProvider,
        IEditableDescriptionProvider,
        IDescriptionProvider,
        Core.ICopyProcessor<ResourceSet, CopyOptions>,
        ICopyable<ResourceSet>,
        IAccessTagTarget,
        IAccessTagNode
    {
        /// <summary>
        /// Defines ResourceSet-specific data flags.
        /// </summary>
        internal sealed class DataFlags : BusinessEntity.DataFlags
        {
            /// <summary>
            /// Identifies the ResourceSet access tags data.
            /// </summary>
            internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;
            /// <summary>
            /// Identifies all ResourceSet data.
            /// </summary>
            internal const CoreDataFlags All = Master | AccessTags;
        }


        #region Construction

        /// <summary>
        /// Private, so code outside this class cannot construct a ResourceSet with new.
        /// </summary>
        private ResourceSet()
        {
        }

        #endregion

        #region UniqueNamedEntity

        /// <summary>
        /// Base initialisation runs first, then the buffer's standard fields get their new-entity
        /// values.
        /// </summary>
        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();
            BOStandardDataBuffer.InitializeNew(dataBuffer);
        }

        /// <summary>
        /// Base content is loaded before the standard fields; PushContent writes them back in the
        /// same order.
        /// </summary>
        protected override void UpdateContent(ResourceSetData source)
        {
            base.UpdateContent(source);
            BOStandardDataBuffer.UpdateContent(dataBuffer, source);
        }

        protected override void PushContent(ResourceSetData target)
        {
            base.PushContent(target);
            BOStandardDataBuffer.PushContent(dataBuffer, target);
        }

        #endregion

        #region Propagation

        private static bool MasterDataEquals(ResourceSetDataBuffer x, ResourceSetDataBuffer y)
        {
            return BOStandardDataBuffer.Equals(x, y);
        }

        protected override void UpdateModificationFlags()
        {
            base.UpdateModificationFlags();
            // Set when the buffer differs from the edit context's original snapshot, and cleared
            // when it matches again, for example after a description is changed and then restored.
            editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }

        #endregion

        #region Validation

        /// <summary>
        /// Static rules shared by every ResourceSet: the name is required and must be unique, both
        /// checked through the shared Name descriptor.
        /// </summary>
        private static readonly BOValidationRule[] rules =
        {
            new BORequiredPropertyRule(NameProperty.GetDescriptor()),
            new BOUniqueNameRule(NameProperty.GetDescriptor())
        };

        #endregion

        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }



        #region Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            // Access goes through the shared descriptor, the same object Descriptor returns for
            // PropertyIds.Name.
            get { return NameProperty.GetDescriptor().GetValue(this); }
            set { NameProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get { return DescriptionProperty.GetDescriptor().GetValue(this); }
            set { DescriptionProperty.GetDescriptor().SetValue(this, value); }
        }

        #endregion




        #region IStandardObject

        /// <summary>
        /// The walk is breadth-first, and the first failed check returns false; true comes only
        /// after every reachable set has been processed.
        /// </summary>
        public bool IsApplicableFor(Proposal target)
        {
            // A null proposal is reported as not applicable rather than raising an error.
            if (target == null)
            {
                return false;
            }

            using (Workspace.SynchronizationScope s = this.OpenSynchronizationScope())
            using (OpenScope o = new OpenScope())
            {
                // A set from a different library never applies, whatever it contains.
                if (ParentLibrary != target.Library)
                {
                    return false;
                }

                // The proposal is opened through o before its tables are read, and this set is
                // opened before its table elements are looked up; o is disposed when the method
                // exits.
                o.Open<Proposal>(target);

                ResourceSetTable table = target.ResourceSetTable;
                // Without a resource set table or a direct rate table nothing can be resolved, so
                // the answer is false.
                if (table == null)
                {
                    return false;
                }

                IResourceRateTable rateTable = target.DirectRateTable;
                if (rateTable == null)
                {
                    return false;
                }

                o.Open<ResourceSet>(this);

                // visited doubles as a work queue of nested sets, with i as its read position; the
                // other two buffers keep track of resources and currencies already seen.
                SetBuffer<ResourceSet> visited = new SetBuffer<ResourceSet>(0);
                SetBuffer<Resource> visitedResources = new SetBuffer<Resource>(0);
                SetBuffer<Currency> visitedCurrencies = new SetBuffer<Currency>(0);
                ResourceSetTableElementCollection elements = table.Elements;
                // Processing starts with this set, which is not itself put into visited.
                ResourceSet n = this;
                for (int i = 0; ; )
                {
                    // Every set reached, including nested ones, must have its own element in the
                    // table.
                    ResourceSetTableElement element = elements.Find(n);
                    if (element == null)
                    {
                        return false;
                    }
                    foreach (ResourceSetTableElementDetail detail in element.Elements.items)
                    {
                        if (detail.Category == ResourceSetElementType.ResourceSet)
                        {
                            // Nested sets are only queued here; their contents are checked when
                            // the loop reaches them.
                            visited.Put(detail.ResourceSet);
                        }
                        else
                        {
                            Resource r = detail.Resource;
                            // The rate lookup runs only when Put reports the resource as newly
                            // added, so a resource shared by several sets is looked up once.
                            if (visitedResources.Put(r))
                            {
                                IResourceRateTableElement rateTableElement = rateTable.Elements.Find(r);
                                if (rateTableElement == null)
                                {
                                    return false;
                                }
                                Currency rateCurrency = rateTableElement.RateCurrency;
                                // A null rate currency passes without a check; a non-null one is
                                // tested against target.Supports only when Put reports it newly
                                // added.
                                if (rateCurrency != null &&
                                    visitedCurrencies.Put(rateCurrency) &&
                                    !target.Supports(rateCurrency))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    // Trace: this set holds sets A and B, so visited is [A, B] and i is 0. A is
                    // read next (i becomes 1), then B (i becomes 2). If neither holds nested sets,
                    // i equals visited.Count (2) and the method returns true.
                    if (i == visited.Count)
                    {
                        return true;
                    }
                    n = visited.GetAt(i++);
                }
            }
        }

        #endregion



        #region CopyOptions

        public void CopyTo(ResourceSet target)
        {
            // Uses CopyOptions.Default; the overload below accepts explicit options.
            Core.Extensions.DoCopyTo(this, target, CopyOptions.Default);
        }

        public void CopyTo(ResourceSet target, CopyOptions options)
        {
            Core.Extensions.DoCopyTo(this, target, options);
        }

        /// <summary>
        /// Explicit copy-processor implementation: with options.Content false nothing is copied;
        /// otherwise exported content is imported into target with CoreDataFlags.None.
        /// </summary>
        void Core.ICopyProcessor<ResourceSet, CopyOptions>.CopyTo(ResourceSet target, CopyOptions options)
        {
            // Copy content if required
            if (!options.Content)
            {
                return;
            }
            target.ImportContent(ExportContent(), CoreDataFlags.None);
        }

        #endregion



        #region AccessTags

        public AccessTagSet AccessTags
        {
            // Both access-tag members delegate to the base-class core helpers.
            get { return CoreGetAccessTags(); }
        }

        public void SetAccessTags(SetBuffer<AccessTag> accessTags)
        {
            CoreSetAccessTags(accessTags);
        }

        #endregion




        /// <summary>
        /// Contains all descriptors for the ResourceSet class.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            /// <summary>
            /// Name and Description ids map to the shared descriptors; other ids fall back to the
            /// base lookup.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                {
                    return NameProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.Description)
                {
                    return DescriptionProperty.GetDescriptor();
                }
                return base.GetPropertyDescriptor(propertyId);
            }
        }


        #region Nested types

        /// <summary>
        /// Describes ResourceSet.Name.
        /// </summary>
        public sealed class NameProperty : BONamePropertyDescriptor<ResourceSet>
        {
            /// <summary>
            /// Single shared instance reachable only through GetDescriptor.
            /// </summary>
            static readonly NameProperty sharedDescriptor = new NameProperty();

            public static NameProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private NameProperty()
            {
            }

            protected override BOPropertyValue<string> CoreGetValue(ResourceSet component)
            {
                ResourceSetDataBuffer dataBuffer = component.dataBuffer;
                return dataBuffer.Name;
            }

            protected override void CoreSetValue(ResourceSet component, BOPropertyValue<string> value)
            {
                ResourceSetDataBuffer dataBuffer = component.dataBuffer;
                dataBuffer.Name = value.Value;
            }
        }

        /// <summary>
        /// Describes ResourceSet.Description.
        /// </summary>
        public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<ResourceSet>
        {
            static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

            public static DescriptionProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private DescriptionProperty()
            {
            }

            protected override BOPropertyValue<string> CoreGetValue(ResourceSet component)
            {
                ResourceSetDataBuffer dataBuffer = component.dataBuffer;
                return dataBuffer.Description;
            }

            protected override void CoreSetValue(ResourceSet component, BOPropertyValue<string> value)
            {
                ResourceSetDataBuffer dataBuffer = component.dataBuffer;
                dataBuffer.Description = value.Value;
            }
        }

        #endregion
    }
}
