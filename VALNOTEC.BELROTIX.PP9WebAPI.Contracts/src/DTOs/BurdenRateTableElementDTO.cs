/*
 * One burden pool of a burden rate table, holding rate info for each burden cost element.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class BurdenRateTableElementDTO
    {
        public string BurdenPoolName;
        public string BurdenPoolDescription;
        public BurdenRateInfoDTO[] BurdenRateInfo;
    }
}
