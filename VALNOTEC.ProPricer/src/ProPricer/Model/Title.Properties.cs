/*
 * Defines Title's three property descriptors. Each is a singleton created in a static field and
 * returned by GetDescriptor, and each reads and writes the matching field of the title's data
 * buffer. Name caps its length at 255 characters. ParentTitle adds checks that the chosen parent
 * belongs to the same title table and is not one of the title's own descendants.
 */
using System.Diagnostics;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class Title
    {
        public sealed class NameProperty : BONamePropertyDescriptor<Title>
        {
            [DebuggerStepThrough]
            public static NameProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private NameProperty()
            {
            }

            protected override int CoreGetMaxLength(IComponentContext context)
            {
                // The limit is the same in every context, because the context argument is ignored.
                return 255;
            }

            protected override BOPropertyValue<string> CoreGetValue(Title component)
            {
                // The buffered string is turned into a BOPropertyValue by an explicit cast.
                return (BOPropertyValue<string>) component.dataBuffer.Name;
            }

            protected override void CoreSetValue(Title component, BOPropertyValue<string> value)
            {
                component.dataBuffer.Name = value.Value;
            }

            private static readonly NameProperty sharedDescriptor = new NameProperty();
        }

        public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<Title>
        {
            [DebuggerStepThrough]
            public static DescriptionProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private DescriptionProperty()
            {
            }

            protected override BOPropertyValue<string> CoreGetValue(Title component)
            {
                return (BOPropertyValue<string>) component.dataBuffer.Description;
            }

            protected override void CoreSetValue(Title component, BOPropertyValue<string> value)
            {
                component.dataBuffer.Description = value.Value;
            }

            private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
        }

        public sealed class ParentTitleProperty : BOParentPropertyDescriptor<Title>
        {
            [DebuggerStepThrough]
            public static ParentTitleProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private ParentTitleProperty() : base(PropertyIds.ParentTitle)
            {
            }

            protected override void EnsureValidValue(Title component, BOPropertyValue<Title> value)
            {
                base.EnsureValidValue(component, value);
                // Base checks run first; an empty value clears the parent and needs no further
                // check.
                if (value.IsEmpty) return;

                Title parent = value.Value;
                // Compares the tables that own the two titles, so a parent taken from another
                // title table is rejected even if its name matches one in this table.
                if (parent.Parent != component.Parent)
                    throw BOPropertyExceptions.InvalidValue(component, this, parent,
                                                            (string) AssertionMessage.ParentNotFromSameTitleTable, false);
                // If B's parent chain already reaches A, making B the parent of A would form a
                // cycle, so the value is rejected.
                if (parent.IsChildOf(component))
                    throw BOPropertyExceptions.InvalidValue(component, this, parent,
                                                            (string) BOPropertyExceptionMessage.CircularReference_TitleParent, false);
            }

            /// <summary>
            /// Returns the Title-specific self-reference message for the base descriptor to use.
            /// </summary>
            protected override TextEntry CoreGetMessage_SelfReference()
            {
                return BOPropertyExceptionMessage.SelfReference_TitleParent;
            }

            protected override BOPropertyValue<Title> CoreGetValue(Title component)
            {
                return (BOPropertyValue<Title>) component.dataBuffer.ParentTitle;
            }

            protected override void CoreSetValue(Title component, BOPropertyValue<Title> value)
            {
                component.dataBuffer.ParentTitle = value.Value;
            }

            /// <summary>
            /// Created once at type initialization, so GetDescriptor returns the same instance on
            /// every call.
            /// </summary>
            private static readonly ParentTitleProperty sharedDescriptor = new ParentTitleProperty();
        }
    }
}
