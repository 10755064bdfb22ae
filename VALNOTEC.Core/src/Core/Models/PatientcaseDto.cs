using System;
using System.Diagnostics;

namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 病例实体返回值
    /// </summary>
    [DebuggerDisplay("CaseName = {CaseName}")]
    public class PatientcaseDto
    {
        /// <summary>
        /// 病例Id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 病例创建人Id
        /// </summary>
        public string AuthorId { get; set; }

        /// <summary>
        /// 病例创建人名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 病例名称
        /// </summary>
        public string CaseName { get; set; }

        /// <summary>
        /// 病例创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 病例开始时间
        /// </summary>
        public DateTime? BeginTime { get; set; }

        /// <summary>
        /// 病例结束时间
        /// </summary>
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// 病例最后编辑时间
        /// </summary>
        public DateTime? LastEditTime { get; set; }

        /// <summary>
        /// 病例失效时间
        /// </summary>
        public DateTime? InvalidTime { get; set; }

        /// <summary>
        /// 病例分享状态
        /// </summary>
        public CaseShareStatus ShareStatus { get; set; }

        /// <summary>
        /// 病例制作状态
        /// </summary>
        public CaseMakeStatus MakeStatus { get; set; }

        /// <summary>
        /// 病例背景
        /// </summary>
        public string Background { get; set; }
    }
}
