/*
 * Rate overrides by period for one indirect element.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class IndirectElementOverrideDTO
    {
        public string IndirectElementName;
        public RateOverrideDTO[] Overrides;
    }
}
