/*
 * Extends the case record with its camera materials, thumbtacks and an output path string for an
 * MP4 download.
 */
using System.Collections.Generic;

namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 病例MP4下载实体类
    /// </summary>
    public class PatientCaseForMp4Download : PatientcaseDto
    {
        public List<HikMaterial> Materials { get; set; }

        public List<ThumbtackDetailDto> ThumbTacks { get; set; }

        public string OutputPath { get; set; }
    }
}
