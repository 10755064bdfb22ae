/*
 * State shared while a data source is read. It holds the structure and group lookup by name, one
 * reader per group, stored data per group, and a separate current-data slot per group that can be
 * set and removed.
 */
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime {

    public interface IDataReaderContext {

        DataSourceStructure DataStructure { get; }

        DataGroup GetGroup(string name);

        DataGroupReader GetGroupDataReader(DataGroup group);
        void AddGroupDataReader(DataGroup group, DataGroupReader reader);

        bool HasStoredData(DataGroup group);

        object GetData(DataGroup group);
        void StoreData(DataGroup group, object data);

        void SetCurrentData(DataGroup group, object data);
        void RemoveCurrentData(DataGroup group);
        object GetCurrentData(DataGroup group);

    }

}
