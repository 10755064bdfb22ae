/*
 * Rates of one burden cost element keyed by date, each rate carrying its own override flag.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class BurdenRateInfoDTO
    {
        public string BurdenCostElementName;
        public Dictionary<DateTime, RateInfoValueDTO> Rates;
    }
}
