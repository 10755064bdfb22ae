namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    using System.Collections.Generic;
    using DTOs;
    using ProPricer.General;
    using ProPricer.Model;

    /// <summary>
    /// Burden Rate Table service
    /// </summary>
    /// <seealso cref="VALNOTEC.BELROTIX.PP9WebAPI.Services.WorkspaceBaseService" />
    public class BurdenRateTableService : WorkspaceBaseService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BurdenRateTableService"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public BurdenRateTableService(Workspace workspace) : base(workspace) { }

        /// <summary>
        /// Gets the burden rate tables.
        /// </summary>
        public IEnumerable<BurdenRateTableDTO> GetBurdenRateTables()
        {
            // Each table is converted as the caller enumerates, so library errors surface during
            // enumeration.
            foreach (var table in Workspace.GlobalLibrary.BurdenRateTables.Items(false))
            {
                yield return CreateBurdenRateTableData(table);
            }
        }

        /// <summary>
        /// Gets the burden rate table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <exception cref="ProPricerException"></exception>
        public BurdenRateTableDTO GetBurdenRateTable(string tableName)
        {
            var burdenRateTable = Workspace.GlobalLibrary.BurdenRateTables.Find(tableName);

            if (burdenRateTable == null)
            {
                // A missing table raises an error, whereas the element services return an empty
                // list instead.
                throw new ProPricerException($"Burden Rate Table '{tableName}' not found.");
            }

            return CreateBurdenRateTableData(burdenRateTable);
        }

        private BurdenRateTableDTO CreateBurdenRateTableData(BurdenRateTable table)
        {
            // The algorithm is serialized through its source, and the text and total price element
            // name both come from that one source.
            var source = table.Algorithm.GetSource();

            return new BurdenRateTableDTO
            {
                Name = table.Name,
                Description = table.Description,
                Timescale = table.Timescale.ToString(),
                AssetTableName = table.AssetTable?.Name,
                AlgorithmData = source.GetData(),
                TotalPriceElementName = source.TotalPriceElement?.Description
            };
        }
    }
}
