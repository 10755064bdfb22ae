/*
 * Returns travel rate tables from the global library, a single table by name, or the table
 * attached to one proposal. Each is copied into a DTO holding its day counts, rental car switches,
 * currency flag and timescale.
 */
using VALNOTEC.ProPricer.Model;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.ProPricer.General;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    public class TravelRateTableService : WorkspaceBaseService
    {
        public TravelRateTableService(Workspace workspace) : base(workspace)
        {
        }

        public IEnumerable<TravelRateTableDTO> GetTravelRateTables()
        {
            foreach (var travelRateTable in Workspace.GlobalLibrary.TravelRateTables.Items())
            {
                yield return CreateTravelRateTableData(travelRateTable);
            }
        }

        public TravelRateTableDTO GetTravelRateTable(string tableName)
        {
            var table = Workspace.GlobalLibrary.TravelRateTables.Find(tableName);

            if (table == null) { throw new ProPricerException($"Travel Rate Table '{tableName}' not found."); }

            return CreateTravelRateTableData(table);
        }

        /// <summary>
        /// This is not an iterator, so the proposal is opened and closed within this call. The
        /// finally closes it both on the null return and on any exception thrown during mapping.
        /// </summary>
        public TravelRateTableDTO GetTravelRateTableByProposal(Guid proposalId)
        {
            var proposal = Workspace.Proposals.Find(proposalId);

            if (proposal == null) { throw new ProPricerException($"Proposal {proposalId} not found"); }

            proposal.Open();
            try
            {
                var table = proposal.TravelRateTable;
                // A proposal with no travel rate table yields null, whereas a missing proposal, or
                // a missing name in GetTravelRateTable, throws.
                if (table == null) { return null; }

                return CreateTravelRateTableData(table);
            }
            finally
            {
                proposal.Close();                
            }
        }

        private TravelRateTableDTO CreateTravelRateTableData(VALNOTEC.ProPricer.Model.TravelRateTable table)
        {
            // Timescale is cast to byte, so the DTO carries the enum's numeric value narrowed to a
            // byte.
            return new TravelRateTableDTO()
            {
                Name = table.Name,
                Description = table.Description,
                DaysPerWeek = table.DaysPerWeek,
                DaysPerMonth = table.DaysPerMonth,
                EnableWeeklyRentalCarQty = table.EnableWeeklyRentalCarQty,
                EnableWeeklyRentalCarRate = table.EnableWeeklyRentalCarRate,

                EnableMonthlyRentalCarQty = table.EnableMonthlyRentalCarQty,
                EnableMonthlyRentalCarRate = table.EnableMonthlyRentalCarRate,
                MultiCurrency = table.MultiCurrency,
                Timescale = (byte)table.Timescale
            };
        }
    }
}
