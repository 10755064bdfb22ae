/*
 * Turns each element of a named burden rate table into a DTO. For every regular burden cost
 * element of the table's algorithm, that DTO lists the element's dated rate values. The table is
 * looked up in either the workspace's global library or a given proposal's library, opened for the
 * loop and closed afterwards, and an unknown name yields an empty list. The shared builder hands
 * rate loading to the nested BurdenCostInfo, then reads its results back by cost element name.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    using System.Collections.Generic;
    using DTOs;
    using ProPricer.Data;
    using ProPricer.Model;

    /// <seealso cref="VALNOTEC.BELROTIX.PP9WebAPI.Services.WorkspaceBaseService" />
    public partial class BurdenRateTableElementService : WorkspaceBaseService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BurdenRateTableElementService"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public BurdenRateTableElementService(Workspace workspace) : base(workspace) { }

        /// <summary>
        /// Gets the burden rate table elements.
        /// </summary>
        /// <param name="rateTableName">Name of the rate table.</param>
        /// <param name="loadRates">if set to <c>true</c> load the rates for the elements.</param>
        public IList<BurdenRateTableElementDTO> GetBurdenRateTableElements(string rateTableName, bool loadRates)
        {
            var output = new List<BurdenRateTableElementDTO>();

            // A missing table is not an error here: the caller gets an empty list, whereas
            // BurdenRateTableService throws for an unknown name.
            var burdenRateTable = Workspace.GlobalLibrary.BurdenRateTables.Find(rateTableName);

            if (burdenRateTable == null)
                return output;

            burdenRateTable.Open();

            // Open comes before the try, so Close runs only for a table that was opened. The
            // finally closes it even if building an element throws, and the partly filled list is
            // then discarded.
            try
            {
                var hasBandRateTable = burdenRateTable.AssetTable != null;
                foreach (var element in burdenRateTable.Elements.Items(false))
                {
                    output.Add(CreateBurdenRateTableElementData(element, burdenRateTable.Algorithm.BurdenCostElements.Regular, hasBandRateTable, burdenRateTable.Timescale, loadRates));
                }
            }
            finally
            {
                burdenRateTable.Close();
            }

            return output;
        }

        /// <summary>
        /// Gets the burden rate table elements.
        /// </summary>
        /// <param name="rateTableName">Name of the rate table.</param>
        /// <param name="loadRates">if set to <c>true</c> [load rates].</param>
        /// <param name="proposal">The proposal.</param>
        public IList<BurdenRateTableElementDTO> GetBurdenRateTableElements(string rateTableName, bool loadRates, Proposal proposal)
        {
            var output = new List<BurdenRateTableElementDTO>();

            // A null proposal throws on this line. Otherwise the flow matches the overload above,
            // with the proposal passed on so Load receives it.
            var burdenRateTable = proposal.Library.BurdenRateTables.Find(rateTableName);

            if (burdenRateTable == null)
                return output;

            burdenRateTable.Open();

            try
            {
                var hasBandRateTable = burdenRateTable.AssetTable != null;
                foreach (var element in burdenRateTable.Elements.Items(false))
                {
                    output.Add(CreateBurdenRateTableElementData(element, burdenRateTable.Algorithm.BurdenCostElements.Regular, hasBandRateTable, burdenRateTable.Timescale, loadRates, proposal));
                }
            }
            finally
            {
                burdenRateTable.Close();
            }

            return output;
        }

        private BurdenRateTableElementDTO CreateBurdenRateTableElementData(BurdenRateTableElement element, IReadOnlyList<BurdenCostElement> inputCostElements, bool hasBandRateTable, TimeUnit tableTimeUnit, bool loadRates, Proposal proposal = null)
        {
            var burdenCostInfo = new BurdenCostInfo();

            // Unlike the rate band service, Load is called whatever loadRates is, and loadRates is
            // passed through to it. The overload is picked only by whether a proposal was given.
            if (proposal != null)
            {
                burdenCostInfo.Load(Workspace, element, inputCostElements, tableTimeUnit, loadRates, proposal);
            }
            else
            {
                burdenCostInfo.Load(Workspace, element, inputCostElements, tableTimeUnit, loadRates);
            }

            var costElementInfoCount = inputCostElements.Count;
            // The array has one slot per regular cost element, in the same order: with cost
            // elements A, B and C the result holds three BurdenRateInfoDTOs, where index i names
            // inputCostElements[i] and carries its rates.
            var burdenRateInfoList = new BurdenRateInfoDTO[costElementInfoCount];
            for (int i = 0; i < costElementInfoCount; i++)
            {
                // GetCostElementInfo uses the dictionary indexer, so a name that was never added
                // throws KeyNotFoundException rather than returning null.
                var info = burdenCostInfo.GetCostElementInfo(inputCostElements[i].Name);
                var burdenCostElementRateInfo = new BurdenRateInfoDTO
                {
                    BurdenCostElementName = inputCostElements[i].Name,
                    Rates = info
                };

                burdenRateInfoList[i] = burdenCostElementRateInfo;
            }

            return new BurdenRateTableElementDTO
            {
                BurdenPoolName = element.BurdenPool.GetNameOrDefault(),
                BurdenPoolDescription = element.BurdenPool.Description,
                BurdenRateInfo = burdenRateInfoList
            };
        }

        private partial class BurdenCostInfo
        {
            /// <summary>
            /// Keyed first by burden cost element name, then by date, and read back by
            /// GetCostElementInfo.
            /// </summary>
            private Dictionary<string, Dictionary<System.DateTime, RateInfoValueDTO>> data = new Dictionary<string, Dictionary<System.DateTime, RateInfoValueDTO>>();

            public Dictionary<System.DateTime, RateInfoValueDTO> GetCostElementInfo(string elementName)
            {
                return data[elementName];
            }
        }
    }
}
