/*
 * Holds a direct rate table's name, description, linked burden and band tables, and elements; the
 * listing path in the service leaves Elements null.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    using System.Collections.Generic;

    public class DirectRateTableDTO
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public BurdenRateTableDTO BurdenRateTable { get; set; }
        public RateBandTableDTO RateBandTable { get; set; }

        public IEnumerable<DirectRateTableElementDTO> Elements { get; set; }
    }
}
