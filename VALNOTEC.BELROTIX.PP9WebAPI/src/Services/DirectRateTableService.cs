/*
 * Builds direct rate table DTOs either from the workspace global library or from a proposal's own
 * settings. The listing path returns lightweight summaries: it gives burden and band tables with
 * empty element lists and leaves Elements unset. The single-table paths fill elements through the
 * direct, burden and band element services and pass loadRates to each. The proposal path opens the
 * proposal and reads its actual burden and band tables, which may be proposal overrides. It closes
 * the proposal in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    public class DirectRateTableService : WorkspaceBaseService
    {
        public DirectRateTableService(Workspace workspace) : base(workspace)
        {
        }

        /// <summary>
        /// This is an iterator, so the library is not read until the caller enumerates. Each table
        /// is mapped only when it is reached.
        /// </summary>
        public IEnumerable<DirectRateTableDTO> GetDirectRateTables()
        {
            foreach (IResourceRateTable table in Workspace.GlobalLibrary.ResourceRateTables.Items(false, false))
            {
                yield return new DirectRateTableDTO()
                {
                    Name = table.Name,
                    Description = table.Description,
                    BurdenRateTable = CreateBurdenRateTableInfoData(table.BurdenRateTable),
                    RateBandTable = CreateRateBandTableInfoData(table.GetBandRateTable())
                };
            }
        }

        public DirectRateTableDTO GetDirectRateTable(string tableName, bool loadRates)
        {
            var drt = Workspace.GlobalLibrary.ResourceRateTables.Find(tableName);
            // A missing name is an error here. By contrast, a proposal with no direct rate table
            // yields null.
            if (drt == null) throw new ProPricerException($"Direct Rate Table '{tableName}' not found.");

            // The burden and band element services are created inline below. Only the direct-table
            // element service is held in a local.
            var drtElementService = new DirectRateTableElementService(Workspace);

            return new DirectRateTableDTO
            {
                Name = drt.Name,
                Description = drt.Description,
                BurdenRateTable = CreateBurdenRateTableData(drt.BurdenRateTable, new BurdenRateTableElementService(Workspace), loadRates),
                RateBandTable = CreateRateBandTableData(drt.GetBandRateTable(), new RateBandTableElementService(Workspace), loadRates),
                Elements = drtElementService.GetDirectRateTableElements(tableName, loadRates)
            };
        }

        public DirectRateTableDTO GetDirectRateTableByProposal(Guid proposalId, bool loadRates)
        {
            var prop = Workspace.Proposals.Find(proposalId);
            if (prop == null) throw new ProPricerException("Proposal not found");

            var drtElementService = new DirectRateTableElementService(Workspace);

            // The proposal must be open before its rate tables are read. The finally block closes
            // it on every exit, including the early null return and any exception.
            prop.Open();
            try
            {
                // A proposal without a direct rate table returns null rather than throwing.
                if (prop.DirectRateTable == null) return null;

                return new DirectRateTableDTO
                {
                    Name = prop.DirectRateTable.Name,
                    Description = prop.DirectRateTable.Description,
                    BurdenRateTable = CreateBurdenRateTableData(prop.ActualBurdenRateTable, new BurdenRateTableElementService(Workspace), loadRates, prop),
                    RateBandTable = CreateRateBandTableData(prop.ActualBandRateTable, new RateBandTableElementService(Workspace), loadRates, prop),
                    Elements = drtElementService.GetDirectRateTableElements(prop.DirectRateTable.Name, loadRates, prop)
                };
            }
            finally
            {
                prop.Close();
            }
        }

        /// <summary>
        /// Unlike the band table builder, this does not check the table for null. IsOverride keeps
        /// its default, and Elements is an empty sequence rather than null.
        /// </summary>
        private BurdenRateTableDTO CreateBurdenRateTableInfoData(BurdenRateTable table)
        {
            var algorithm = table.Algorithm.GetSource();
            return new BurdenRateTableDTO
            {
                Name = table.Name,
                Description = table.Description,
                AlgorithmData = algorithm.GetData(),
                TotalPriceElementName = algorithm.TotalPriceElement?.Description,
                AssetTableName = table.AssetTable?.Name,
                Timescale = table.Timescale.GetText(),
                Elements = Enumerable.Empty<BurdenRateTableElementDTO>()
            };
        } 

        private RateBandTableDTO CreateRateBandTableInfoData(BandRateTable table)
        {
            // A direct rate table with no band table gives a null RateBandTable in its DTO.
            if (table == null) return null;
            return new RateBandTableDTO
            {
                Name = table.Name,
                Description = table.Description,
                Elements = Enumerable.Empty<RateBandTableElementDTO>()
            };
        }

        /// <summary>
        /// IsOverride is true only when a proposal is given and it has its own BurdenRateTable.
        /// With no proposal, the flag is false and the elements come from the plain overload. With
        /// a proposal, they come from the proposal-aware overload.
        /// </summary>
        private BurdenRateTableDTO CreateBurdenRateTableData(BurdenRateTable table, BurdenRateTableElementService elementService, bool loadRates, Proposal proposal = null)
        {
            var algorithm = table.Algorithm.GetSource();
            return new BurdenRateTableDTO
                       {
                           Name = table.Name,
                           Description = table.Description,
                           AlgorithmData = algorithm.GetData(),
                           TotalPriceElementName = algorithm.TotalPriceElement?.Description,
                           AssetTableName = table.AssetTable?.Name,
                           Timescale = table.Timescale.GetText(),
                           IsOverride = proposal?.BurdenRateTable != null,
                           Elements = proposal != null
                                  ? elementService.GetBurdenRateTableElements(table.Name, loadRates, proposal)
                                  : elementService.GetBurdenRateTableElements(table.Name, loadRates)
                       };
        }

        private RateBandTableDTO CreateRateBandTableData(BandRateTable table, RateBandTableElementService elementService, bool loadRates, Proposal proposal = null)
        {
            // A null band table short-circuits to null, so the element service is never called.
            if (table == null) return null;
            return new RateBandTableDTO
                       {
                           Name = table.Name,
                           Description = table.Description,
                           IsOverride = proposal?.BandRateTable != null,
                           Elements = proposal != null 
                                ? elementService.GetRateBandTableElements(table.Name, loadRates, proposal) 
                                : elementService.GetRateBandTableElements(table.Name, loadRates)
                };
        }

    }
}
