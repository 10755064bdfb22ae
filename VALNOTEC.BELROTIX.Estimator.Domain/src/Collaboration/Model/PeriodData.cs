/*
 * Mutable value type holding a Start and an End DateTime as public fields.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public struct PeriodData
    {
        public DateTime Start;
        public DateTime End;
    }
}
