/*
 * Spread of an amount between optional dates, given by a curve or a method, with an explicit
 * distribution of values per date.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class SpreadDTO
    {
        public double? Amount;
        public DateTime? StartDate;
        public DateTime? EndDate;
        public CurveNameDTO Curve;
        public string Method;
        public Dictionary<DateTime, double> Distribution;
    }
}
