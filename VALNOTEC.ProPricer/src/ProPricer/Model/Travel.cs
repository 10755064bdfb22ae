/*
 * Defines a business object whose state is a data buffer holding a name and a description, plus a
 * set of access tags. Content moves between that buffer and a data object through UpdateContent
 * and PushContent, each calling the base first and then the shared standard-buffer helper.
 * Modification tracking compares the live buffer with the edit context's original buffer.
 * Validation requires a name that is present and unique. Name and Description are read and written
 * through single shared property descriptors that touch the buffer directly, and copying exports
 * this object's content and imports it into the target.
 */
namespace VALNOTEC.ProPricer.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.General;
    using VALNOTEC.ProPricer.Model.General.Rules;
    using VALNOTEC.ProPricer.Model.Operations;

    [BODescriptorType(typeof(Descriptor))]
    [BOBaseModelType(typeof(BOBaseModel.Library))]
    [BMCollectionSupportsPartialContent(false)]
    public sealed class Travel : UniqueNamedEntity<Library, TravelLibrary, Travel,
        TravelData, TravelDataBuffer, BOEditContext<TravelDataBuffer>>.BMObject,
        IStandardObject, ICopyable<Travel>, IAccessTagTarget, ICopyProcessor<Travel, CopyOptions>, VALNOTEC.ProPricer.Data.INameProvider, VALNOTEC.ProPricer.Data.IDescriptionProvider
    {
        #region DataFlags

        /// <summary>
        /// Adds the AccessTags flag to the inherited flags; All is redeclared with new as the union
        /// of Master and AccessTags, hiding the base value.
        /// </summary>
        internal new sealed class DataFlags : BusinessEntity.DataFlags
        {
            // Data
            internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;

            // Composed flags
            internal new const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.AccessTags;
        }

        #endregion

        #region Constructor

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1811:AvoidUncalledPrivateCode", Justification = "Instantiated via factory")]
        private Travel()
        { }

        #endregion

        #region Initialization

        protected override void OnInitializeNew()
        {
            // The base is initialized before the standard helper initializes this object's buffer.
            base.OnInitializeNew();

            BOStandardDataBuffer.InitializeNew(dataBuffer);
        }

        #endregion

        #region Content Updater Methods

        protected override void UpdateContent(TravelData source)
        {
            base.UpdateContent(source);

            // Base content is loaded from source first, then the helper copies the standard buffer
            // fields; PushContent below runs the same two steps toward the target.
            BOStandardDataBuffer.UpdateContent(dataBuffer, source);
        }

        protected override void PushContent(TravelData target)
        {
            base.PushContent(target);

            BOStandardDataBuffer.PushContent(dataBuffer, target);
        }

        #endregion

        #region Data Equality Methods

        /// <summary>
        /// Equality of master data is left wholly to the standard buffer comparison, so only fields
        /// that comparison covers can mark the object as changed.
        /// </summary>
        private static bool MasterDataEquals(TravelDataBuffer x, TravelDataBuffer y)
        {
            return (BOStandardDataBuffer.Equals(x, y));
        }

        #endregion

        #region Modification Tracking

        protected override void UpdateModificationFlags()
        {
            base.UpdateModificationFlags();

            // The Master flag takes the inequality result, so renaming an object and then typing
            // the old name back gives false again.
            editContext.SetModificationFlags(CoreDataFlags.Master,
                !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }

        #endregion

        #region Validation

        /// <summary>
        /// One static array serves every instance, and GetValidationRules hands out this same array
        /// on each call, so changing an element would change validation for all objects of this
        /// type.
        /// </summary>
        private static readonly BOValidationRule[] rules =
        {
            new BORequiredPropertyRule(NameProperty.GetDescriptor()),
            new BOUniqueNameRule(NameProperty.GetDescriptor())
        };

        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        #endregion

        #region Descriptor

        /// <summary>
        /// Resolves the Name and Description ids to this class's shared descriptors and passes
        /// every other id on to the base descriptor.
        /// </summary>
        [BODescriptionId("Destination")]
        private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                    return NameProperty.GetDescriptor();

                if (propertyId == PropertyIds.Description)
                    return DescriptionProperty.GetDescriptor();

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion

        #region Public Properties

        #region Name

        public string Name
        {
            // Reads and writes go through the descriptor rather than the buffer, so the base
            // descriptor's GetValue and SetValue logic runs around CoreGetValue and CoreSetValue.
            get { return NameProperty.GetDescriptor().GetValue(this); }
            set { NameProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class NameProperty : BONamePropertyDescriptor<Travel>
        {
            private static readonly NameProperty sharedDescriptor = new NameProperty();

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Reviewed.")]
            public static NameProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            /// <summary>
            /// An explicit static constructor, even an empty one, stops the type being marked
            /// beforefieldinit, so sharedDescriptor is created when the class is first used rather
            /// than at a time the runtime picks.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Explicit static constructor required due to circular dependency in static initialization")]
            static NameProperty()
            { }

            private NameProperty()
            { }

            protected override BOPropertyValue<string> CoreGetValue(Travel component)
            {
                return component.dataBuffer.Name;
            }

            protected override void CoreSetValue(Travel component, BOPropertyValue<string> value)
            {
                // Only value.Value is stored; the wrapper itself is not kept in the buffer.
                component.dataBuffer.Name = value.Value;
            }
        }

        #endregion

        #region Description

        public string Description
        {
            get { return DescriptionProperty.GetDescriptor().GetValue(this); }
            set { DescriptionProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Follows the same pattern as NameProperty, backed by the buffer's Description field.
        /// </summary>
        public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<Travel>
        {
            private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Reviewed.")]
            public static DescriptionProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Explicit static constructor required due to circular dependency in static initialization")]
            static DescriptionProperty()
            { }

            private DescriptionProperty()
            { }

            protected override BOPropertyValue<string> CoreGetValue(Travel component)
            {
                return component.dataBuffer.Description;
            }

            protected override void CoreSetValue(Travel component, BOPropertyValue<string> value)
            {
                component.dataBuffer.Description = value.Value;
            }
        }

        #endregion

        #endregion

        #region Public Methods

        #region ICopyable Implementation

        /// <summary>
        /// Both public overloads hand the work to DoCopyTo; this one supplies CopyOptions.Default.
        /// </summary>
        public void CopyTo(Travel target)
        {
            this.DoCopyTo(target, CopyOptions.Default);
        }

        public void CopyTo(Travel target, CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void ICopyProcessor<Travel, CopyOptions>.CopyTo(Travel target, CopyOptions options)
        {
            // When the options do not ask for content, the target is left as it was.
            if (!options.Content)
            {
                // There's nothing to do!
                return;
            }

            // The target receives this object's exported content through ImportContent, with
            // CoreDataFlags.None as the flags argument, rather than by sharing or assigning the
            // buffer.
            target.ImportContent(ExportContent(), CoreDataFlags.None);
        }

        #endregion

        #region IAccessTagTarget Implementation

        /// <summary>
        /// Evaluated on every read by calling CoreGetAccessTags.
        /// </summary>
        public AccessTagSet AccessTags => CoreGetAccessTags();

        public void SetAccessTags(VALNOTEC.Core.Collections.SetBuffer<AccessTag> accessTags)
        {
            CoreSetAccessTags(accessTags);
        }
        #endregion

        #endregion
    }
}
