/*
 * Supplies the rate for one rate type (default, second or third) of one expense of a travel rate
 * table element. Time-scaled lookups go through GetRate, and a plain rate comes from
 * GetDefaultRate, read from the expense's data buffer. Precision and timescale come from the
 * expense definition and the parent table.
 */
using System;

using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    partial class TravelRateTableElement
    {
        public sealed class ExpenseRateDefinition: StandardRateDefinition, IRateProvider
        {
            internal ExpenseRateDefinition(Expense parentExpense, TravelRateType rateType)
            {
                ParentExpense = parentExpense;
                RateType = rateType;
                // PreInitialize must run before InitializeEditContext. The edit context is set up
                // only if the owning element is being edited when this object is created.
                PreInitialize();
                if (Parent.EditContext != null)
                    InitializeEditContext();
            }

            #region Members
            #region Parents
            public Expense ParentExpense { get; }
            public TravelRateType RateType { get; }
            public TravelRateTable ParentTable => ParentExpense.ParentTable;
            public TravelRateTableElement Parent => ParentExpense.Parent;
            protected override BusinessObject GetParent() => Parent;
            protected override IRateProvider GetProvider() => this;
            #endregion
            internal override int? InternalRatePrecision => ParentExpense.Definition.RatePrecision;
            internal override TimeUnit InternalTimescale => ParentTable.InternalTimescale;
            public override bool SupportsDefaultRate()
            {
                return false;
            }
            internal override bool CoreIsUndefined()
            {
                // The rate is undefined whenever the expense definition does not allow a
                // time-scaled rate of this type for this table.
                return !ParentExpense.Definition.SupportsTimescaledRate(RateType, ParentTable);
            }
            #region IRateProvider Implementation
            /// <summary>
            /// Throws if the period has no unit, or if its unit is not the table's timescale. The
            /// definedness, access and unit checks all run inside the synchronization scope.
            /// </summary>
            public Rate GetRate(TimeFrame period)
            {
                if (period.Unit == TimeUnit.None)
                    throw new InvalidOperationException();
                using (var scope = OpenSynchronizationScope())
                {
                    EnsureIsDefined();
                    EnsureIsAccessibleAndLoaded();
                    if (period.Unit != InternalTimescale)
                        throw new InvalidOperationException();
                    return GetRateInternal(period);
                }
            }
            protected override Rate GetDefaultRate()
            {
                var dataBuffer = ParentExpense.DataBuffer;
                // The default type reads Rate, IsRate2 reads Rate2, and every other type falls
                // through to Rate3. A null value gives Rate.Undefined instead of a zero rate.
                double? rate = RateType.IsDefault() ? dataBuffer.Rate : RateType.IsRate2() ? dataBuffer.Rate2 : dataBuffer.Rate3;
                if (rate == null)
                    return Rate.Undefined;
                return new Rate(this, rate.Value);
            }
            #endregion
            #endregion
        }
    }
}
