/*
 * Models a part in a part library, adding a part number of up to 255 characters and a unit of
 * measure of up to 10 to the material base. A part can copy its content and cost data to another
 * part. The public CopyTo overloads pass options to DoCopyTo, while the explicit
 * ICopyProcessor.CopyTo holds the copy steps: it opens both parts' cost sources, deletes and
 * copies per the options, and closes the sources in reverse order. The Descriptor resolves the two
 * part ids before deferring to the material descriptor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
    [BODescriptorType(typeof(Descriptor))]
    public sealed class Part : MaterialLibrary<PartLibrary, Part>.BMObject, ICopyProcessor<Part, PartCopyOptions>, ICopyable<Part>
    {
        Part()
          : base()
        {
        }

        #region Properties

        public string PartNumber
        {
            get => Properties.PartNumberProperty.GetDescriptor().GetValue(this);
            set => Properties.PartNumberProperty.GetDescriptor().SetValue(this, value);
        }

        public string UnitOfMeasure
        {
            get => Properties.UnitOfMeasureProperty.GetDescriptor().GetValue(this);
            set => Properties.UnitOfMeasureProperty.GetDescriptor().SetValue(this, value);
        }

        #endregion

        #region Copy

        /// <summary>
        /// Copies with PartCopyOptions.Default.
        /// </summary>
        public void CopyTo(Part target)
        {
            this.DoCopyTo(target, PartCopyOptions.Default);
        }

        /// <inheritdoc/>
        public void CopyTo(Part target, PartCopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void ICopyProcessor<Part, PartCopyOptions>.CopyTo(Part target, PartCopyOptions options)
        {
            // When none of the four options is set, the method returns before any context check or
            // cost-source open, so the call does nothing.
            if (!options.Content && !options.Quotes && !options.PurchaseOrders && !options.OtherCosts)
            {
                return;
            }

            // Both parts must share a component context, and this is checked before anything is
            // opened.
            this.EnsureSameComponentContext(target);

            // The source is opened before the target and closed after it. The nested finally
            // blocks close the target even if copying throws, and close the source even if opening
            // the target throws.
            this.CostSources.Open();
            try
            {
                target.CostSources.Open();
                try
                {
                    // With Content set, the target's costs are first deleted according to the
                    // options, and then the content is copied. CopyCosts runs whether or not
                    // Content is set.
                    if (options.Content)
                    {
                        this.DeleteCosts(target, options);
                        this.CopyToCore(target);
                    }

                    this.CopyCosts(target, options);
                }
                finally
                {
                    target.CostSources.Close();
                }
            }
            finally
            {
                this.CostSources.Close();
            }
        }

        #endregion

        /// <summary>
        /// Holds the part-only property descriptors on top of the material properties.
        /// </summary>
        public sealed class Properties : MaterialLibrary<PartLibrary, Part>.BMObject.Properties
        {
            private Properties()
            {
            }

            #region Part number

            public sealed class PartNumberProperty : BOPlainTextPropertyDescriptor<Part>
            {
                [DebuggerStepThrough]
                public static PartNumberProperty GetDescriptor() => sharedDescriptor;

                private static readonly PartNumberProperty sharedDescriptor = new PartNumberProperty();

                private PartNumberProperty()
                    : base(PropertyIds.PartNumber)
                {
                }

                /// <summary>
                /// Part numbers are limited to 255 characters.
                /// </summary>
                protected override int CoreGetMaxLength(IComponentContext context) => 255;

                protected override BOPropertyValue<string> CoreGetValue(Part component) => component.dataBuffer.PartNumber;

                protected override void CoreSetValue(Part component, BOPropertyValue<string> value) => component.dataBuffer.PartNumber = value.Value;
            }

            #endregion

            #region Unit of measure

            public sealed class UnitOfMeasureProperty : BOPlainTextPropertyDescriptor<Part>
            {
                [DebuggerStepThrough]
                public static UnitOfMeasureProperty GetDescriptor() => sharedDescriptor;

                private static readonly UnitOfMeasureProperty sharedDescriptor = new UnitOfMeasureProperty();

                private UnitOfMeasureProperty()
                    : base(PropertyIds.UnitOfMeasure)
                {
                }

                /// <summary>
                /// Units of measure are limited to 10 characters.
                /// </summary>
                protected override int CoreGetMaxLength(IComponentContext context) => 10;

                protected override BOPropertyValue<string> CoreGetValue(Part component) => component.dataBuffer.UnitOfMeasure;

                protected override void CoreSetValue(Part component, BOPropertyValue<string> value) => component.dataBuffer.UnitOfMeasure = value.Value;
            }

            #endregion
        }

        #region Object Descriptor

        /// <summary>
        /// Checks the two part-only ids and then defers to the material descriptor for all others.
        /// </summary>
        sealed class Descriptor : Material.Descriptor
        {
            /// <inheritdoc/>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.PartNumber) return Properties.PartNumberProperty.GetDescriptor();
                if (propertyId == PropertyIds.UnitOfMeasure) return Properties.UnitOfMeasureProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion
    }
}
