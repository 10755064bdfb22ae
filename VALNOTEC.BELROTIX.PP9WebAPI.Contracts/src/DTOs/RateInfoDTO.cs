/*
 * A default rate plus rates per date, where each dated value carries a flag saying whether it is
 * an override.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class RateInfoDTO
    {
        public double? DefaultRate;
        public Dictionary<DateTime, RateInfoValueDTO> Rates;
    }

    public class RateInfoValueDTO
    {
        public double Rate;
        public bool IsOverride;
    }
}
