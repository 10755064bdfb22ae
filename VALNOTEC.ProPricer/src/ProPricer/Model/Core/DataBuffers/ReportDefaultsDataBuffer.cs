/*
 * Holds report default settings: burden-rate printing and decimals, a script file name, standard
 * and comparison title lines, a footer, two CRW switches, and a set of worksheet name strings,
 * including the comparison prefix and separator. Only the two title arrays need extra work when
 * the buffer is cloned.
 */
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class ReportDefaultsDataBuffer : BODataBuffer
    {
        #region fields

        internal bool PrintBurRateAndBases;
        internal byte AverageBurRateDecimals;

        internal string ScriptFileName;
        /// <summary>
        /// Arrays of title lines. They are the only mutable reference fields here, so
        /// InitializeClone processes them.
        /// </summary>
        internal string[] RptStdTitle;
        internal string[] RptCompTitle;
        internal string RptFooter;


        /// <summary>
        /// Two separate bool settings declared together.
        /// </summary>
        internal bool CRWFullPricing, CRWUseBidCurrency;

        internal string WorksheetRateBands;
        internal string WorksheetDirectRates;
        internal string WorksheetDirectRatesExpected;
        internal string WorksheetBurdenRates;
        internal string WorksheetBurdenRatesExpected;
        internal string WorksheetExchangeRates;
        internal string WorksheetScheduledRates;

        internal string WorksheetRateCard;
        internal string WorksheetAccountingCalendar;
        internal string WorksheetWorkSchedule;
        internal string WorksheetBurdenCap;
        internal string WorksheetCapFactor;
        internal string WorksheetFormula;
        internal string WorksheetTravelRates;
        internal string WorksheetTravel;
        internal string WorksheetMaterial;
        internal string WorksheetGroupFactors;

        internal string WorksheetResourceGroups;
        internal string WorksheetResourceGroupBase;
        internal string WorksheetResourceAllocations;
        internal string WorksheetResourceAllocationBase;

        internal string WorksheetPricing;
        internal string WorksheetPricingBase;

        internal string WorksheetTPEFactors;
        internal string WorksheetPricingBestCase;
        internal string WorksheetPricingWorstCase;
        internal string WorksheetPricingExpected;

        internal string WorksheetFormulaSplit;

        /// <summary>
        /// Prefix text and its separator, stored as two separate strings.
        /// </summary>
        internal string ComparisonWorksheetPrefix;
        internal string ComparisonWorksheetPrefixSeparator;

        #endregion

        #region constructor

        internal ReportDefaultsDataBuffer() {}

        #endregion

        /// <summary>
        /// After the base clone step, both title arrays are passed through CloneHelper.CloneArray.
        /// The other fields are strings, bools or a byte, so they are either immutable or copied by
        /// value.
        /// </summary>
        protected override void InitializeClone()
        {
            base.InitializeClone();
            RptStdTitle = CloneHelper.CloneArray(RptStdTitle);
            RptCompTitle = CloneHelper.CloneArray(RptCompTitle);
        }
    }
}
