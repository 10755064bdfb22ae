using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    /// <summary>
    /// The refresh of each rate manager. A manager compares what its cached rates were built from
    /// (table and its content version, overrides, proposal timescale and period, base date) with
    /// the current values; on any difference it takes the new values, drops its providers and
    /// cached rates, and increments its version so that dependent managers refresh too.
    /// </summary>
    internal sealed partial class CallaTiaManager
    {
        private sealed partial class BurdenRateManager
        {
            internal override bool Update()
            {
                var table = getTable(PriceManager);
                var version = table != null ? table.ContentVersion : 0;
                var overrideVersion = PriceManager.burdenRateOverrideVersion;
                var algorithm = table != null ? table.DataBuffer.Algorithm : null;
                var algorithmVersion = algorithm != null ? algorithm.ContentVersion : 0;
                var exchangeRateVersion = PriceManager.exchangeRateManager.Version;
                var currency = ProposalInfo.Currency;
                var capPerHead = ProposalInfo.CapPerHead;
                var proposalTimescale = ProposalInfo.Timescale;
                var proposalPeriod = ProposalInfo.Period;
                var costBaseDate = Proposal.DataBuffer.BurdenRateBaseDate;
                // A TPE manager whose table is the table of an earlier manager uses that
                // manager's providers.
                var owner = prevManager != null ? prevManager.GetManagerFor(table) : null;
                var ownerVersion = owner != null ? owner.Version : 0;

                if(Version != 0 && Table == table && SourceVersion == version && OverrideVersion == overrideVersion &&
                    Algorithm == algorithm && AlgorithmVersion == algorithmVersion && ExchangeRateVersion == exchangeRateVersion &&
                    Currency == currency && CapPerHead == capPerHead && TimescaleInfoEquals(ProposalTimescale, proposalTimescale) &&
                    ProposalPeriod == proposalPeriod && CostBaseDate == costBaseDate && tableOwner == owner && tableOwnerVersion == ownerVersion)
                {
                    return false;
                }

                Table = table;
                SourceVersion = version;
                OverrideVersion = overrideVersion;
                Algorithm = algorithm;
                AlgorithmVersion = algorithmVersion;
                ExchangeRateVersion = exchangeRateVersion;
                Currency = currency;
                CapPerHead = capPerHead;
                ProposalTimescale = proposalTimescale;
                ProposalPeriod = proposalPeriod;
                CostBaseDate = costBaseDate;
                Timescale = table != null ? table.InternalTimescale : TimeUnit.Undefined;
                tableOwner = owner;
                tableOwnerVersion = ownerVersion;

                // One rate per regular burden cost element of the algorithm; caps apply only
                // where the data model supports them and a capped element exists.
                RateElementCount = algorithm != null ? algorithm.BurdenCostElements.Regular.Count : 0;
                HasCappedElements = DataModel.SupportsBurdenCap && algorithm != null &&
                    algorithm.BurdenCostElements.Regular.Any(item => item.Type.SupportsCap());
                CapFiscalOffset = Proposal.BurdenCapFiscalOffset;

                providers = KeyProvider.CreateKeyedSetBuffer<BurdenPool, BurdenRateProvider>();
                rateBuffer = Array<double>.Empty;
                rateCount = 0;
                capBuffer = null;
                capCount = 0;

                Version++;

                return true;
            }
        }

        private sealed partial class ResourceRateManager
        {
            internal override bool Update()
            {
                var table = getTable(PriceManager);
                var version = table != null ? ((CoreObject)table).ContentVersion : 0;
                var overrideVersion = PriceManager.directRateOverrideVersion;
                var proposalTimescale = ProposalInfo.Timescale;
                var proposalPeriod = ProposalInfo.Period;
                var costBaseDate = Proposal.DataBuffer.DirectRateBaseDate;
                var bandVersion = BandRateManager != null ? BandRateManager.Version : 0;
                var equivalent = GetEquivalentManager();
                var equivalentVersion = equivalent != null ? equivalent.Version : 0;

                if(Version != 0 && Table == table && SourceVersion == version && OverrideVersion == overrideVersion &&
                    TimescaleInfoEquals(ProposalTimescale, proposalTimescale) && ProposalPeriod == proposalPeriod &&
                    CostBaseDate == costBaseDate && bandRateManagerVersion == bandVersion &&
                    equivalentManager == equivalent && equivalentManagerVersion == equivalentVersion)
                {
                    return false;
                }

                Table = table;
                SourceVersion = version;
                OverrideVersion = overrideVersion;
                ProposalTimescale = proposalTimescale;
                ProposalPeriod = proposalPeriod;
                CostBaseDate = costBaseDate;
                Timescale = table != null ? table.Timescale : TimeUnit.Undefined;
                bandRateManagerVersion = bandVersion;
                equivalentManager = equivalent;
                equivalentManagerVersion = equivalentVersion;

                providers = KeyProvider.CreateKeyedSetBuffer<Resource, ResourceRateProvider>();

                Version++;

                return true;
            }
        }

        private sealed partial class BandRateManager
        {
            internal override bool Update()
            {
                var table = getTable(PriceManager);
                var version = table != null ? table.ContentVersion : 0;
                var fallbackTable = getFallbackTable(PriceManager);
                var fallbackVersion = fallbackTable != null ? fallbackTable.ContentVersion : 0;
                var overrideVersion = PriceManager.bandRateOverrideVersion;
                var proposalTimescale = ProposalInfo.Timescale;
                var proposalPeriod = ProposalInfo.Period;
                // Band rates are based on the direct rate base date, as the proposal reads them.
                var costBaseDate = Proposal.DataBuffer.DirectRateBaseDate;
                var equivalent = GetEquivalentManager();
                var equivalentVersion = equivalent != null ? equivalent.Version : 0;

                if(Version != 0 && Table == table && SourceVersion == version && FallbackTable == fallbackTable &&
                    FallbackVersion == fallbackVersion && OverrideVersion == overrideVersion &&
                    TimescaleInfoEquals(ProposalTimescale, proposalTimescale) && ProposalPeriod == proposalPeriod &&
                    CostBaseDate == costBaseDate && equivalentManager == equivalent && equivalentManagerVersion == equivalentVersion)
                {
                    return false;
                }

                Table = table;
                SourceVersion = version;
                FallbackTable = fallbackTable;
                FallbackVersion = fallbackVersion;
                OverrideVersion = overrideVersion;
                ProposalTimescale = proposalTimescale;
                ProposalPeriod = proposalPeriod;
                CostBaseDate = costBaseDate;
                Timescale = table != null ? table.InternalTimescale : fallbackTable != null ? fallbackTable.InternalTimescale : TimeUnit.Undefined;
                equivalentManager = equivalent;
                equivalentManagerVersion = equivalentVersion;

                providers = KeyProvider.CreateKeyedSetBuffer<RateBand, BandRateProvider>();

                Version++;

                return true;
            }
        }

        private sealed partial class ScheduledRateManager
        {
            internal override bool Update()
            {
                var table = Proposal.DataBuffer.ScheduledRateTable;
                var version = table != null ? table.ContentVersion : 0;
                var overrideVersion = PriceManager.scheduledRateOverrideVersion;
                var proposalTimescale = ProposalInfo.Timescale;
                var proposalPeriod = ProposalInfo.Period;
                var costBaseDate = Proposal.DataBuffer.ScheduledRateBaseDate;

                if(Version != 0 && Table == table && SourceVersion == version && OverrideVersion == overrideVersion &&
                    TimescaleInfoEquals(ProposalTimescale, proposalTimescale) && ProposalPeriod == proposalPeriod &&
                    CostBaseDate == costBaseDate)
                {
                    return false;
                }

                Table = table;
                SourceVersion = version;
                OverrideVersion = overrideVersion;
                ProposalTimescale = proposalTimescale;
                ProposalPeriod = proposalPeriod;
                CostBaseDate = costBaseDate;
                Timescale = table != null ? table.InternalTimescale : TimeUnit.Undefined;

                providers = KeyProvider.CreateKeyedSetBuffer<ScheduledRateTableElement, ScheduledRateProvider>();

                Version++;

                return true;
            }
        }

        private sealed partial class ExchangeRateManager
        {
            internal override bool Update()
            {
                var table = Proposal.DataBuffer.ExchangeRateTable;
                var version = table != null ? table.ContentVersion : 0;
                var overrideVersion = PriceManager.exchangeRateOverrideVersion;
                var proposalTimescale = ProposalInfo.Timescale;
                var proposalPeriod = ProposalInfo.Period;
                var costBaseDate = Proposal.DataBuffer.ExchangeRateBaseDate;

                if(Version != 0 && Table == table && SourceVersion == version && OverrideVersion == overrideVersion &&
                    TimescaleInfoEquals(ProposalTimescale, proposalTimescale) && ProposalPeriod == proposalPeriod &&
                    CostBaseDate == costBaseDate)
                {
                    return false;
                }

                Table = table;
                SourceVersion = version;
                OverrideVersion = overrideVersion;
                ProposalTimescale = proposalTimescale;
                ProposalPeriod = proposalPeriod;
                CostBaseDate = costBaseDate;
                Timescale = table != null ? table.InternalTimescale : TimeUnit.Undefined;

                // The cached rates are keyed by periods of the old timescale.
                cache.Clear();

                Version++;

                return true;
            }
        }
    }
}
