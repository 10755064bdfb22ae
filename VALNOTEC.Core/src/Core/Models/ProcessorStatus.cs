/*
 * Processing state from Unhandled (0) through Running to Handled, Faulted or Canceled, with
 * Chinese display text for each.
 */
using System.ComponentModel;

namespace VALNOTEC.Core.Models
{
    public enum ProcessorStatus
    {
        [Description("未处理")]
        Unhandled = 0,
        [Description("处理中")]
        Running = 1,
        [Description("处理完成")]
        Handled = 2,
        [Description("失败")]
        Faulted = 3,
        [Description("放弃")]
        Canceled = 4
    }
}
