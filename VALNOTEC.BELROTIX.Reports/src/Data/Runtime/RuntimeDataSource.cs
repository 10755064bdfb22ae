/*
 * Holds a data source's structure and its root group collection, which stays null until SetData.
 * It also holds an empty flag that is false until SetEmpty is called.
 */
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime {

    public class RuntimeDataSource {

        public RuntimeDataSource(DataSourceStructure structure) {
            Structure = structure;
            Data = null;
        }

        public DataSourceStructure Structure { get; }

        public RuntimeGroupDataCollection Data { get; private set; }

        public void SetData(RuntimeGroupDataCollection data) {
            Data = data;
        }

        public bool IsEmpty { get; private set; }

        public void SetEmpty(bool isEmpty) {
            IsEmpty = isEmpty;
        }

        /// <summary>
        /// Does nothing before SetData; afterwards it runs field calculation through the whole
        /// group tree.
        /// </summary>
        public void CalculateData(IDataContext dataContext) {
            if (Data == null) {
                return;
            }
            Data.CalculateFieldData(dataContext);
        }

    }

}
