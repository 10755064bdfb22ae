/*
 * Defines the library collection of factors and the factor element, which holds only a name and a
 * description. As in the other entity types, each property goes through one shared static
 * descriptor over the private data buffer, and Descriptor maps property ids to those descriptors.
 * The lifecycle overrides load and push the standard buffer fields after the base step and compare
 * them for master-data modification. Copying exports the content of one factor and imports it into
 * another.
 */
using System;
using System.Diagnostics;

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
using ICopyProcessor = VALNOTEC.ProPricer.Model.Core.ICopyProcessor<VALNOTEC.ProPricer.Model.Factor, VALNOTEC.ProPricer.Model.Operations.CopyOptions>;

namespace VALNOTEC.ProPricer.Model {
    #region BM Factors

    #region >> Factor Collection

    /// <summary>
    ///   Represents a collection of factors.
    /// </summary>
    public sealed class FactorLibrary :
        UniqueNamedEntity<Library, FactorLibrary, Factor, FactorData, FactorDataBuffer
            , BOEditContext<FactorDataBuffer>>.BMCollection {
        /// <summary>
        /// The collection declares no members of its own. Everything it does comes from the generic
        /// BMCollection base.
        /// </summary>
        private FactorLibrary() {
        }
    }
    #endregion

    #region >> Factor Element

    /// <summary>
    ///   Represents a single factor.
    /// </summary>
    [BODescriptorType(typeof(Descriptor))]
    [BOBaseModelType(typeof(BOBaseModel.Library))]
    [BMCollectionSupportsPartialContent(false)]
    public sealed class Factor : UniqueNamedEntity<Library, FactorLibrary, Factor, FactorData, FactorDataBuffer
        , BOEditContext<FactorDataBuffer>>.BMObject, IStandardObject
        , ICopyProcessor, ICopyable<Factor>, IAccessTagTarget, VALNOTEC.ProPricer.Data.INameProvider, VALNOTEC.ProPricer.Data.IDescriptionProvider {
        /// <summary>
        /// The constructor is private, so no code outside this class can create a factor with new.
        /// </summary>
        private Factor() {
        }

        /// <summary>
        /// Shared by all factors: the name is required and must be unique.
        /// </summary>
        private static readonly BOValidationRule[] rules = new BOValidationRule[] {
            new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
            new BOUniqueNameRule(Properties.NameProperty.GetDescriptor()),
        };

        #region Attributes

        /// <summary>
        /// Name and Description both go through the shared descriptors, which are also what
        /// Descriptor returns for their property ids.
        /// </summary>
        public string Name {
            get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
            set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
        }

        public string Description {
            get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
            set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// The class is abstract with a protected constructor, so it serves only as a holder for
        /// the nested descriptor classes.
        /// </summary>
        public abstract class Properties : BusinessObject.Properties {
            protected Properties() {
            }

            public sealed class NameProperty : BONamePropertyDescriptor<Factor> {
                /// <summary>
                /// DebuggerStepThrough makes the debugger step over this accessor.
                /// </summary>
                [DebuggerStepThrough]
                public static NameProperty GetDescriptor() {
                    return sharedDescriptor;
                }

                private NameProperty() {
                }

                protected override BOPropertyValue<string> CoreGetValue(Factor component) {
                    return component.dataBuffer.Name;
                }

                protected override void CoreSetValue(Factor component, BOPropertyValue<string> value) {
                    // Only the Value part of the incoming property value is stored in the buffer.
                    component.dataBuffer.Name = value.Value;
                }

                private static readonly NameProperty sharedDescriptor = new NameProperty();
            }

            public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<Factor> {
                [DebuggerStepThrough]
                public static DescriptionProperty GetDescriptor() {
                    return sharedDescriptor;
                }

                private DescriptionProperty() {
                }

                protected override BOPropertyValue<string> CoreGetValue(Factor component) {
                    return component.dataBuffer.Description;
                }

                protected override void CoreSetValue(Factor component, BOPropertyValue<string> value) {
                    component.dataBuffer.Description = value.Value;
                }

                private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
            }
        }

        /// <summary>
        /// Only master data and access tags are defined. A factor has no detail content.
        /// </summary>
        internal sealed class DataFlags : BusinessEntity.DataFlags {
            public DataFlags() {
            }

            internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;
            internal const CoreDataFlags All = CoreDataFlags.Master | AccessTags;
        }

        #region Overrides of UniqueNamedEntity<Library,FactorLibrary,Factor,FactorData>

        protected override void OnInitializeNew() {
            base.OnInitializeNew();
            // A new factor gets the standard buffer defaults after the base initialization.
            BOStandardDataBuffer.InitializeNew(dataBuffer);
        }

        protected override void UpdateContent(FactorData source) {
            base.UpdateContent(source);
            // The standard buffer fields are filled after the base has handled the DTO.
            BOStandardDataBuffer.UpdateContent(dataBuffer, source); // base type doesn't know about our fields
        }

        protected override void PushContent(FactorData target) {
            base.PushContent(target);
            BOStandardDataBuffer.PushContent(dataBuffer, target); // base type doesn't know about our fields
        }

        /// <summary>
        /// Master data equality covers only the standard buffer fields.
        /// </summary>
        private static bool MasterDataEquals(FactorDataBuffer x, FactorDataBuffer y) {
            return BOStandardDataBuffer.Equals(x, y);
        }

        protected override void UpdateModificationFlags() {
            base.UpdateModificationFlags();
            // The master modification flag is set whenever the current buffer differs from the
            // original buffer held by the edit context.
            editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }

        #endregion

        #region >> Descriptor

        private sealed class Descriptor : BODescriptor {
            /// <summary>
            /// Name and Description are resolved here; any other id falls through to the base
            /// descriptor.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId) {
                if (propertyId == PropertyIds.Name) {
                    return Properties.NameProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.Description) {
                    return Properties.DescriptionProperty.GetDescriptor();
                }
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion

        #endregion

        #region Implementation of IAccessTagTarget

        /// <summary>
        /// Access tags are read and written through the base CoreGetAccessTags and
        /// CoreSetAccessTags helpers.
        /// </summary>
        public AccessTagSet AccessTags {
            get { return CoreGetAccessTags(); }
        }

        public void SetAccessTags(SetBuffer<AccessTag> accessTags) {
            CoreSetAccessTags(accessTags);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Every factor returns the same shared static array.
        /// </summary>
        protected override BOValidationRule[] GetValidationRules() {
            return rules;
        }

        #endregion

        #region ICopyable<Factor>

        /// <summary>
        /// Copies using CopyOptions.Default, going through DoCopyTo like the overload below.
        /// </summary>
        public void CopyTo(Factor target) {
            this.DoCopyTo(target, CopyOptions.Default);
        }

        public void CopyTo(Factor target, CopyOptions options) {
            this.DoCopyTo(target, options);
        }

        /// <summary>
        /// Nothing is copied unless options.Content is set. When it is, all exported content from
        /// this factor is imported into the target.
        /// </summary>
        void ICopyProcessor.CopyTo(Factor target, CopyOptions options) {
            if (!options.Content) {
                return;
            }
            target.ImportContent(ExportContent(), CoreDataFlags.None);
        }

        #endregion
    }
    #endregion

    #endregion
}
