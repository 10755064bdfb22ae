using System.ComponentModel;

namespace VALNOTEC
{
    /// <summary>
    /// 本地信号类型
    /// </summary>
    public enum LocalDeviceType
    {
        /// <summary>
        /// 实时
        /// </summary>
        [Description("实时")]
        Real,
        /// <summary>
        /// 设备
        /// </summary>
        [Description("设备")]
        Device,
        /// <summary>
        /// 回放
        /// </summary>
        [Description("回放")]
        BackPlay
    }
}
