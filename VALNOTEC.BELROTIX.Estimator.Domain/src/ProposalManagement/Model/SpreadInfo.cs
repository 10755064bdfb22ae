/*
 * Describes how an amount is spread over a duration: a spread method, an optional curve, the
 * amount and a Duration, held as an immutable value. The constructor enforces that a curve is
 * present exactly when the method is neither Load nor None, and every Update method and factory
 * goes through it, so each instance obeys that rule. Changes return new instances, and GetSnapshot
 * with Factory.CreateFrom convert to and from SpreadSnapshot.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class SpreadInfo : ValueObject<SpreadInfo>, ISpreadInfo
    {
        #region Constructors

        private SpreadInfo(CurveInfo curve, SpreadMethod method, double amount, Duration duration)
        {
            // A method other than Load or None needs a curve; without one the method is
            // rejected.
            if (!curve.HasValue && method != SpreadMethod.Load
                                && method != SpreadMethod.None)
            {
                throw new ArgumentException(nameof(method));
            }
            // The reverse rule: a curve may not be combined with Load or None, so curve
            // presence and method always agree.
            if (curve.HasValue)
            {
                if (method == SpreadMethod.Load || method == SpreadMethod.None)
                {
                    throw new ArgumentException("curve cannot have load or none methods");
                }
            }

            // Duration is checked after the method and curve rules, so a bad method is reported
            // first even when the duration is also null.
            if (duration == null)
            {
                throw new ArgumentNullException(nameof(duration));
            }

            Curve = curve;
            Method = method;
            Amount = amount;
            Duration = duration;
        }

        #endregion

        #region Properties

        public bool HasCurve => Curve.HasValue;

        public bool IsCurveConflicted => HasCurve && Curve.Conflicted;

        #endregion

        #region ISpreadInfo Members

        public CurveInfo Curve { get; private set; }

        public SpreadMethod Method { get; private set; }

        public Duration Duration { get; private set; }

        public double Amount { get; private set; }

        /// <summary>
        /// Keeps amount and duration; the new curve and method must still pass the constructor
        /// rules, so switching to Load this way needs CurveInfo.Empty.
        /// </summary>
        public SpreadInfo Update(CurveInfo curve, SpreadMethod method)
        {
            return new SpreadInfo(curve, method, Amount, Duration);
        }

        /// <summary>
        /// Keeps curve and method, so only the amount changes and the curve rule cannot be broken
        /// here.
        /// </summary>
        public SpreadInfo Update(double amount)
        {
            return new SpreadInfo(Curve, Method, amount, Duration);
        }

        public SpreadInfo Update(double amount, CurveInfo info, SpreadMethod method)
        {
            return new SpreadInfo(info, method, amount, Duration);
        }

        public SpreadInfo Update(Duration duration)
        {
            return new SpreadInfo(Curve, Method, Amount, duration);
        }

        /// <summary>
        /// Clears the curve first, because Load may not carry a curve.
        /// </summary>
        public SpreadInfo UpdateToLoadMethod()
        {
            return new SpreadInfo(CurveInfo.Empty, SpreadMethod.Load, Amount, Duration);
        }

        public SpreadInfo UpdateToNoneMethod()
        {
            // Rebuilds the duration so its value equals its constraint, e.g. a constraint of 10
            // gives value 10 and constraint 10; the current offset is not passed on.
            var duration = new Duration(new DurationValue(Duration.Constraint.Value), new DurationConstraint(Duration.Constraint.Value));
            // None also clears the curve and zeroes the amount, since None may not carry a curve.
            return new SpreadInfo(CurveInfo.Empty, SpreadMethod.None, 0d, duration);
        }

        public SpreadSnapshot GetSnapshot()
        {
            var snapshot = new SpreadSnapshot();
            // A curve snapshot is always written, even for CurveInfo.Empty, where its Id is null.
            snapshot.Curve = new SpreadSnapshot.CurveSnapshot();
            snapshot.Curve.Id = Curve.Id.Nullable;
            snapshot.Curve.Conflicted = Curve.Conflicted;
            snapshot.Method = Method;
            snapshot.Amount = Amount;
            snapshot.Duration = new SpreadSnapshot.DurationSnapshot();
            // Duration parts are stored as ints through their explicit conversions.
            snapshot.Duration.Duration = (int)Duration.Value;
            snapshot.Duration.Offset = (int)Duration.Offset;
            snapshot.Duration.Constraint = (int)Duration.Constraint;
            return snapshot;
        }

        #endregion

        #region Comparison

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            // All four members feed the attribute list, so spreads that differ only in amount give
            // different lists.
            return new List<object> { Curve, Method, Duration, Amount };
        }

        #endregion

        #region Factory

        public static class Factory
        {
            public static SpreadInfo Create(CurveInfo curve, SpreadMethod method, double amount, Duration duration)
            {
                return new SpreadInfo(curve, method, amount, duration);
            }

            public static SpreadInfo CreateFrom(SpreadSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }

                // A null curve id in the snapshot becomes NullableId.Null, which passes the
                // constructor only together with Load or None.
                var curveId = snapshot.Curve.Id.HasValue ? NullableId.Create(new EntityId(snapshot.Curve.Id.Value)) : NullableId.Null;
                var curve = CurveInfo.Create(curveId, snapshot.Curve.Conflicted);
                // The int fields are cast back to DurationValue and DurationOffset, mirroring
                // GetSnapshot, while the constraint goes through its constructor.
                var duration = new Duration((DurationValue)snapshot.Duration.Duration, (DurationOffset)snapshot.Duration.Offset, new DurationConstraint(snapshot.Duration.Constraint));
                return new SpreadInfo(curve, snapshot.Method, snapshot.Amount, duration);
            }

            public static SpreadInfo Import(CurveInfo curve, SpreadMethod method, double amount, Duration duration)
            {
                return new SpreadInfo(curve, method, amount, duration);
            }
        }

        #endregion
    }
}
