/*
 * Material whose constructor presets Type to Mosaic; it links another material by
 * ForeignMaterialId and stores Points as a list of InkPoint arrays.
 */
using System;
using System.Collections.Generic;
namespace VALNOTEC.Core.Models
{
    public class MosaicMaterial : MaterialDto
    {
        public MosaicMaterial()
        {
            Type = MaterialType.Mosaic;
        }

        /// <summary>
        /// 马赛克素材ID
        /// </summary>
        public Guid ForeignMaterialId { get; set; }

        /// <summary>
        /// 点位信息
        /// </summary>
        public List<InkPoint[]> Points { get; set; }
    }
}
