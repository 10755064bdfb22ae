/*
 * Provides the shared model plumbing for SOW and BOE text templates. Static helpers fetch a
 * template's data buffer and look templates up in a library's SOW or BOE collection. DataFlags
 * names the load flags, a business-object descriptor routes the name, description and text
 * property ids to singleton property descriptors, and Rules holds the validation rules. Each
 * property descriptor reads and writes only through GetDataBuffer, so a template's
 * Component.DataBuffer has to be a TextTemplateDataBuffer. Descriptors and rules are static
 * singletons shared by all templates.
 */
using System;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// The category is worked out once per entity type: SOWTextTemplate maps to SOW, and every
    /// other template type maps to BOE.
    /// </summary>
    internal static class TextTemplateEntityDescriptor<TEntity>
        where TEntity : BusinessEntity, ITextTemplate
    {
        /// <summary>
        /// Assigned once by the static constructor of each closed generic type, so every TEntity
        /// gets its own cached category.
        /// </summary>
        public static readonly TaskTextCategory EntityType;

        static TextTemplateEntityDescriptor()
        {
            // The comparison is on the exact type, so only SOWTextTemplate itself yields SOW; any
            // other TEntity, including BOETextTemplate, yields BOE.
            EntityType = typeof(TEntity) == typeof(SOWTextTemplate) ? TaskTextCategory.SOW : TaskTextCategory.BOE;
        }
    }

    /// <summary>
    /// Represents a text template that can be used to create BOE and SOW texts.
    /// </summary>
    public abstract class TextTemplate : BusinessEntity
    {
        /// <summary>
        /// The cast throws InvalidCastException if the component's buffer is of another type; every
        /// property descriptor below reaches its data through this method.
        /// </summary>
        internal static TextTemplateDataBuffer GetDataBuffer(ITextTemplate target)
        {
            return (TextTemplateDataBuffer)target.Component.DataBuffer;
        }

        /// <summary>
        /// Typed counterparts of Resolve, for callers that already know which library collection to
        /// search and want the concrete template type back.
        /// </summary>
        internal static SOWTextTemplate ResolveSOW(Library library, EntityId id)
        {
            return library.SOWTextTemplates.Resolve(id);
        }

        internal static BOETextTemplate ResolveBOE(Library library, EntityId id)
        {
            return library.BOETextTemplates.Resolve(id);
        }

        /// <summary>
        /// Any category other than SOW resolves against the BOE templates, matching the two-way
        /// mapping used in TextTemplateEntityDescriptor.
        /// </summary>
        internal static ITextTemplate Resolve(TaskTextCategory type, Library library, EntityId id)
        {
            switch (type)
            {
                case TaskTextCategory.SOW:
                    return library.SOWTextTemplates.Resolve(id);

                default:
                    return library.BOETextTemplates.Resolve(id);
            }
        }

        #region Constructors

        /// <summary>
        /// An internal constructor means only code in this assembly, or its friend assemblies, can
        /// derive new template kinds.
        /// </summary>
        internal TextTemplate()
        {
        }

        #endregion

        #region Flags Descriptor

        /// <summary>
        /// Text lives in the Master1 block, so template text is loaded separately from the master
        /// data; All includes it together with access tags.
        /// </summary>
        internal abstract class DataFlags : BusinessEntity.DataFlags
        {
            internal const CoreDataFlags Text = CoreDataFlags.Master1;
            internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;

            /// <summary>
            /// The new modifier hides the base All, so code reading TextTemplate.DataFlags.All also
            /// loads Text (Master1) and access tags alongside Master.
            /// </summary>
            internal new const CoreDataFlags All = Master | AccessTags | Text;

            protected DataFlags()
            {
            }
        }

        #endregion

        #region Busines Object Descriptor

        /// <summary>
        /// Name, description and text are resolved here; any other property falls through to the
        /// base descriptor.
        /// </summary>
        internal sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                // Each branch hands back the shared singleton whose Id matched, so all templates
                // see the same descriptor object for a given property.
                if (propertyId == Properties.NameProperty.GetDescriptor().Id)
                {
                    return Properties.NameProperty.GetDescriptor();
                }

                if (propertyId == Properties.DescriptionProperty.GetDescriptor().Id)
                {
                    return Properties.DescriptionProperty.GetDescriptor();
                }

                if (propertyId == Properties.TextProperty.GetDescriptor().Id)
                {
                    return Properties.TextProperty.GetDescriptor();
                }

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion

        #region Properties Descriptor

        public abstract class Properties : BusinessObject.Properties
        {
            internal Properties()
            {
            }

            public sealed class NameProperty : BONamePropertyDescriptor<ITextTemplate>
            {
                /// <summary>
                /// Created during type initialisation, and the private constructor allows no other
                /// instance, so GetDescriptor always returns this one object.
                /// </summary>
                private static readonly NameProperty sharedDescriptor = new NameProperty();

                public static NameProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private NameProperty()
                {
                }

                protected override BOPropertyValue<string> CoreGetValue(ITextTemplate component)
                {
                    // The buffer's stored Name is converted to the wrapper type here, while the
                    // setter below writes back only value.Value.
                    return (BOPropertyValue<string>)GetDataBuffer(component).Name;
                }

                protected override void CoreSetValue(ITextTemplate component, BOPropertyValue<string> value)
                {
                    GetDataBuffer(component).Name = value.Value;
                }
            }

            public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<ITextTemplate>
            {
                private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

                public static DescriptionProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private DescriptionProperty()
                {
                }

                protected override BOPropertyValue<string> CoreGetValue(ITextTemplate component)
                {
                    return (BOPropertyValue<string>)GetDataBuffer(component).Description;
                }

                protected override void CoreSetValue(ITextTemplate component, BOPropertyValue<string> value)
                {
                    GetDataBuffer(component).Description = value.Value;
                }
            }

            public sealed class TextProperty : BORichTextPropertyDescriptor<ITextTemplate>
            {
                private static readonly TextProperty sharedDescriptor = new TextProperty();

                public static TextProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /// <summary>
                /// Unlike Name and Description, Text passes an explicit id, PropertyIds.Text, which
                /// is the Id the Descriptor compares against when routing.
                /// </summary>
                private TextProperty()
                    : base(PropertyIds.Text)
                {
                }

                /// <summary>
                /// Text is required in every context, independent of the context passed in, which
                /// lines up with the BORequiredPropertyRule on Text in Rules.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return (BOPropertyAttribute<bool>)true;
                }

                /// <summary>
                /// Text is available only once Master1 data is loaded, which keeps the potentially
                /// large rich text out of master-only loads.
                /// </summary>
                protected override CoreDataFlags CoreDataAvailableFlags
                {
                    get
                    {
                        return CoreDataFlags.Master1;
                    }
                }

                protected override BOPropertyValue<string> CoreGetValue(ITextTemplate component)
                {
                    // Reading Text from the buffer relies on Master1 having been loaded, as
                    // declared by CoreDataAvailableFlags above.
                    return (BOPropertyValue<string>)GetDataBuffer(component).Text;
                }

                protected override void CoreSetValue(ITextTemplate component, BOPropertyValue<string> value)
                {
                    GetDataBuffer(component).Text = value.Value;
                }
            }
        }

        #endregion

        #region Rules Descriptor

        public abstract class Rules
        {
            /// <summary>
            /// Names must be present and unique, and each template needs non-empty text.
            /// </summary>
            private static readonly BOValidationRule[] rules = new BOValidationRule[]
				{
					new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
					new BORequiredPropertyRule(Properties.TextProperty.GetDescriptor()),
					new BOUniqueNameRule(Properties.NameProperty.GetDescriptor()),
				};

            internal Rules()
            {
            }

            /// <summary>
            /// Returns the shared array itself, not a copy, so every caller gets the same three
            /// rule instances in the same order: required name, required text, unique name.
            /// </summary>
            internal static BOValidationRule[] GetRules()
            {
                return rules;
            }
        }

        #endregion
    }
}
