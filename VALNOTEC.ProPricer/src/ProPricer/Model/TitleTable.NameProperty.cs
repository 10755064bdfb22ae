/*
 * Exposes the table's Name as a property descriptor that reads and writes the name in the table's
 * data buffer. The Name accessors, the descriptor lookup and both validation rules all share its
 * single instance.
 */
using System.Diagnostics;

using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class TitleTable
    {
        /// <summary>
        /// Provides type information and accessor delegates for the Name property.
        /// </summary>
        public sealed class NameProperty : BONamePropertyDescriptor<TitleTable>
        {
            [DebuggerStepThrough]
            public static NameProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            /// <summary>
            /// Private so that no instance other than sharedDescriptor can exist.
            /// </summary>
            private NameProperty()
            {
            }

            protected override BOPropertyValue<string> CoreGetValue(TitleTable component)
            {
                return component.dataBuffer.Name;
            }

            protected override void CoreSetValue(TitleTable component, BOPropertyValue<string> value)
            {
                component.dataBuffer.Name = value.Value;
            }

            private static readonly NameProperty sharedDescriptor = new NameProperty();
        }
    }
}
