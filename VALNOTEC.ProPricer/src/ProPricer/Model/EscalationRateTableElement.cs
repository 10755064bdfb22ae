/*
 * Defines an escalation rate table element: a uniquely named business object with a name, a
 * description and an effective date, plus a nested rate definition that holds its discrete rates
 * and escalations. Each property read or write goes through one shared static descriptor that
 * touches the private data buffer, and the nested Descriptor class maps property ids to those
 * descriptors. Every lifecycle hook for loading from and pushing to the DTO, modification
 * tracking, delete, dispose, edit context and save runs its base step and also forwards to the
 * rates object. OnPreInitialize creates that rates object, and every later hook relies on it
 * existing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using VALNOTEC.Core;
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
using ICopyProcessor = VALNOTEC.ProPricer.Model.Core.ICopyProcessor<VALNOTEC.ProPricer.Model.EscalationRateTableElement, VALNOTEC.ProPricer.Model.Operations.CopyOptions>;

namespace VALNOTEC.ProPricer.Model {
    #region BM Escalation Rate Tables

    #region >> Escalation Rate Table Element

    [BODescriptorType(typeof(EscalationRateTableElement.Descriptor))]
    [BOBaseModelType(typeof(BOBaseModel.Element))]
    [StandardRateDefinitionFlags(StandardRateDefinitionFlags.NoDefaultRate)]
    public sealed partial class EscalationRateTableElement :
        UniqueNamedEntity<EscalationRateTable, EscalationRateTableElementCollection, EscalationRateTableElement, EscalationRateTableElementData, EscalationRateTableElementDataBuffer
            , BOEditContext<EscalationRateTableElementDataBuffer>>.BMObject, IStandardObject, IStandardRateContainer, ICopyProcessor, ICopyable<EscalationRateTableElement>, IAccessTagTarget {

        #region Construction and Destruction

        #region Extensibility

        /// <summary>
        /// Built once and shared by all instances. The name must be present and unique, and the
        /// rules that StandardRateDefinition supplies are appended after these two.
        /// </summary>
        private static readonly BOValidationRule[] rules = ArrayHelper.Combine(
            new BOValidationRule[] {
                new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
                new BOUniqueNameRule(Properties.NameProperty.GetDescriptor()),
            },
            StandardRateDefinition.Rules.GetRules() // derived rules
        );

        #endregion

        /// <summary>
        /// The constructor is private, so no code outside this class can create an element with
        /// new.
        /// </summary>
        private EscalationRateTableElement() {
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Reads and writes go through the same shared descriptor that Descriptor returns for
        /// PropertyIds.Name and that the validation rules reference, so all access to the name uses
        /// one path.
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
        /// The buffer holds this value as nullable, and the descriptor converts it in both
        /// directions.
        /// </summary>
        public TimeFrame EffectiveDate {
            get { return Properties.EffectiveDateProperty.GetDescriptor().GetValue(this); }
            set { Properties.EffectiveDateProperty.GetDescriptor().SetValue(this, value); }
        }

        #endregion

        public sealed class Properties : BusinessObject.Properties {
            private Properties() {
            }

            /// <summary>
            /// One static instance is created, and GetDescriptor always returns it. CoreGetValue
            /// and CoreSetValue are the only members here that touch dataBuffer.Name.
            /// </summary>
            public sealed class NameProperty : BONamePropertyDescriptor<EscalationRateTableElement> {
                public static NameProperty GetDescriptor() {
                    return sharedDescriptor;
                }

                private NameProperty() {
                }

                protected override BOPropertyValue<string> CoreGetValue(EscalationRateTableElement component) {
                    return component.dataBuffer.Name;
                }

                protected override void CoreSetValue(EscalationRateTableElement component, BOPropertyValue<string> value) {
                    // Only the Value part of the incoming property value is stored in the buffer.
                    component.dataBuffer.Name = value.Value;
                }

                private static readonly NameProperty sharedDescriptor = new NameProperty();
            }

            public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<EscalationRateTableElement> {
                public static DescriptionProperty GetDescriptor() {
                    return sharedDescriptor;
                }

                private DescriptionProperty() {
                }

                protected override BOPropertyValue<string> CoreGetValue(EscalationRateTableElement component) {
                    return component.dataBuffer.Description;
                }

                protected override void CoreSetValue(EscalationRateTableElement component, BOPropertyValue<string> value) {
                    component.dataBuffer.Description = value.Value;
                }

                private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
            }

            public sealed class EffectiveDateProperty : BOEffectiveDatePropertyDescriptor<EscalationRateTableElement> {
                public static EffectiveDateProperty GetDescriptor() {
                    return sharedDescriptor;
                }

                private EffectiveDateProperty()
                    : base(null) {
                }

                protected override BOPropertyValue<TimeFrame> CoreGetValue(EscalationRateTableElement component) {
                    // The buffer keeps a nullable TimeFrame, and ToPropertyValue wraps it for the
                    // descriptor API.
                    return component.dataBuffer.EffectiveDate.ToPropertyValue();
                }

                protected override void CoreSetValue(EscalationRateTableElement component, BOPropertyValue<TimeFrame> value) {
                    // ToNullable converts back, so the buffer's EffectiveDate can end up null.
                    component.dataBuffer.EffectiveDate = value.ToNullable();
                }

                private static readonly EffectiveDateProperty sharedDescriptor = new EffectiveDateProperty();
            }
        }

        /// <summary>
        /// These give element-specific names to generic flags: discrete rates use Detail1 and
        /// escalations use Detail2. All combines master data, both rate details and access tags.
        /// </summary>
        internal sealed class DataFlags : BusinessEntity.DataFlags {
            private DataFlags() {
            }

            internal const CoreDataFlags DiscreteRates = CoreDataFlags.Detail1;
            internal const CoreDataFlags Escalations = CoreDataFlags.Detail2;
            internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;
            internal const CoreDataFlags All = CoreDataFlags.Master | DiscreteRates | Escalations | AccessTags;
        }

        #region Overrides of UniqueNamedEntity<EscalationRateTable,EscalationRateTableElementCollection,EscalationRateTableElement,EscalationRateTableElementData>

        /// <summary>
        /// The rates object is created here, before initialization, loading or editing. Every later
        /// override dereferences rates without a null check, except DisposeEditContext.
        /// </summary>
        protected override void OnPreInitialize() {
            base.OnPreInitialize();
            rates = new RateDefinition(this);
        }

        protected override void OnInitializeNew() {
            base.OnInitializeNew();
            // A new element gets the standard buffer defaults first, and only then does the rate
            // definition initialize its own content.
            BOStandardDataBuffer.InitializeNew(dataBuffer);
            rates.InitializeNew();
        }

        protected override void UpdateContent(EscalationRateTableElementData source) {
            base.UpdateContent(source);
            BOStandardDataBuffer.UpdateContent(dataBuffer, source); // base type doesn't know about our fields

            // The effective date is copied only when the DTO carries master data. A DTO loaded
            // with detail flags alone leaves the current date untouched. The DateTime is converted
            // with a yearly time unit.
            if (source.dataFlags[CoreDataFlags.Master]) {
                dataBuffer.EffectiveDate = source.EffectiveDate.ToTimeFrame(TimeUnit.Year);
            }

            // The rate definition reads the DTO's flags itself to decide which rate details to
            // load.
            rates.UpdateContent(source.Rates, source.DataFlags);
        }

        protected override void PushContent(EscalationRateTableElementData target) {
            base.PushContent(target);
            BOStandardDataBuffer.PushContent(dataBuffer, target); // base type doesn't know about our fields

            // This mirrors UpdateContent: the date is written only when the target DTO requests
            // master data.
            if (target.dataFlags[CoreDataFlags.Master]) {
                target.EffectiveDate = (DateTime?)dataBuffer.EffectiveDate;
            }

            // Rates is passed by ref so the rate definition can assign the DTO's Rates field
            // itself, guided by the target's flags.
            rates.PushContent(ref target.Rates, target.DataFlags);
        }

        /// <summary>
        /// Two buffers count as equal for master data when their standard buffer fields match and
        /// their EffectiveDate values match.
        /// </summary>
        private static bool MasterDataEquals(EscalationRateTableElementDataBuffer x, EscalationRateTableElementDataBuffer y) {
            return BOStandardDataBuffer.Equals(x, y) && x.EffectiveDate == y.EffectiveDate;
        }

        protected override void UpdateModificationFlags() {
            base.UpdateModificationFlags();
            // The master modification flag is set whenever the current buffer differs from the
            // original buffer held by the edit context. Rate flags are set by the rate definition
            // afterwards.
            editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
            rates.UpdateModificationFlags();
        }

        /// <summary>
        /// The commit notification is forwarded to the rate definition.
        /// </summary>
        protected override void OnEditCommited() {
            rates.OnEditCommited();
        }

        /// <summary>
        /// The rates are deleted before the base content, using the same undo context.
        /// </summary>
        protected override void DeleteChildContent(IUndoContext undoContext) {
            rates.DeleteContent(undoContext);
            base.DeleteChildContent(undoContext);
        }

        /// <summary>
        /// The rate content is disposed before the base child content.
        /// </summary>
        protected override void DisposeChildContent() {
            rates.DisposeContent();
            base.DisposeChildContent();
        }

        /// <summary>
        /// The rates' edit context is initialized before the base edit context.
        /// </summary>
        protected override void InitializeEditContext() {
            rates.InitializeEditContext();
            base.InitializeEditContext();
        }

        protected override void DisposeEditContext(BOEditOperationResult editResult) {
            // This is the only hook that checks rates for null before using it.
            if (rates != null) {
                rates.DisposeEditContext(editResult);
            }
            base.DisposeEditContext(editResult);
        }

        /// <summary>
        /// The rates are saved within the same transaction, before the base save runs.
        /// </summary>
        protected override void OnSave(Transaction transaction) {
            rates.OnSave(transaction);
            base.OnSave(transaction);
        }

        #endregion

        #region >> Rates

        /// <summary>
        /// A rate container bound to one element. Its timescale comes from the parent element and
        /// its rate precision from the parent's InternalRatePrecision. Rates are limited to
        /// DataConstants.EscalationRateRange, and the factor precision is 6.
        /// </summary>
        public sealed class RateDefinition : StandardRateDefinition<EscalationRateTableElement> {
            internal RateDefinition(EscalationRateTableElement parent) : base(parent) {
            }

            /// <summary>
            /// The timescale is not stored here: it is read from the element, which in turn reads
            /// it from its own parent.
            /// </summary>
            internal override TimeUnit InternalTimescale {
                get { return Parent.InternalTimescale; }
            }

            internal override int? InternalRatePrecision {
                get { return Parent.InternalRatePrecision; }
            }

            internal override ValueRange<double> GetRateRange() {
                return DataConstants.EscalationRateRange;
            }

            internal override int GetFactorPrecision() {
                return 6;
            }
        }

        #endregion

        #region >> Descriptor

        private sealed class Descriptor : BODescriptor {
            private Descriptor() {
            }

            /// <summary>
            /// Lookup runs in a fixed order: the element's three properties first, then the
            /// standard rate definition properties, then the base descriptor. An id found earlier
            /// in that order wins.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId) {
                if (propertyId == PropertyIds.Name) {
                    return Properties.NameProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.Description) {
                    return Properties.DescriptionProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.EffectiveDate) {
                    return Properties.EffectiveDateProperty.GetDescriptor();
                }

                IBOPropertyDescriptor result;
                // A null result means the id is not a standard rate property, so the lookup falls
                // through to the base.
                if ((result = StandardRateDefinition.Properties.TryGetDescriptor(propertyId)) != null) {
                    return result;
                }
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion

        #region ICopyable<EscalationRateTableElement>

        public void CopyTo(EscalationRateTableElement target) {
            this.DoCopyTo(target, CopyOptions.Default);
        }

        public void CopyTo(EscalationRateTableElement target, CopyOptions options) {
            this.DoCopyTo(target, options);
        }

        /// <summary>
        /// Nothing is copied unless options.Content is set. When it is, all exported content from
        /// this element is imported into the target.
        /// </summary>
        void ICopyProcessor.CopyTo(EscalationRateTableElement target, CopyOptions options) {
            if (!options.Content) {
                return;
            }
            target.ImportContent(ExportContent(), CoreDataFlags.None);
        }

        #endregion

        #region Relationships

        #region >> Rates

        /// <summary>
        /// Assigned in OnPreInitialize and read by every lifecycle hook and accessor below.
        /// </summary>
        private RateDefinition rates;

        internal TimeUnit InternalTimescale {
            get { return Parent.InternalTimescale; }
        }

        /// <summary>
        /// This is always 6, which matches the factor precision that RateDefinition reports.
        /// </summary>
        internal int InternalRatePrecision {
            get { return 6; }
        }

        #endregion

        #endregion

        #region Instance Rate Member Access

        /// <summary>
        /// The lookup runs inside a scope opened by OpenAccessibleScope, and the scope is disposed
        /// when the rate is returned.
        /// </summary>
        public Rate GetRate(TimeFrame period) {
            using (Workspace.SynchronizationScope scope = OpenAccessibleScope()) {
                return rates.GetRateInternal(period);
            }
        }

        /// <summary>
        /// The synchronization scope is held only while the field is read. Calls made later on the
        /// returned object run outside this scope.
        /// </summary>
        public RateDefinition Rates {
            get {
                using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope()) {
                    return rates;
                }
            }
        }

        #endregion

        #region IStandardRateProvider Members

        /// <summary>
        /// This is hidden from the debugger. It returns Rates, so it takes the same synchronization
        /// scope as the public property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        StandardRateDefinition IStandardRateProvider.StandardRates {
            get { return Rates; }
        }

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
        /// Every instance returns the same shared static array.
        /// </summary>
        protected override BOValidationRule[] GetValidationRules() {
            return rules;
        }

        #endregion
    }
    #endregion

    #endregion
}
