/*
 * Supplies a reader for a given data group at run time.
 */
namespace VALNOTEC.BELROTIX.Reports.Data.Runtime {

    public interface IDataGroupReaderStore {

        DataGroupReader GetGroupReader(DataGroup group);
        
    }

}
