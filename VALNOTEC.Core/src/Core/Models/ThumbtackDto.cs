using System;

namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 锚点返回实体
    /// </summary>
    public class ThumbtackDto : IHaveGuidId
    {
        /// <summary>
        /// 锚点Id
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// 病例Id
        /// </summary>
        public Guid PatientcaseId { get; set; }

        /// <summary>
        /// 锚点时间
        /// </summary>
        public DateTime? Time { get; set; }

        /// <summary>
        /// 锚点名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 锚点音频地址
        /// </summary>
        public string VoiceUrl { get; set; }

        /// <summary>
        /// 锚点创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
