/*
 * Holds a proposal's travel settings: people per car, a misc quantity formula and per-diem
 * percentages for single, first and last days.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class ProposalTravelInfoSnapshot
    {
        public Guid Id;
        public Guid Proposal;
        public byte PeoplePerCar;
        public TravelMiscQtyFormula MiscQtyFormula;
        public double PerDiemSingleDayPercent;
        public double PerDiemFirstDayPercent;
        public double PerDiemLastDayPercent;
    }
}
