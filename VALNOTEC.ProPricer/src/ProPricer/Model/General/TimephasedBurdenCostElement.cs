/*
 * Pairs a time frame with a burden cost element. Equality, hashing and ordering use the period and
 * the element's Position, not the element reference. ToTimephasedBurdenCostPosition reduces the
 * element to that index.
 */
using VALNOTEC.ProPricer.Data;
using System;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model.General
{
    [DebuggerStepThrough]
    [DebuggerDisplay("{ToString(),nq}")]
    public partial struct TimephasedBurdenCostElement : IEquatable<TimephasedBurdenCostElement>, IComparable<TimephasedBurdenCostElement>, IComparable
    {
        private TimeFrame period;
        private BurdenCostElement element;

        public TimephasedBurdenCostElement(TimeFrame period, BurdenCostElement element)
        {
            // The constructor rejects null, but default(TimephasedBurdenCostElement) still has a
            // null element, which the members below handle.
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            this.period = period;
            this.element = element;
        }

        public TimeFrame Period
        {
            get { return period; }
        }

        public BurdenCostElement Element
        {
            get { return element; }
        }

        public Int32 Position
        {
            get
            {
                if (Element == null)
                {
                    // -1 marks a default instance that has no element.
                    return -1;
                }

                return Element.Position;
            }
        }

        public override Boolean Equals(Object obj)
        {
            return obj is TimephasedBurdenCostElement && Equals((TimephasedBurdenCostElement)obj);
        }

        public Boolean Equals(TimephasedBurdenCostElement other)
        {
            // Different element objects with the same Position in one period are equal.
            return Period == other.Period && Position == other.Position;
        }

        public override Int32 GetHashCode()
        {
            // Only the low byte of Position enters the hash, so positions 256 apart collide, while
            // equal values still hash alike; -1 contributes 255.
            return (Period.GetHashCode() << 8) | (Byte)Position;
        }

        public Int32 CompareTo(TimephasedBurdenCostElement other)
        {
            // Sorts by period first, then by Position.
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
                // Null sorts before any instance except a default one, which compares equal to it.
                return Element == null ? 0 : 1;
            }

            // A non-null object of another type throws InvalidCastException.
            return CompareTo((TimephasedBurdenCostElement)obj);
        }

        public static Boolean operator ==(TimephasedBurdenCostElement x, TimephasedBurdenCostElement y)
        {
            return x.Equals(y);
        }

        public static Boolean operator !=(TimephasedBurdenCostElement x, TimephasedBurdenCostElement y)
        {
            return !x.Equals(y);
        }

        public override String ToString()
        {
            if (Element == null)
            {
                // A default instance returns null.
                return null;
            }

            return String.Format("[{0}][{1}]", Period, Element.Name);
        }

        public TimephasedBurdenCostPosition ToTimephasedBurdenCostPosition()
        {
            // For a default instance Position is -1, which the position constructor rejects.
            return new TimephasedBurdenCostPosition(Period, Position);
        }
    }
}
