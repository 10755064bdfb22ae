/*
 * Overrides one element of the parent's scheduled rate table, and can replace that element's
 * description and discount and carry its own discrete rates and escalations. The description and
 * discount sit in the data buffer next to override flags. UpdateContent and PushContent move them
 * to and from the data object only when the Master data flag is set. The nested RateDefinition
 * holds the rate detail and gets each lifecycle call passed on to it: edit context, commit, save,
 * delete and dispose. The property descriptors turn nullable values into a flag plus a value, and
 * the Actual* members fall back to the element when a flag is clear.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model
{
    [BODescriptorType(typeof(ScheduledRateOverride.Descriptor))]
    [BOBaseModelType(typeof(BOBaseModel.RateOverride))]
    public sealed class ScheduledRateOverride :
        RateOverride
        <
            ScheduledRateOverrideCollection, ScheduledRateOverride, ScheduledRateOverrideData, ScheduledRateOverrideDataBuffer,
            BOEditContext
            <
                ScheduledRateOverrideDataBuffer
            >
        >.BMObject,
        IStandardRateOverrideContainer,
        IRateContainer,
        ICopyProcessor<ScheduledRateOverride, CopyOptions>,
        ICopyable<ScheduledRateOverride>,
        ILibraryReferenceContainer
    {
        /// <summary>
        /// The referenced table element, which is the key used for the duplicate check in
        /// OnInitializeNew. It also supplies the title, the fallback description and discount, and
        /// the currency.
        /// </summary>
        private ScheduledRateTableElement scheduledRateTableElement;
        /// <summary>
        /// Rate detail owned by this override, created in OnPreInitialize so it exists before
        /// OnInitializeNew calls rates.InitializeNew.
        /// </summary>
        internal RateDefinition rates;

        #region Constructors

        private ScheduledRateOverride() { }

        #endregion Constructors

        #region BusinessObject Overrides

        protected override string GetComponentTitle()
        {
            return scheduledRateTableElement.GetNameOrDefault();
        }

        protected override void OnPreInitialize()
        {
            base.OnPreInitialize();
            rates = new RateDefinition(this);
        }

        /// <summary>
        /// The element for a new override comes from the edit context's initialization state. It
        /// must be non-null and belong to the parent's scheduled rate table, compared by reference,
        /// or InvalidOperationException is thrown. If another override in the collection already
        /// points at it, DuplicateKeyException is thrown. The element is assigned before base
        /// initialization, and the rates are initialized last.
        /// </summary>
        protected override void OnInitializeNew()
        {
            var elem = (ScheduledRateTableElement) editContext.InitializationState;
            if (elem == null || (object)elem.Parent != Parent.ScheduledRateTable)
                throw new InvalidOperationException();

            if (parentCollection.FindInternal(elem) != null)
                throw new VALNOTEC.Core.Collections.DuplicateKeyException();

            ScheduledRateTableElement = elem;
            base.OnInitializeNew();
            rates.InitializeNew();
        }

        protected override void UpdateContent(ScheduledRateOverrideData source)
        {
            if (source.GetDataFlags(CoreDataFlags.Master))
            {
                // The element is resolved from SchedRateId only during initialization, so later
                // updates keep the existing reference.
                if (StateIs(StateFlags.Initializing))
                    ScheduledRateTableElement = Parent.ScheduledRateTable.Elements.Resolve(source.SchedRateId);

                dataBuffer.OverrideFlags = source.OverrideFlags;
                // A field whose override flag is clear is reset to null or 0 instead of being
                // copied from the source.
                dataBuffer.Description = dataBuffer.GetOverrideFlags(ScheduledRateOverrideFlags.Description) ? (string)source.Description : null;
                dataBuffer.Discount = dataBuffer.GetOverrideFlags(ScheduledRateOverrideFlags.Discount) ? source.Discount : 0d;
            }
            // Rates are updated outside the Master check, and the source's full data flags are
            // passed on.
            rates.UpdateContent(source.Rates, source.DataFlags);
        }

        protected override void PushContent(ScheduledRateOverrideData target)
        {
            if (target.GetDataFlags(CoreDataFlags.Master))
            {
                target.SchedRateId = scheduledRateTableElement.Id;
                target.OverrideFlags = dataBuffer.OverrideFlags;
                // A field is written to the target only when its flag is set, so unflagged fields
                // on the target stay untouched.
                if (dataBuffer.GetOverrideFlags(ScheduledRateOverrideFlags.Description))
                    target.Description = (NText)dataBuffer.Description;
                if (dataBuffer.GetOverrideFlags(ScheduledRateOverrideFlags.Discount))
                    target.Discount = dataBuffer.Discount;
            }
            rates.PushContent(ref target.Rates, target.DataFlags);
        }

        /// <summary>
        /// Compares only the fields that are active. With equal flags where only Discount is set,
        /// descriptions "A" and "B" with discounts 0.1 and 0.1 count as equal.
        /// </summary>
        private static bool MasterDataEquals(ScheduledRateOverrideDataBuffer x, ScheduledRateOverrideDataBuffer y)
        {
            return x.OverrideFlags == y.OverrideFlags &&
                (!x.GetOverrideFlags(ScheduledRateOverrideFlags.Description) || x.Description == y.Description) &&
                (!x.GetOverrideFlags(ScheduledRateOverrideFlags.Discount) || x.Discount == y.Discount);
        }

        protected override void UpdateModificationFlags()
        {
            // The Master modification flag is set when the buffer differs from the original buffer
            // under MasterDataEquals, and the rates then set their own flags.
            editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
            rates.UpdateModificationFlags();
        }

        protected override bool ContentCleared()
        {
            // The override counts as cleared only when no field is overridden and there are no
            // escalations and no discrete rates.
            return (dataBuffer.OverrideFlags == 0) && (rates.Escalations.Count == 0 && rates.DiscreteRates.Count == 0);
        }

        protected override void OnEditCommited()
        {
            rates.OnEditCommited();
        }

        protected override void DeleteChildContent(IUndoContext undoContext)
        {
            rates.DeleteContent(undoContext);
            base.DeleteChildContent(undoContext);
        }

        #endregion BusinessObject Overrides

        #region BOComponent Overrides

        protected override void DisposeChildContent()
        {
            rates.DisposeContent();
            base.DisposeChildContent();
        }

        protected override void InitializeEditContext()
        {
            rates.InitializeEditContext();
            base.InitializeEditContext();
        }

        protected override void DisposeEditContext(BOEditOperationResult editResult)
        {
            rates?.DisposeEditContext(editResult);
            base.DisposeEditContext(editResult);
        }

        protected override void OnSave(Transaction transaction)
        {
            rates.OnSave(transaction);
            base.OnSave(transaction);
        }

        #endregion BOComponent Overrides

        #region ModelObject Overrides

        /// <summary>
        /// One rule array shared by all instances, taken from the standard rate override
        /// definition.
        /// </summary>
        private static readonly BOValidationRule[] rules =
            StandardRateOverrideDefinition.Rules.GetRules();

        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        #endregion ModelObject Overrides

        #region Public and Internal members

        /// <summary>
        /// Same field as ScheduledRateTableElement.
        /// </summary>
        public ScheduledRateTableElement Source => scheduledRateTableElement;

        public ScheduledRateTableElement ScheduledRateTableElement
        {
            get { return scheduledRateTableElement; }
            // Assigned through the data buffer's SetReferenceField, and only from inside the
            // assembly.
            internal set { dataBuffer.SetReferenceField(ref this.scheduledRateTableElement, value); }
        }

        public string Description
        {
            get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
            set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// The override's description when its flag is set, otherwise the element's description.
        /// </summary>
        public string ActualDescription => dataBuffer.GetOverrideFlags(ScheduledRateOverrideFlags.Description)
            ? dataBuffer.Description
            : scheduledRateTableElement.Description;

        /// <summary>
        /// Null means the discount is not overridden. Assigning null clears the flag through
        /// DiscountProperty.
        /// </summary>
        public double? Discount
        {
            get { return Properties.DiscountProperty.GetDescriptor().GetNullableValue(this); }
            set { Properties.DiscountProperty.GetDescriptor().SetNullableValue(this, value); }
        }

        /// <summary>
        /// With the flag clear and an element discount of 0.05, the result is 0.05. With the flag
        /// set, the result is the buffer's value.
        /// </summary>
        public double ActualDiscount => dataBuffer.GetOverrideFlags(ScheduledRateOverrideFlags.Discount)
            ? dataBuffer.Discount.Value
            : scheduledRateTableElement.Discount;

        public new RateDefinition Rates
        {
            get
            {
                // The rate definition is returned only inside an accessible scope opened on this
                // override.
                using (OpenAccessibleScope())
                    return rates;
            }
        }

        Rate IRateProvider.GetRate(TimeFrame period) => GetRate(period);

        /// <summary>
        /// Inside a synchronization scope, accessibility is checked first, then the lookup is
        /// passed to the rate definition.
        /// </summary>
        public Rate GetRate(TimeFrame period)
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureIsAccessible();
                return rates.GetRateInternal(period);
            }
        }

        /// <summary>
        /// Taken from the parent's scheduled rate table, the same source RateDefinition uses.
        /// </summary>
        public override TimeUnit Timescale => InternalTimescale;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        StandardRateOverrideDefinition IStandardRateOverrideProvider.StandardRates => Rates;

        public void CopyTo(ScheduledRateOverride target)
        {
            this.DoCopyTo(target, CopyOptions.Default);
        }

        public void CopyTo(ScheduledRateOverride target, CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        /// <summary>
        /// Does nothing unless options.Content is set. Otherwise it checks the currency, exports
        /// this override's content, and points SchedRateId at the target's own element so the
        /// target keeps its reference. It then imports with CoreDataFlags.None.
        /// </summary>
        void ICopyProcessor<ScheduledRateOverride, CopyOptions>.CopyTo(ScheduledRateOverride target, CopyOptions options)
        {
            if (!options.Content)
                return;

            EnsureCanOverwrite(target);
            var data = ExportContent();
            data.SchedRateId = target.ScheduledRateTableElement.Id;
            target.ImportContent(data, CoreDataFlags.None);
        }

        /// <summary>
        /// The currency check applies only when there are escalations or discrete rates, so a
        /// description or discount alone can be copied between currencies. Currencies are compared
        /// by reference.
        /// </summary>
        private void EnsureCanOverwrite(ScheduledRateOverride target)
        {
            if (Rates.Escalations.Count != 0 || Rates.DiscreteRates.Count != 0)
            {
                if ((object)scheduledRateTableElement.Currency != target.ScheduledRateTableElement.Currency)
                    throw new ProPricerException((string)BOExceptionMessage.CannotCopyScheduledRateOverridesWithDifferentCurrency);
            }
        }

        internal TimeUnit InternalTimescale => Parent.ScheduledRateTable.InternalTimescale;

        #endregion Public and Internal members

        #region DataFlags

        /// <summary>
        /// Discrete rates map to Detail1 and escalations to Detail2, and All adds Master to both.
        /// </summary>
        internal new sealed class DataFlags : BusinessEntity.DataFlags
        {
            internal const CoreDataFlags DiscreteRates = CoreDataFlags.Detail1;
            internal const CoreDataFlags Escalations = CoreDataFlags.Detail2;
            internal const CoreDataFlags All = CoreDataFlags.Master | DiscreteRates | Escalations;

            private DataFlags() { }
        }

        #endregion DataFlags

        #region Descriptor

        /// <summary>
        /// Looks up a property in this order: description, discount, the standard rate override
        /// properties, then the base descriptor.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            private Descriptor() { }

            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Description) return Properties.DescriptionProperty.GetDescriptor();
                if (propertyId == PropertyIds.Discount) return Properties.DiscountProperty.GetDescriptor();
                if (StandardRateOverrideDefinition.Properties.TryGetDescriptor(propertyId) is IBOPropertyDescriptor descriptor) return descriptor;

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion Descriptor

        #region Properties

        public new sealed class Properties : BusinessObject.Properties
        {
            private Properties() { }

            public new sealed class DescriptionProperty : BODescriptionPropertyDescriptor<ScheduledRateOverride>
            {
                private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

                [DebuggerStepThrough]
                public static DescriptionProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private DescriptionProperty() { }

                /// <summary>
                /// Returns null when the description flag is clear, whatever value remains in the
                /// buffer.
                /// </summary>
                protected override BOPropertyValue<string> CoreGetValue(ScheduledRateOverride component)
                {
                    return component.dataBuffer.GetOverrideFlags(ScheduledRateOverrideFlags.Description)
                        ? component.dataBuffer.Description
                        : null;
                }

                /// <summary>
                /// The flag follows value.HasValue, so assigning an empty value clears the override
                /// and the getter returns null again.
                /// </summary>
                protected override void CoreSetValue(ScheduledRateOverride component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.Description = value.Value;
                    component.dataBuffer.SetOverrideFlags(ScheduledRateOverrideFlags.Description, value.HasValue);
                }
            }

            public new sealed class DiscountProperty : BOFactorPropertyDescriptor<ScheduledRateOverride>
            {
                private static readonly DiscountProperty sharedDescriptor = new DiscountProperty();

                [DebuggerStepThrough]
                public static DiscountProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /// <summary>
                /// The discount is optional. The inclusive range 0 to 1 accepts both 0 and 1, for
                /// example 0.15.
                /// </summary>
                private DiscountProperty() : base(PropertyIds.Discount) { }

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return false;
                }

                protected override ValueRange<double> CoreGetRange(IComponentContext context)
                {
                    return Range(0d, 1d, RangeBounds.Inclusive);
                }

                /// <summary>
                /// Returns Empty when the discount flag is clear.
                /// </summary>
                protected override BOPropertyValue<double> CoreGetValue(ScheduledRateOverride component)
                {
                    return component.dataBuffer.GetOverrideFlags(ScheduledRateOverrideFlags.Discount)
                        ? component.dataBuffer.Discount.ToPropertyValue()
                        : BOPropertyValue<double>.Empty;
                }

                /// <summary>
                /// Stores the nullable value and sets the flag from HasValue, in the same way as
                /// the description.
                /// </summary>
                protected override void CoreSetValue(ScheduledRateOverride component, BOPropertyValue<double> value)
                {
                    component.dataBuffer.Discount = value.ToNullable();
                    component.dataBuffer.SetOverrideFlags(ScheduledRateOverrideFlags.Discount, value.HasValue);
                }
            }
        }

        #endregion Properties

        #region RateDefinition

        /// <summary>
        /// Takes its timescale and rate precision from the owning override.
        /// </summary>
        public sealed class RateDefinition : StandardRateOverrideDefinition<ScheduledRateOverride>
        {
            internal RateDefinition(ScheduledRateOverride parent) : base(parent) { }

            internal override TimeUnit InternalTimescale => Parent.InternalTimescale;

            internal override int? InternalRatePrecision => Parent.InternalRatePrecision;
        }

        #endregion RateDefinition

        #region Internal members

        /// <summary>
        /// Precision comes from the workspace setting ScheduledRateDisplayDecimals.
        /// </summary>
        internal int InternalRatePrecision => ParentWorkspace.SystemSettings.ScheduledRateDisplayDecimals;

        /// <summary>
        /// The parent collection does the reassignment first, then ContentChanged is raised on this
        /// override.
        /// </summary>
        internal void SetScheduledRate(ScheduledRateTableElement newElement)
        {
            ParentCollection.SetScheduledRate(newElement, this);
            ContentChanged();
        }

        /// <summary>
        /// Passes the referenced element to the resolver.
        /// </summary>
        void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
        {
            resolver.Resolve(scheduledRateTableElement);
        }
        #endregion Internal members
    }
}
