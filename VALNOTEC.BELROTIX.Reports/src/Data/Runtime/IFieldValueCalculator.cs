/*
 * Computes one field's value for an item within its collection.
 */
namespace VALNOTEC.BELROTIX.Reports.Data.Runtime {

    public interface IFieldValueCalculator {

        DataValue Calculate(DataField field, RuntimeGroupData level, RuntimeGroupDataCollection container);

    }

}
