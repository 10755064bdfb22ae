using System;

namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 进程实体
    /// </summary>
    public class ProcessorDto
    {
        /// <summary>
        /// 进程Id
        /// </summary>
        public Guid ProcessorId { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// 进程名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 病历Id
        /// </summary>
        public Guid CaseId { get; set; }

        /// <summary>
        /// 病历名称
        /// </summary>
        public string CaseName { get; set; }

        /// <summary>
        /// 进程状态
        /// </summary>
        public ProcessorStatus Status { get; set; }

        /// <summary>
        /// 进程进度
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// 进程创建时间
        /// </summary>
        public DateTime CreationTime { get; set; }
    }
}
