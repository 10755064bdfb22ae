/*
 * Finds a resource rate table by case-insensitive name, in the global library or in a given
 * proposal's library. It opens the table, converts each element to a DirectRateTableElementDTO,
 * and closes the table in a finally block even if conversion throws. Results go into a List before
 * returning, so the table is already closed when the caller reads them. An unknown table name
 * gives an empty list, not an exception. Rates are filled only when loadRates is true.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    public partial class DirectRateTableElementService : WorkspaceBaseService
    {
        public DirectRateTableElementService(Workspace workspace) : base(workspace)
        {
        }

        /// <summary>
        /// Returns the detail records for a direct rate table when provided a direct rate table name
        /// </summary>
        /// <param name="rateTableName"></param>
        /// <returns></returns>
        public IList<DirectRateTableElementDTO> GetDirectRateTableElements(string rateTableName, bool loadRates)
        {
            var items = new List<DirectRateTableElementDTO>();
            // If several table names differ only in case, FirstOrDefault takes the first match in
            // the collection's order.
            var directRateTable = Workspace.GlobalLibrary.ResourceRateTables.Items(false)
                .FirstOrDefault(t => t.Name.Equals(rateTableName, StringComparison.InvariantCultureIgnoreCase));
            if (directRateTable == null)
            {
                return items;
            }
            directRateTable.Open();
            try
            {
                // The band rate table is checked once per table, and the answer is reused for
                // every element. When there is none, RateBandName is empty.
                bool hasBandRateTable = directRateTable.GetBandRateTable() != null;
                foreach (var element in directRateTable.Elements.Items(false))
                {
                    items.Add(CreateDirectRateTableElementData(element, hasBandRateTable, loadRates));
                }
            }
            finally
            {
                directRateTable.Close();
            }
            return items;
        }

        /// <summary>
        /// Returns the detail records of the direct rate table and the detail records of all the direct rate table overrides
        /// </summary>
        /// <param name="rateTableName"></param>
        /// <param name="loadRates"></param>
        /// <returns></returns>
        public IList<DirectRateTableElementDTO> GetDirectRateTableElements(string rateTableName, bool loadRates, Proposal proposal)
        {
            var items = new List<DirectRateTableElementDTO>();
            var directRateTable = proposal.Library.ResourceRateTables.Items(false)
                .FirstOrDefault(t => t.Name.Equals(rateTableName, StringComparison.InvariantCultureIgnoreCase));
            if (directRateTable == null)
            {
                return items;
            }
            directRateTable.Open();
            try
            {
                bool hasBandRateTable = directRateTable.GetBandRateTable() != null;
                foreach (var element in directRateTable.Elements.Items(false))
                {
                    items.Add(CreateDirectRateTableElementData(element, hasBandRateTable, loadRates, proposal));
                }
            }
            finally
            {
                directRateTable.Close();
            }
            return items;
        }

        /// <summary>
        /// A null proposal (the default) selects the two-argument RateInfo.Load, which has no
        /// proposal.
        /// </summary>
        private DirectRateTableElementDTO CreateDirectRateTableElementData(IResourceRateTableElement element, bool hasBandRateTable, bool loadRates, Proposal proposal = null)
        {
            // When loadRates is false, RateInfo keeps a null DefaultRate and an empty Rates
            // dictionary, and these are what the DTO receives.
            RateInfo rateInfo = new RateInfo();
            if (loadRates)
            {
                if (proposal != null)
                {
                    rateInfo.Load(Workspace, element, proposal);
                }
                else
                {
                    rateInfo.Load(Workspace, element);
                }
            }

            return new DirectRateTableElementDTO
            {
                ResourceName = element.Resource.GetNameOrDefault(),
                ResourceDescription = element.Resource.Description,
                ResourceType = element.Resource.Type.ToString(),
                ResourceClassName = element.ResourceClass.GetNameOrDefault(),
                ResourceRateType = element.RateType.ToString(),
                BTLPosition = element.BTLPosition,
                IndirectPoolName = element.BurdenPool.GetNameOrDefault(),
                RateBandName = hasBandRateTable ? element.GetRateBand().GetNameOrDefault() : string.Empty,
                AccountingCalendarName = element.Calendar.GetNameOrDefault(),
                ResourceFields = GetResourceFields(element.DefaultResourceFields),
                RateInfo = new RateInfoDTO { DefaultRate = rateInfo.DefaultRate, Rates = rateInfo.Rates },
            };
        }

        /// <summary>
        /// Flattens a resource field collection into field name to text. Fields whose text is null
        /// or empty are left out, so a field with empty text simply does not appear. Dictionary.Add
        /// throws ArgumentException if two definitions have the same Name.
        /// </summary>
        private Dictionary<string, string> GetResourceFields(IResourceFieldCollection source)
        {
            var result = new Dictionary<string, string>();
            foreach (KeyValuePair<IResourceFieldDefinition, IResourceFieldStandardValue> keyValuePair in source)
            {
                if (!string.IsNullOrEmpty(keyValuePair.Value.GetText()))
                {
                    result.Add(keyValuePair.Key.Name, keyValuePair.Value.GetText());
                }
            }
            return result;
        }

        private partial class RateInfo
        {
            /// <summary>
            /// Exposes the fields below read-only; only the class's own Load code changes them.
            /// </summary>
            public double? DefaultRate => this.defaultRate;
            public Dictionary<DateTime, RateInfoValueDTO> Rates => this.rates;
            /// <summary>
            /// Stays null until Load assigns it.
            /// </summary>
            double? defaultRate;
            /// <summary>
            /// Starts as an empty dictionary, so Rates is never null even when no rates are loaded.
            /// </summary>
            private Dictionary<DateTime, RateInfoValueDTO> rates = new Dictionary<DateTime, RateInfoValueDTO>();
        }
    }
}
