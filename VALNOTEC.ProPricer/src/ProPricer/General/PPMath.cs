/*
 * Rounding helpers for doubles that go through decimal, so that values such as 2.675 round as
 * written rather than by their binary approximation. Round rounds half away from zero to between 0
 * and 15 decimals and leaves other requests and very large magnitudes unchanged. TotalRounder
 * rounds a sequence of values and, in compensating mode, carries each rounding error into the next
 * value so that the rounded values keep the running total.
 */
using System;

namespace VALNOTEC.ProPricer.General
{
    public static class PPMath
    {
        /// <summary>
        /// Converting to decimal keeps at most 15 significant digits, so noise such as 0.1 + 0.2 =
        /// 0.30000000000000004 comes back as 0.3. NaN, infinities and values beyond decimal's range
        /// throw OverflowException.
        /// </summary>
        public static double Fix(double value)
        {
            if (value == 0)
                return value;

            // Max double precision ~15 precision
            return (double)(decimal)value;
        }

        /// <summary>
        /// Zero, negative decimals and decimals above 15 return the value unchanged.
        /// </summary>
        public static double Round(double value, int decimals)
        {
            if (value == 0 || decimals < 0 || decimals > DoubleMath.MaxPrecision)
                return value;

            return PPMath.DoubleMath.Round(value, decimals);
        }

        private static class DoubleMath
        {
            public const int MaxPrecision = 15;

            private const double MinRoundValue = (-1e+16);
            private const double MaxRoundValue = (1e+16);

            private static double[] GetRoundScales()
            {
                // Scales are powers of ten from 10^0 to 10^15, one for each supported decimal
                // count.
                double[] result = new double[16];
                double value;

                result[0] = value = 1.0;

                for (int i = 1; i < result.Length; i++)
                    result[i] = value *= 10.0;

                return result;
            }

            private static double[] RoundScales = GetRoundScales();
            private static double GetRoundScale(int d) { return RoundScales[d]; }

            private static bool CanRound(int decimals) { return ((uint)decimals <= MaxPrecision); }

            private static void DoRound(ref double value, double scale, double rounder)
            {
                value = Math.Truncate(scale * value + rounder) / scale;
            }

            private static void RoundCore(ref double value, int decimals)
            {
                if (value > 0.0)
                {
                    if (value < MaxRoundValue)
                        DoRound(ref value, GetRoundScale(decimals), 0.5);
                }
                else if (value < 0.0 && value > MinRoundValue)
                    DoRound(ref value, GetRoundScale(decimals), -0.5);
            }

            private static void RoundCore(ref double value, ref double correction, int decimals)
            {
                var y = value += correction;

                RoundCore(ref value, decimals);
                correction = y - value;
            }

            public static double Round(double value, int decimals)
            {
                // Magnitudes of 1e16 and above are returned as they are: a double that large holds
                // no fractional digits, and the guard keeps the decimal conversion in range.
                // Example: 2.675 becomes decimal 2.675 and rounds to 2.68, and -2.5 at 0 decimals
                // gives -3.
                if (value <= MinRoundValue || value >= MaxRoundValue)
                    return value;

                return (double)decimal.Round((decimal)value, decimals, MidpointRounding.AwayFromZero);
            }
        }

        public enum RoundMode
        {
            Compensating,
            Simple
        }

        /// <summary>
        /// As a mutable struct, each copy keeps its own totalError, so the rounder must be called
        /// through a variable or a non-readonly field; calling it on a copy loses the carried
        /// error.
        /// </summary>
        public struct TotalRounder
        {
            private readonly int precision;
            private readonly RoundMode mode;
            private double totalError;

            public TotalRounder(int precision, RoundMode mode = RoundMode.Compensating)
            {
                this.precision = precision;
                this.mode = mode;
                this.totalError = 0;
            }

            public RoundMode Mode => mode;
            public int Precision => precision;
            public double TotalError { get => totalError; set => totalError = value; }

            public void Reset() => totalError = 0;

            /// <summary>
            /// Precision outside 0 to 15 returns the value unchanged; the uint cast makes a
            /// negative precision count as out of range. Simple mode never touches totalError.
            /// </summary>
            public double Round(double value)
            {
                if ((uint)precision <= DoubleMath.MaxPrecision)
                {
                    if (mode == RoundMode.Simple)
                    {
                        if (value != 0)
                            value = DoubleMath.Round(value, precision);
                    }
                    else
                    {
                        // Compensating mode adds the carried error before rounding: with precision
                        // 0, inputs 0.4, 0.4 and 0.4 give 0 (error 0.4), 1 (0.8 rounded, error
                        // -0.2) and 0 (0.2 rounded, error 0.2), summing to 1 against a true total
                        // of 1.2.
                        value += totalError;
                        if (value != 0)
                        {
                            double result = DoubleMath.Round(value, precision);
                            totalError = value - result;
                            return result;
                        }

                        // A value that is exactly zero after compensation leaves nothing to carry,
                        // so the error is cleared.
                        totalError = 0;
                    }
                }

                return value;
            }
        }
    }
}
