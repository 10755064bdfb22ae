using System.ComponentModel;

namespace VALNOTEC
{
    /// <summary>
    /// 更新状态类型
    /// </summary>
    public enum UpdateStatusEnum
    {
        /// <summary>
        /// 已最新
        /// </summary>
        [Description("不需要更新")]
        None = 0,

        /// <summary>
        /// 有更新
        /// </summary>
        [Description("有更新")]
        Need = 1,

        /// <summary>
        /// 强制更新
        /// </summary>
        [Description("强制更新")]
        Compulsion = 2
    }
}
