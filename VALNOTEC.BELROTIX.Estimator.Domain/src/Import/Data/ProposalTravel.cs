/*
 * Carries imported travel settings for a proposal. These are how many people share a car, a
 * formula string for miscellaneous quantities, and per-diem percentages for single-day trips and
 * for the first and last days of longer trips. The Factory is the only way to build it. All values
 * are stored as given without validation and cannot change afterwards, because the setters are
 * private and no method alters them.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class ProposalTravel : BaseInfo
    {
        private ProposalTravel(Guid id,
           byte peoplePerCar,
           string miscQtyFormula,
           double perDiemSingleDayPercent,
           double perDiemFirstDayPercent,
           double perDiemLastDayPercent)
           : base(id)
        {
            // PeoplePerCar is a byte, so it ranges from 0 to 255, and zero is accepted.
            PeoplePerCar = peoplePerCar;
            // The formula is kept as raw text, and nothing here parses or evaluates it.
            MiscQtyFormula = miscQtyFormula;
            PerDiemSingleDayPercent = perDiemSingleDayPercent;
            PerDiemFirstDayPercent = perDiemFirstDayPercent;
            PerDiemLastDayPercent = perDiemLastDayPercent;
        }


        // properties
        public byte PeoplePerCar { get; private set; }
        public string MiscQtyFormula { get; private set; }
        public double PerDiemSingleDayPercent { get; private set; }
        public double PerDiemFirstDayPercent { get; private set; }
        public double PerDiemLastDayPercent { get; private set; }


        // factory
        public static class Factory
        {
            // methods
            public static ProposalTravel Create(Guid id,
              byte peoplePerCar,
              string miscQtyFormula,
              double perDiemSingleDayPercent,
              double perDiemFirstDayPercent,
              double perDiemLastDayPercent)
            {
                return new ProposalTravel(id,
                  peoplePerCar,
                  miscQtyFormula,
                  perDiemSingleDayPercent,
                  perDiemFirstDayPercent,
                  perDiemLastDayPercent
                );
            }
        }
    }
}
