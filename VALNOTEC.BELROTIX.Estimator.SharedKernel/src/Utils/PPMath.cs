/*
 * Provides rounding helpers for doubles that go through decimal arithmetic. It also offers a
 * rounder that carries the rounding error forward across a series of values.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    public static class PPMath
    {
        private static class DoubleMath
        {
            /// <summary>
            /// Upper bound on the number of decimals that the public Round and TotalRounder accept.
            /// </summary>
            public const int MaxPrecision = 15;

            /// <summary>
            /// Magnitudes at or beyond 1e16 are returned unrounded.
            /// </summary>
            const double MinRoundValue = -1.0E+16;
            const double MaxRoundValue = +1.0E+16;

            static double[] GetRoundScales()
            {
                const int MAX_PRECISION = MaxPrecision;

                var values = new double[MAX_PRECISION + 1];

                double value = values[0] = 1.0;

                for (int i = 1; i < values.Length; ++i)
                    values[i] = value = (value * 10.0);

                return values;
            }

            static readonly double[] RoundScales = GetRoundScales();

            static double GetRoundScale(int d)
            {
                return RoundScales[d];
            }

            static bool CanRound(int decimals) => (uint)decimals <= MaxPrecision;

            static void DoRound(ref double value, double scale, double rounder)
            {
                value = Math.Truncate(scale * value + rounder) / scale;
            }

            static void RoundCore(ref double value, int decimals)
            {
                if (value > 0)
                {
                    if (value < MaxRoundValue)
                        DoRound(ref value, GetRoundScale(decimals), +0.5);
                }
                else
                {
                    if (value < 0 && value > MinRoundValue)
                        DoRound(ref value, GetRoundScale(decimals), -0.5);
                }
            }

            static void RoundCore(ref double value, ref double correction, int decimals)
            {
                value += correction;
                var rounder = value;
                RoundCore(ref value, decimals);
                correction = rounder - value;
            }

            public static double Round(double value, int decimals)
            {
                // Rounds through decimal, with halves going away from zero: 2.345 to 2 decimals
                // gives 2.35, and -2.5 to 0 gives -3.
                return value <= MinRoundValue || value >= MaxRoundValue
                    ? value
                    : (double)Math.Round((decimal)value, decimals, MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// Converting to decimal keeps about 15 significant digits, so 0.1 + 0.2 comes back as 0.3.
        /// Zero is returned as it is. NaN, infinities and values beyond the decimal range throw
        /// OverflowException.
        /// </summary>
        public static double Fix(double value) => value == 0.0 ? value : (double)(decimal)value;

        public static double Round(double value, int decimals)
            => value == 0.0 || decimals < 0 || decimals > DoubleMath.MaxPrecision
            ? value
            : DoubleMath.Round(value, decimals);

        /// <summary>
        /// Rounds a sequence of values so that the rounded total stays close to the exact total, by
        /// adding each step's leftover to the next value.
        /// </summary>
        public struct TotalRounder
        {
            int precision;
            double totalError;

            public TotalRounder(int precision)
            {
                // Resets every field, so the error starts at zero.
                this = new TotalRounder();
                this.precision = precision;
            }

            public int Precision { get { return this.precision; } }
            public double TotalError { get { return this.totalError; } }
            public void Reset() => this.totalError = 0;

            public double Round(double value)
            {
                // For a precision outside 0 to 15, values pass through unchanged and the error is
                // left alone.
                if (precision >= 0 && precision <= DoubleMath.MaxPrecision)
                {
                    value += this.totalError;
                    if (value != 0.0)
                    {
                        var valueRounded = DoubleMath.Round(value, this.precision);
                        // With precision 0, inputs 0.4, 0.4 and 0.4 give 0 (error 0.4), then 1
                        // (0.8 rounded, error -0.2), then 0 (0.2, error 0.2), for a total of 1.
                        this.totalError = value - valueRounded;
                        return valueRounded;
                    }
                    else
                    {
                        // If the carried error cancels the value exactly, zero is returned and the
                        // error is cleared.
                        this.totalError = 0.0;
                    }
                }
                return value;
            }
        }
    }
}
