/*
 * Stores proposal-wide default settings: decimals, contract and fee basis, task and resource id
 * formats, feature switches, travel and per-diem values, three-point-estimate factors, and
 * references to a curve, a CER table and a material cost rule set. Value settings are plain fields
 * written directly. The three reference-typed settings are assigned through SetReferenceField
 * behind properties.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class ProposalDefaultsDataBuffer : BODataBuffer
    {
        #region fields

        internal byte ResourceDecimals;
        /// <summary>
        /// Nullable, so it can be left unset, unlike ResourceDecimals.
        /// </summary>
        internal Byte? ScheduledRateDecimals;
        internal ContractType ContractType;
        internal ProfitType FeeBase;

        internal string TaskIdLabel;
        internal NameType TaskIdType;
        internal SummaryFieldSortType TaskIdSortType;
        internal byte TaskIdMaxLength;

        internal NameType ResourceIdType;

        internal bool EnableActivities;
        internal bool ActivitiesLimitToLabor;
        internal bool ApplyTaskSecurity;

        internal FormulaDifferenceValidation FormulaDifferenceValidation;

        internal bool EnableProcessLog;
        internal bool EnableProcessLogCopy;

        internal LaborResDisplay LaborResDisplay;


        /// <summary>
        /// Backing field, written only through the Curve property.
        /// </summary>
        Curve curve;
        internal Curve Curve
        {
            get { return curve; }
            set { SetReferenceField(ref curve, value); }
        }

        internal bool AutoProtectTripEdits;

        internal byte PeoplePerCar;
        internal TravelMiscQtyFormula MiscQtyFormula;

        internal double PerDiemSingleDay;
        internal double PerDiemFirstDay;
        internal double PerDiemLastDay;

        internal bool EnableThreePointEstimate;

        /// <summary>
        /// Proposal-level worst- and best-case factors.
        /// </summary>
        internal double TPEWorstCaseFactor;
        internal double TPEBestCaseFactor;

        /// <summary>
        /// Backing field for CerTable, assigned through SetReferenceField.
        /// </summary>
        CerTable cerTable;
        internal CerTable CerTable
        {
            get { return cerTable; }
            set { SetReferenceField(ref cerTable, value); }
        }

        /// <summary>
        /// Backing field for MaterialCostRuleSet, assigned the same way.
        /// </summary>
        MaterialCostRuleSet materialCostRuleSet;
        internal MaterialCostRuleSet MaterialCostRuleSet
        {
            get { return materialCostRuleSet; }
            set { SetReferenceField(ref materialCostRuleSet, value); }
        }


        #endregion

        #region constructor

        internal ProposalDefaultsDataBuffer() {}

        #endregion
    }
}
