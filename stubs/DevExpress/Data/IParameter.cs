// Stands in for DevExpress.Data.IParameter and DevExpress.Data.ColumnSortOrder (DevExpress.Data).
using System;

namespace DevExpress.Data
{
    public interface IParameter
    {
        string Name { get; }

        Type Type { get; }

        object Value { get; set; }
    }

    public enum ColumnSortOrder
    {
        None,
        Ascending,
        Descending
    }
}
