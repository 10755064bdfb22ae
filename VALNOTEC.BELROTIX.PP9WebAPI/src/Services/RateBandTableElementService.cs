/*
 * Turns each element of a named rate band table into a DTO carrying its band name, description,
 * rate type, band type and optional rate data. The table comes from either the workspace's global
 * library or a given proposal's library. It is opened around the element loop and closed
 * afterwards, and an unknown name yields an empty list. Rates are gathered through the nested
 * RateInfo only when the caller asks for them.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    using System;
    using System.Collections.Generic;
    using DTOs;
    using ProPricer.Data;
    using ProPricer.Model;

    /// <seealso cref="VALNOTEC.BELROTIX.PP9WebAPI.Services.WorkspaceBaseService" />
    public partial class RateBandTableElementService : WorkspaceBaseService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RateBandTableElementService"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public RateBandTableElementService(Workspace workspace) : base(workspace) { }

        /// <summary>
        /// Gets the rate band table elements.
        /// </summary>
        /// <param name="rateTableName">Name of the rate table.</param>
        /// <param name="loadRates">if set to <c>true</c> load the rates for the elements.</param>
        public IList<RateBandTableElementDTO> GetRateBandTableElements(string rateTableName, bool loadRates)
        {
            var output = new List<RateBandTableElementDTO>();

            // A name that is not found returns an empty list instead of throwing.
            var rateBandTable = Workspace.GlobalLibrary.BandRateTables.Find(rateTableName);

            if (rateBandTable == null)
                return output;

            rateBandTable.Open();

            // The try/finally makes sure the table opened above is closed even if building an
            // element throws.
            try
            {
                foreach (var element in rateBandTable.Elements.Items(false))
                {
                    output.Add(CreateRateBandTableElementData(element, loadRates));
                }
            }
            finally
            {
                rateBandTable.Close();
            }

            return output;
        }

        /// <summary>
        /// Gets the rate band table elements.
        /// </summary>
        /// <param name="rateTableName">Name of the rate table.</param>
        /// <param name="loadRates">if set to <c>true</c> load the rates for the elements.</param>
        /// <param name="proposal">The proposal.</param>
        public IList<RateBandTableElementDTO> GetRateBandTableElements(string rateTableName, bool loadRates, Proposal proposal)
        {
            var output = new List<RateBandTableElementDTO>();

            // A null proposal throws here. Otherwise the flow matches the overload above, with the
            // proposal forwarded to Load.
            var rateBandTable = proposal.Library.BandRateTables.Find(rateTableName);

            if (rateBandTable == null)
                return output;

            rateBandTable.Open();

            try
            {
                foreach (var element in rateBandTable.Elements.Items(false))
                {
                    output.Add(CreateRateBandTableElementData(element, loadRates, proposal));
                }
            }
            finally
            {
                rateBandTable.Close();
            }

            return output;
        }

        private RateBandTableElementDTO CreateRateBandTableElementData(BandRateTableElement element, bool loadRates, Proposal proposal = null)
        {
            var rateInfo = new RateInfo();
            // With loadRates false, Load is never called and the DTO gets a null DefaultRate and
            // an empty Rates map. For example, a request without rates yields DefaultRate null and
            // Rates {}.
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

            // RateInfo in the DTO is always a new non-null RateInfoDTO, even when no rates were
            // loaded.
            return new RateBandTableElementDTO
            {
                RateBandName = element.RateBand.GetNameOrDefault(),
                RateBandDescription = element.RateBand.Description,
                RateType = element.RateType.ToString(),
                BandType = element.Type.ToString(),
                RateInfo = new RateInfoDTO
                {
                    DefaultRate = rateInfo.DefaultRate,
                    Rates = rateInfo.Rates
                }
            };
        }

        private partial class RateInfo
        {
            /// <summary>
            /// Null means no default rate is set. The property has no setter, so only members of
            /// this class can change it.
            /// </summary>
            private double? defaultRate = null;

            public double? DefaultRate
            {
                get { return defaultRate; }
            }

            /// <summary>
            /// Date-keyed rate values. The getter returns this same instance, so the DTO shares
            /// this dictionary rather than holding a copy.
            /// </summary>
            private Dictionary<System.DateTime, RateInfoValueDTO> rates = new Dictionary<System.DateTime, RateInfoValueDTO>();
            public Dictionary<System.DateTime, RateInfoValueDTO> Rates
            {
                get { return rates; }
            }
        }
    }
}
