namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    using System.Collections.Generic;
    using DTOs;
    using ProPricer.General;
    using ProPricer.Model;

    /// <summary>
    /// Rate Band Table service
    /// </summary>
    /// <seealso cref="VALNOTEC.BELROTIX.PP9WebAPI.Services.WorkspaceBaseService" />
    public class RateBandTableService : WorkspaceBaseService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RateBandTableService"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public RateBandTableService(Workspace workspace) : base(workspace) { }

        /// <summary>
        /// Gets the rate band tables.
        /// </summary>
        public IEnumerable<RateBandTableDTO> GetRateBandTables()
        {
            foreach (var table in Workspace.GlobalLibrary.BandRateTables.Items(false))
            {
                yield return CreateRateBandTableData(table);
            }
        }

        /// <summary>
        /// Gets the rate band table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <exception cref="ProPricerException"></exception>
        public RateBandTableDTO GetRateBandTable(string tableName)
        {
            var rateBandTable = Workspace.GlobalLibrary.BandRateTables.Find(tableName);

            if (rateBandTable == null)
            {
                // A missing table raises an error, whereas the element service returns an empty
                // list instead.
                throw new ProPricerException($"Rate Band Table '{tableName}' not found.");
            }

            return CreateRateBandTableData(rateBandTable);
        }

        private RateBandTableDTO CreateRateBandTableData(BandRateTable table)
        {
            // Only name and description are returned. Elements come from
            // RateBandTableElementService.
            return new RateBandTableDTO
            {
                Name = table.Name,
                Description = table.Description,
            };
        }
    }
}
