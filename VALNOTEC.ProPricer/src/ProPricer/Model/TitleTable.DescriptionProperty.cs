/*
 * Exposes the table's Description as a property descriptor that reads and writes the description
 * held in the table's data buffer. A single shared instance serves all callers, including the
 * Description accessors and the table's descriptor lookup.
 */
using System.Diagnostics;

using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class TitleTable
    {
        /// <summary>
        /// Provides type information and accessor delegates for the Description property.
        /// </summary>
        public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<TitleTable>
        {
            [DebuggerStepThrough]
            public static DescriptionProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            /// <summary>
            /// Private so that sharedDescriptor remains the only instance GetDescriptor can hand
            /// out.
            /// </summary>
            private DescriptionProperty()
            {
            }

            protected override BOPropertyValue<string> CoreGetValue(TitleTable component)
            {
                return component.dataBuffer.Description;
            }

            protected override void CoreSetValue(TitleTable component, BOPropertyValue<string> value)
            {
                component.dataBuffer.Description = value.Value;
            }

            private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
        }
    }
}
