/*
 * RateBand is a uniquely named library entity with a name, a description and access tags. Its data
 * lives in a RateBandDataBuffer. The standard-buffer helpers fill that buffer for a new entity,
 * load it from RateBandData and write it back, and compare it with the edit context's original
 * buffer to set the Master modification flag. Name and Description read and write the buffer
 * through shared singleton property descriptors. The nested Descriptor also returns those
 * descriptors by property id, and the validation rules use them to require a unique name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model;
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
    public sealed class RateBand : UniqueNamedEntity<Library, RateBandLibrary, RateBand, RateBandData, RateBandDataBuffer, BOEditContext<RateBandDataBuffer>>.BMObject,
        IStandardObject,
        IIdProvider,
        VALNOTEC.Core.IIdProvider<EntityId>,
        IEditableNameProvider,
        INameProvider,
        IEditableDescriptionProvider,
        IDescriptionProvider,
        Core.ICopyProcessor<RateBand, CopyOptions>,
        ICopyable<RateBand>,
        IAccessTagTarget,
        IAccessTagNode
    {
        /// <summary>
        /// Defines RateBand-specific data flags.
        /// </summary>
        internal sealed class DataFlags : BusinessEntity.DataFlags
        {
            /// <summary>
            /// Identifies the RateBand access tags data.
            /// </summary>
            internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;
            /// <summary>
            /// Identifies all RateBand data.
            /// </summary>
            internal const CoreDataFlags All = Master | AccessTags;
        }


        #region Construction

        /// <summary>
        /// Private, so code outside this class cannot construct a RateBand with new.
        /// </summary>
        private RateBand()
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
        /// Loads the base content from source before copying the standard fields into the buffer;
        /// PushContent mirrors this in the other direction.
        /// </summary>
        protected override void UpdateContent(RateBandData source)
        {
            base.UpdateContent(source);
            BOStandardDataBuffer.UpdateContent(dataBuffer, source);
        }

        protected override void PushContent(RateBandData target)
        {
            base.PushContent(target);
            BOStandardDataBuffer.PushContent(dataBuffer, target);
        }

        #endregion

        #region Propagation

        /// <summary>
        /// Master data equality covers only what BOStandardDataBuffer.Equals compares.
        /// </summary>
        private static bool MasterDataEquals(RateBandDataBuffer x, RateBandDataBuffer y)
        {
            return BOStandardDataBuffer.Equals(x, y);
        }

        protected override void UpdateModificationFlags()
        {
            base.UpdateModificationFlags();
            // The Master flag tracks the difference from the original buffer, not the history of
            // edits: renaming "X" to "Y" sets it, and renaming back to "X" clears it again.
            editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }

        #endregion

        #region Validation

        /// <summary>
        /// One static array is shared by every RateBand: a name is required and must be unique, and
        /// both rules check it through the shared Name descriptor.
        /// </summary>
        private static readonly BOValidationRule[] rules =
        {
            new BORequiredPropertyRule(NameProperty.GetDescriptor()),
            new BOUniqueNameRule(NameProperty.GetDescriptor())
        };

        #endregion

        protected override BOValidationRule[] GetValidationRules()
        {
            // Returns the shared array itself, not a copy, so changing its entries would affect
            // all instances.
            return rules;
        }



        #region Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            // Reads and writes go through the shared descriptor, the same object Descriptor
            // returns for PropertyIds.Name, rather than touching the buffer directly.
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



        #region CopyOptions

        public void CopyTo(RateBand target)
        {
            // Uses CopyOptions.Default; the overload below accepts explicit options.
            Core.Extensions.DoCopyTo(this, target, CopyOptions.Default);
        }

        public void CopyTo(RateBand target, CopyOptions options)
        {
            Core.Extensions.DoCopyTo(this, target, options);
        }

        /// <summary>
        /// Explicit copy-processor implementation: when options.Content is false nothing is copied;
        /// otherwise this entity's exported content is imported into target with
        /// CoreDataFlags.None.
        /// </summary>
        void Core.ICopyProcessor<RateBand, CopyOptions>.CopyTo(RateBand target, CopyOptions options)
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
        /// Contains all descriptors for the RateBand class.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            /// <summary>
            /// Maps the Name and Description ids to the shared descriptors; any other id falls back
            /// to the base lookup.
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
        /// Describes RateBand.Name.
        /// </summary>
        public sealed class NameProperty : BONamePropertyDescriptor<RateBand>
        {
            /// <summary>
            /// Single shared instance; the private constructor makes GetDescriptor the only way to
            /// obtain a NameProperty.
            /// </summary>
            static readonly NameProperty sharedDescriptor = new NameProperty();

            [DebuggerStepThrough]
            public static NameProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private NameProperty()
            {
            }

            protected override BOPropertyValue<string> CoreGetValue(RateBand component)
            {
                // Reads the entity's working buffer rather than the edit context's original one.
                RateBandDataBuffer dataBuffer = component.dataBuffer;
                return dataBuffer.Name;
            }

            protected override void CoreSetValue(RateBand component, BOPropertyValue<string> value)
            {
                RateBandDataBuffer dataBuffer = component.dataBuffer;
                // Only value.Value is stored in the buffer.
                dataBuffer.Name = value.Value;
            }
        }

        /// <summary>
        /// Describes RateBand.Description.
        /// </summary>
        public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<RateBand>
        {
            /// <summary>
            /// Same singleton pattern as NameProperty.
            /// </summary>
            static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

            [DebuggerStepThrough]
            public static DescriptionProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private DescriptionProperty()
            {
            }

            protected override BOPropertyValue<string> CoreGetValue(RateBand component)
            {
                RateBandDataBuffer dataBuffer = component.dataBuffer;
                return dataBuffer.Description;
            }

            protected override void CoreSetValue(RateBand component, BOPropertyValue<string> value)
            {
                RateBandDataBuffer dataBuffer = component.dataBuffer;
                dataBuffer.Description = value.Value;
            }
        }

        #endregion
    }
}
