/*
 * Kinds of parameter values. The aliases share values, so Enumeration is the same value as Custom.
 */
namespace VALNOTEC.BELROTIX.Reports.Parameters {

    public enum ReportParamaterValueType {

        Text,
        Int,
        Date,
        Bool,
        Custom,

        String = Text,
        Integer = Int,
        DateTime = Date,
        Boolean = Bool,
        Enumeration = Custom

    }

}
