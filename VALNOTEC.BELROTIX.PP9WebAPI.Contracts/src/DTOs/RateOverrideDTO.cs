/*
 * One rate paired with the period date it belongs to.
 */
using System;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class RateOverrideDTO
    {
        public DateTime Period;
        public double Rate;
    }
}
