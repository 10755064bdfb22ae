using System;
using System.Diagnostics;

namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 病例PUT参数
    /// </summary>
    [DebuggerDisplay("CaseName = {CaseName}")]
    public class PatientcaseDetailPutRequest
    {
        /// <summary>
        /// 病例Id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 病例名称
        /// </summary>
        public string CaseName { get; set; }

        /// <summary>
        /// 病例开始时间
        /// </summary>
        public DateTime? BeginTime { get; set; }

        /// <summary>
        /// 病例结束时间
        /// </summary>
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// 病例分享状态
        /// </summary>
        public CaseShareStatus ShareStatus { get; set; }

        /// <summary>
        /// 病例制作状态
        /// </summary>
        public CaseMakeStatus MakeStatus { get; set; }

        /// <summary>
        /// 病例缩略图
        /// </summary>
        public string ThumbUrl { get; set; }

        /// <summary>
        /// 病例背景
        /// </summary>
        public string Background { get; set; }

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
