/*
 * Rate overrides by period for one resource, named by ResourceName.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class DirectRateOverrideDTO
    {
        public string ResourceName;
        public RateOverrideDTO[] Overrides;
    }
}
