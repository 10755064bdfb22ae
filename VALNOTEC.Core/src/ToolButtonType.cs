using System;
using System.ComponentModel;

namespace VALNOTEC
{
    /// <summary>
    /// Bit flags, so a toolbar's buttons combine into one value, e.g. Pause | Fast | Slow = 16 + 32
    /// + 64 = 112. Bit 1 is unused and None (0) means no buttons.
    /// </summary>
    [Flags]
    public enum ToolButtonType
    {
        /// <summary>
        /// 无
        /// </summary>
        [Description("无")]
        None = 0,
        /// <summary>
        /// 电子放大
        /// </summary>
        [Description("电子放大")]
        ZoomIn = 2,
        /// <summary>
        /// 云台
        /// </summary>
        [Description("云台")]
        PTZ = 4,
        /// <summary>
        /// 选择信号
        /// </summary>
        [Description("选择信号/关闭")]
        PlayPause = 8,
        /// <summary>
        /// 暂停
        /// </summary>
        [Description("暂停/播放")]
        Pause = 16,
        /// <summary>
        /// 快放
        /// </summary>
        [Description("快放")]
        Fast = 32,
        /// <summary>
        /// 慢放
        /// </summary>
        [Description("慢放")]
        Slow = 64,
        /// <summary>
        /// 循环播放
        /// </summary>
        [Description("循环播放")]
        Loop = 128,
        /// <summary>
        /// 静音
        /// </summary>
        [Description("静音")]
        Silent = 256,
        /// <summary>
        /// 字体大小
        /// </summary>
        [Description("字体大小")]
        FontSize = 512,
        /// <summary>
        /// 字体
        /// </summary>
        [Description("字体")]
        FontFamily = 1024,
        /// <summary>
        /// 颜色
        /// </summary>
        [Description("颜色")]
        Brush = 2048,
        /// <summary>
        /// 背景色
        /// </summary>
        [Description("背景色")]
        Background = 4096,
        /// <summary>
        /// 粗细
        /// </summary>
        [Description("粗细")]
        LineThickness = 8192,
        /// <summary>
        /// 箭头方向
        /// </summary>
        [Description("箭头方向")]
        DirectionOfArrow = 16384,
        /// <summary>
        /// 撤销
        /// </summary>
        [Description("撤销")]
        Revoke = 32768,
        /// <summary>
        /// 清除
        /// </summary>
        [Description("清除")]
        Clear = 65536,
        /// <summary>
        /// 上一张
        /// </summary>
        [Description("上一张")]
        Previous = 131072,
        /// <summary>
        /// 下一张
        /// </summary>
        [Description("下一张")]
        Next = 262144,
        /// <summary>
        /// 添加图片
        /// </summary>
        [Description("添加图片")]
        AddImage = 524288,
        /// <summary>
        /// 时间
        /// </summary>
        [Description("时间")]
        Time = 1048576,
        /// <summary>
        /// 绑定时间轴
        /// </summary>
        [Description("绑定时间轴")]
        BindTime = 2097152,
        /// <summary>
        /// 单帧前进
        /// </summary>
        [Description("单帧前进")]
        SingleFrameGo = 4194304,
        /// <summary>
        /// 单帧后退
        /// </summary>
        [Description("单帧后退")]
        SingleFrameBack = 8388608,
        /// <summary>
        /// 拉近
        /// </summary>
        [Description("拉近")]
        PTZoomIn = 16777216,
        /// <summary>
        /// 拉远
        /// </summary>
        [Description("拉远")]
        PTZoomOut = 33554432,
        /// <summary>
        /// 图钉
        /// </summary>
        [Description("图钉")]
        Thumb = 67108864,
        /// <summary>
        /// 正常速度
        /// </summary>
        [Description("正常速度")]
        NormalSpeed = 134217728,
        /// <summary>
        /// 下载
        /// </summary>
        [Description("下载")]
        DownLoad = 268435456,
        /// <summary>
        /// 关闭
        /// </summary>
        [Description("关闭/播放")]
        OpenClose = 536870912,
        /// <summary>
        /// 马赛克
        /// </summary>
        [Description("马赛克")]
        Mosaic = 1073741824
    }
}
