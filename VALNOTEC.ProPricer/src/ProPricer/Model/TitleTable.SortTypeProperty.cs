/*
 * Describes SortType as an enum property registered under PropertyIds.SortType, using one shared
 * instance that reads and writes the sort type in the table's data buffer. It supplies the shared
 * sort-type description text and names None as the substitute for an empty value.
 */
using System.Diagnostics;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class TitleTable
    {
        /// <summary>
        /// Provides type information and accessor delegates for the SortType property.
        /// </summary>
        public sealed class SortTypeProperty : BOEnumPropertyDescriptor<TitleTable, SummaryFieldSortType>
        {
            [DebuggerStepThrough]
            public static SortTypeProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private SortTypeProperty()
                : base(PropertyIds.SortType)
            {
            }

            /// <summary>
            /// This substitute is None, while OnInitializeNew gives a new table Alphabetic, so an
            /// empty value and a fresh table's value are not the same.
            /// </summary>
            protected override SummaryFieldSortType? CoreGetEmptySubstitute()
            {
                return SummaryFieldSortType.None;
            }

            /// <summary>
            /// Every title table uses the same description text, whatever the context.
            /// </summary>
            protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
            {
                return BOPropertyDescription.SortType.Value;
            }

            protected override BOPropertyValue<SummaryFieldSortType> CoreGetValue(TitleTable component)
            {
                return component.dataBuffer.SortType;
            }

            protected override void CoreSetValue(TitleTable component, BOPropertyValue<SummaryFieldSortType> value)
            {
                component.dataBuffer.SortType = value.Value;
            }

            private static readonly SortTypeProperty sharedDescriptor = new SortTypeProperty();
        }
    }
}
