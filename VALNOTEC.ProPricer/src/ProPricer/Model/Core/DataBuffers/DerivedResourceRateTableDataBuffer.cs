/*
 * Extends the resource rate table buffer with a base rate table reference, and with an equality
 * test that looks at that reference only for master tables.
 */
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public abstract class DerivedResourceRateTableDataBuffer : ResourceRateTableDataBuffer
    {
		#region instance fields

        #region Reference fields

        private VALNOTEC.ProPricer.Model.General.IResourceRateTable baseRateTable;

		#endregion

		#endregion

		#region Constructors, Finalizer

        internal DerivedResourceRateTableDataBuffer() { }

		#endregion

		#region instance properties (internal)

        internal VALNOTEC.ProPricer.Model.General.IResourceRateTable BaseRateTable
        {
            get { return this.baseRateTable; }
            set { this.SetReferenceField(ref this.baseRateTable, value); }
        }

		#endregion

		#region static methods (internal)

        /// <summary>
        /// Two buffers are equal when the inherited fields match and both agree on the Master flag.
        /// Base rate tables are compared by reference only when that flag is set, so two non-master
        /// buffers with different base tables still count as equal.
        /// </summary>
        internal static bool Equals(DerivedResourceRateTableDataBuffer x, DerivedResourceRateTableDataBuffer y)
        {
            return ResourceRateTableDataBuffer.Equals(x, y)
                && x.GetDataFlags(Data.Core.CoreDataFlags.Master) == y.GetDataFlags(Data.Core.CoreDataFlags.Master)
                && (!x.GetDataFlags(Data.Core.CoreDataFlags.Master) || x.BaseRateTable == y.BaseRateTable);
        }

		#endregion
    }
}
