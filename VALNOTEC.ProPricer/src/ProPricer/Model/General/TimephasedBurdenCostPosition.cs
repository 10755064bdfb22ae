/*
 * Names a burden cost element by period and index instead of by reference. Element and
 * ToTimephasedBurdenCostElement resolve the index against an algorithm's BurdenCostElements.
 */
using System;
using System.Diagnostics;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    [DebuggerStepThrough]
    [DebuggerDisplay("{ToString(),nq}")]
    public partial struct TimephasedBurdenCostPosition : IEquatable<TimephasedBurdenCostPosition>, IComparable<TimephasedBurdenCostPosition>, IComparable
    {
        private TimeFrame period;
        private Int32 position;

        public TimephasedBurdenCostPosition(TimeFrame period, Int32 position)
        {
            // Accepts positions 0 to 0x7FFE; a default instance still holds 0.
            if (position < 0 || position >= 0x7FFF)
            {
                throw new ArgumentOutOfRangeException("position");
            }

            this.period = period;
            this.position = position;
        }

        public TimeFrame Period
        {
            get { return period; }
        }

        public Int32 Position
        {
            get { return position; }
        }

        public BurdenCostElement Element(Algorithm algorithm)
        {
            // Looks up the index in the given algorithm's collection, so the result depends on
            // that collection's contents.
            return algorithm.BurdenCostElements[Position];
        }

        public override Boolean Equals(Object obj)
        {
            return obj is TimephasedBurdenCostPosition && Equals((TimephasedBurdenCostPosition)obj);
        }

        public Boolean Equals(TimephasedBurdenCostPosition other)
        {
            // Equal when both the period and the index match.
            return Period == other.Period && Position == other.Position;
        }

        public override Int32 GetHashCode()
        {
            // Uses the same hash as TimephasedBurdenCostElement, so converting between the two
            // keeps hash, equality and order consistent for a valid element.
            return (Period.GetHashCode() << 8) | (Byte)Position;
        }

        public Int32 CompareTo(TimephasedBurdenCostPosition other)
        {
            Int32 result = Period.CompareTo(other.Period);
            if (result == 0)
            {
                result = Position.CompareTo(other.Position);
            }

            return result;
        }

        Int32 IComparable.CompareTo(Object obj)
        {
            if (obj == null)
            {
                // Null sorts before every instance.
                return 1;
            }

            // A non-null object of another type throws InvalidCastException.
            return CompareTo((TimephasedBurdenCostPosition)obj);
        }

        public static Boolean operator ==(TimephasedBurdenCostPosition x, TimephasedBurdenCostPosition y)
        {
            return x.Equals(y);
        }

        public static Boolean operator !=(TimephasedBurdenCostPosition x, TimephasedBurdenCostPosition y)
        {
            return !x.Equals(y);
        }

        public override String ToString()
        {
            return String.Format("[{0}][{1}]", Period, Position);
        }

        public TimephasedBurdenCostElement ToTimephasedBurdenCostElement(Algorithm algorithm)
        {
            // The element constructor throws ArgumentNullException if the lookup returns null.
            return new TimephasedBurdenCostElement(Period, Element(algorithm));
        }
    }
}
