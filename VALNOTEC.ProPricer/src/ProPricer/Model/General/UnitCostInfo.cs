/*
 * Holds a unit cost value together with a flag saying whether it is escalated. Both are set only
 * by the constructor and exposed read-only, and a default instance holds 0 and false.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.General
{
    public struct UnitCostInfo
    {
        private double value;
        private bool isEscalated;

        public UnitCostInfo(double value, bool isEscalated)
        {
            this.value = value;
            this.isEscalated = isEscalated;
        }

        public double Value
        {
            get { return this.value; }
        }

        public bool IsEscalated
        {
            get { return isEscalated; }
        }
    }
}
