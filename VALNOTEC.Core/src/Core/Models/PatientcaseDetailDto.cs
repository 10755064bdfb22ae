namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 病例详情返回值
    /// </summary>
    public class PatientcaseDetailDto : PatientcaseDto
    {
        /// <summary>
        /// 病例素材
        /// </summary>
        public MaterialDto[] Materials { get; set; }

        /// <summary>
        /// 病例锚点
        /// </summary>
        public ThumbtackDetailDto[] ThumbTacks { get; set; }
    }
}
