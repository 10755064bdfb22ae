/*
 * Extends a learning-curve definition with a starting unit and prices a quantity along the curve.
 * Subclasses store the starting unit, and the StartingUnit property reads and writes it through
 * the shared StartingUnitProperty descriptor. That descriptor's setter goes through
 * SetStartingUnit, so OnChanged follows. GetTotalAmount is the static entry point: it turns the
 * slope into an exponent, handles the sign of the quantity and hands off to the unit or
 * cumulative-average formula.
 */
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using System;
using VALNOTEC.ProPricer.Data;
using System.Windows.Forms;

namespace VALNOTEC.ProPricer.Model.General
{
    public abstract class LearningCurveAssignment : LearningCurveDefinition
    {
        #region Abstracts

        internal abstract int GetStartingUnit();
        protected abstract void SetStartingUnitCore(int value);

        #endregion

        /// <summary>
        /// Hides the base lookup: only the StartingUnit id is answered here, and every other id
        /// falls through to LearningCurveDefinition, which returns null for ids it does not know.
        /// </summary>
        internal new static IBOPropertyDescriptor TryGetDescriptor(BOPropertyId propertyId)
        {
            if (propertyId == PropertyIds.StartingUnit)
                return StartingUnitProperty.GetDescriptor();

            return LearningCurveDefinition.TryGetDescriptor(propertyId);
        }

        internal void SetStartingUnit(int value)
        {
            SetStartingUnitCore(value);
            OnChanged();
        }

        public int StartingUnit
        {
            get
            {
                return StartingUnitProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                StartingUnitProperty.GetDescriptor().SetValue(this, value);
            }
        }

        #region Overrides

        /// <summary>
        /// Resets the starting unit to 1 after the base resets the other fields. The Core setter
        /// raises no notification, so the single OnUpdated issued by Clear covers every field.
        /// </summary>
        protected override void ClearCore()
        {
            base.ClearCore();
            SetStartingUnitCore(1);
        }

        protected override void RestoreDefaultsCore()
        {
            base.RestoreDefaultsCore();
            SetStartingUnitCore(1);
        }

        #endregion

        /// <summary>
        /// Prices totalQty units from startingUnt, where refValue is the amount of the reference
        /// lot startRefUnit..endRefUnit. With no curve, a 100% slope, a non-positive reference or a
        /// zero quantity, the result is simply refValue * totalQty. The exponent is log2(slope/100)
        /// + 1, so a slope of 90 gives about 0.848. A negative quantity is priced on its magnitude
        /// and then negated. Example: cumulative average, slope 90, refValue 100 for unit 1 alone,
        /// 2 units from unit 1 gives 100 * 2^0.848 = 180.
        /// </summary>
        internal static double GetTotalAmount(LearningCurveType curveType, double slope, int startRefUnit, int endRefUnit, 
                                            int startingUnt, double refValue, double totalQty)
        {
            if (curveType == LearningCurveType.None || slope == 100d 
                || refValue <= 0 || totalQty == 0)
                return refValue * totalQty;

            double naturalSlope = (Math.Log(slope / 100, 2) + 1);
            int qtySign = Math.Sign(totalQty);
            totalQty = Math.Abs(totalQty);

            return qtySign * (curveType == LearningCurveType.Unit ?
                              GetUnitTotalAmount(naturalSlope, startRefUnit, endRefUnit, startingUnt, refValue, totalQty) :
                              GetCumAvgTotalAmount(naturalSlope, startRefUnit, endRefUnit, startingUnt, refValue, totalQty));
        }

        /// <summary>
        /// Each unit x costs a * x^(n-1), and units s..s+q-1 are summed as the integral from s-0.5
        /// to s+q-0.5. That integral is a * (upper^n - lower^n) / n. Example: slope 90, a = 100,
        /// units 1 and 2 give about 191, against an exact 100 + 90.
        /// </summary>
        private static double GetUnitTotalAmount(double naturalSlope, int startRefUnit, int endRefUnit, 
                                                 int startingUnit, double refValue, double totalQty)
        {
             double firstLotAmount = (startRefUnit == 1 && endRefUnit == 1 ? refValue : 
                                     GetUnitFirstLotAmount(naturalSlope, startRefUnit, endRefUnit, refValue));

             return firstLotAmount * (Math.Pow(startingUnit + totalQty - 0.5, naturalSlope) - 
                                      Math.Pow(startingUnit - 0.5,  naturalSlope)) / naturalSlope;
        }

        /// <summary>
        /// Runs the same midpoint integral backwards over startRefUnit-0.5..endRefUnit+0.5 to
        /// recover a from the lot amount.
        /// </summary>
        private static double GetUnitFirstLotAmount(double naturalSlope, int startRefUnit, int endRefUnit, double refValue)
        {
            return refValue * naturalSlope / (Math.Pow(endRefUnit + 0.5, naturalSlope) - Math.Pow(startRefUnit - 0.5, naturalSlope));
        }

        /// <summary>
        /// The first N units cost a * N^n in total, so units s..s+q-1 cost a * ((s-1+q)^n -
        /// (s-1)^n). Starting at unit 1, the subtracted term is zero and is skipped.
        /// </summary>
        private static double GetCumAvgTotalAmount(double naturalSlope, int startRefUnit, int endRefUnit, 
                                                   int startingUnit, double refValue, double totalQty)
        {
            double firstLotAmount = startRefUnit == 1 && endRefUnit == 1 ? refValue :
                                     GetCumAvgFirstLotAmount(naturalSlope, startRefUnit, endRefUnit, refValue);

            return startingUnit == 1 ? firstLotAmount * Math.Pow(totalQty, naturalSlope) :
                                       firstLotAmount * (Math.Pow(startingUnit - 1 + totalQty, naturalSlope) - 
                                                         Math.Pow(startingUnit - 1, naturalSlope));

        }

        /// <summary>
        /// Inverts the cumulative total: the reference lot is worth a * (endRefUnit^n -
        /// (startRefUnit-1)^n).
        /// </summary>
        private static double GetCumAvgFirstLotAmount(double naturalSlope, int startRefUnit, int endRefUnit, double refValue)
        {
            return refValue / (Math.Pow(endRefUnit, naturalSlope) - Math.Pow(startRefUnit - 1, naturalSlope));
        }

        public sealed class StartingUnitProperty : BOIntegerPropertyDescriptor<LearningCurveAssignment, int>
        {
            private static readonly StartingUnitProperty sharedDescriptor = new StartingUnitProperty();

            public static StartingUnitProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private StartingUnitProperty()
                : base(PropertyIds.StartingUnit)
            {
            }

            protected override LearningCurveAssignment CoreGetActualComponent(IBOComponent source)
            {
                return ((ILearningCurveAssignmentContainer)source).LearningCurve;
            }
            protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }
            /// <summary>
            /// The starting unit reads as undefined whenever the whole curve is, for example when
            /// its type is None.
            /// </summary>
            protected override bool CoreIsUndefined(LearningCurveAssignment component)
            {
                return !component.IsDefined();
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            /// <summary>
            /// Lower bound 1 with no upper bound, the same value that ClearCore and
            /// RestoreDefaultsCore write.
            /// </summary>
            protected override ValueRange<int> CoreGetRange(IComponentContext context)
            {
                return new ValueRange<int>(1, null);
            }

            protected override BOPropertyValue<int> CoreGetValue(LearningCurveAssignment component)
            {
                return component.GetStartingUnit();
            }
            protected override void CoreSetValue(LearningCurveAssignment component, BOPropertyValue<int> value)
            {
                component.SetStartingUnit(value.Value);
            }
        }
    }
}
