/*
 * Job lifecycle from Idle (0) through Running to Success, Fail or Canceld, with Chinese display
 * text in each Description.
 */
using System.ComponentModel;

namespace VALNOTEC.Core.Models
{
    public enum JobStatus
    {
        [Description("待处理")]
        Idle = 0,
        [Description("处理中")]
        Running = 1,
        [Description("已完成")]
        Success = 2,
        [Description("失败")]
        Fail = 3,
        [Description("已取消")]
        Canceld = 4
    }
}
