/*
 * Direct rate table with a name and a description that nests its burden rate table, its rate band
 * table and one element row per resource.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class DirectRateTableDTO
    {
        public string Name;
        public string Description;
        public BurdenRateTableDTO BurdenRateTable;
        public RateBandTableDTO RateBandTable;
        public IEnumerable<DirectRateTableElementDTO> Elements;
    }
}
