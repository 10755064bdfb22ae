/*
 * Rate overrides by period for one rate band.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class RateBandOverrideDTO
    {
        public string RateBandName;
        public RateOverrideDTO[] Overrides;
    }
}
