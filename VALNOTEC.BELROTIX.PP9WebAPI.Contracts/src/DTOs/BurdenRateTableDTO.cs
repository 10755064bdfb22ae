/*
 * Burden rate table whose timescale and algorithm data are kept as text, with an override flag and
 * its burden pool elements.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class BurdenRateTableDTO
    {
        public string Name;
        public string Description;
        public string Timescale;
        public string AssetTableName;
        public string AlgorithmData;
        public string TotalPriceElementName;
        public bool IsOverride;
        /// <summary>
        /// Elements is an IEnumerable, so a count or an index needs enumerating it first.
        /// </summary>
        public IEnumerable<BurdenRateTableElementDTO> Elements;
    }
}
