/*
 * Rate band table with a name, a description, an override flag and its band elements.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class RateBandTableDTO
    {
        public string Name;
        public string Description;
        public bool IsOverride;
        public IEnumerable<RateBandTableElementDTO> Elements;
    }
}
