/*
 * One band of a rate band table, with its rate type and band type as text and its rate info.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class RateBandTableElementDTO
    {
        public string RateBandName;
        public string RateBandDescription;
        public string RateType;
        public string BandType;
        public RateInfoDTO RateInfo;
    }
}
