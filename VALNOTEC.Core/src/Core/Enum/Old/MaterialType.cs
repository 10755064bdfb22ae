using System.ComponentModel;

namespace VALNOTEC.Core.Enum.Old
{
    /// <summary>
    /// Numbering differs from VALNOTEC.Core.Models.MaterialType, e.g. Dicom is 9 here but 3 there.
    /// Casting the number from one enum to the other picks the wrong kind.
    /// </summary>
    public enum MaterialType
    {
        /// <summary>
        /// 实时
        /// </summary>
        [Description("实时")]
        LIVECAMERA = 0,

        /// <summary>
        /// 设备
        /// </summary>
        [Description("设备")]
        DEVICECAMERA = 1,

        /// <summary>
        /// 回放
        /// </summary>
        [Description("回放")]
        PLAYBACKCAMERA = 2,

        /// <summary>
        /// 图片
        /// </summary>
        [Description("图片")]
        IMAGE = 3,

        /// <summary>
        /// 视频
        /// </summary>
        [Description("视频")]
        VIDEO = 4,

        /// <summary>
        /// PPT
        /// </summary>
        [Description("PPT")]
        PPT = 5,

        /// <summary>
        /// 文字
        /// </summary>
        [Description("文字")]
        TEXT = 6,

        /// <summary>
        /// 马赛克
        /// </summary>
        [Description("马赛克")]
        MOSAIC = 7,

        /// <summary>
        /// 回放片段
        /// </summary>
        [Description("回放片段")]
        VideoBackPlay = 8,

        /// <summary>
        /// 影像
        /// </summary>
        [Description("DICOM")]
        Dicom = 9
    }
}
