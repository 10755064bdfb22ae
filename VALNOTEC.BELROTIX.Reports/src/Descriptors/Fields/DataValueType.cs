/*
 * Kinds of field values. The second block are aliases sharing values, so String equals Text and
 * Integer equals Int.
 */
namespace VALNOTEC.BELROTIX.Reports.Descriptors.Fields {

    public enum DataValueType : byte {

        Undefined = 0,
        Undetermined,
        Mixed,
        Empty,
        Text,
        Int,
        Double,
        Bool,
        Date,

        String = Text,
        Integer = Int,
        Decimal = Double,
        Boolean = Bool,
        DateTime = Date

    }

}
