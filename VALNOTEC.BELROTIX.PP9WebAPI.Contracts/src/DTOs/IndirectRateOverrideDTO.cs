/*
 * Groups indirect element overrides under one indirect pool name.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class IndirectRateOverrideDTO
    {
        public string IndirectPoolName;
        public IndirectElementOverrideDTO[] IndirectElementOverrides;
    }
}
