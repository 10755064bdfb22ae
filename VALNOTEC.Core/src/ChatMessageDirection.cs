using System.ComponentModel;

namespace VALNOTEC
{
    /// <summary>
    /// 方向
    /// </summary>
    public enum ChatMessageDirection
    {
        /// <summary>
        /// 左
        /// </summary>
        [Description("左")]
        Left,
        /// <summary>
        /// 右
        /// </summary>
        [Description("右")]
        Right,
    }
}
