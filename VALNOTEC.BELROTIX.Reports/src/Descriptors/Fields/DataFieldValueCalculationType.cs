/*
 * How a field's value is calculated; None is 0, the byte default.
 */
namespace VALNOTEC.BELROTIX.Reports.Descriptors.Fields {

    public enum DataFieldValueCalculationType : byte {

        None = 0,
        Sum,
        HierarchicalSum,
        Min,
        Max,
        Avg,

    }

}
