/*
 * Material kinds, with Chinese or lowercase display text in each Description. HikBackPlay and
 * LocalPlayback share the text "回放", so mapping a description back to a value cannot tell them
 * apart. Unknown is 0, the default of an unset field.
 */
using System.ComponentModel;

namespace VALNOTEC.Core.Models
{

    public enum MaterialType
    {
        [Description("未知")]
        Unknown = 0,
        [Description("回放")]
        HikBackPlay = 1,
        [Description("实时")]
        HikRealPlay = 2,
        [Description("Dicom")]
        Dicom = 3,
        [Description("视频")]
        Video = 4,
        [Description("图片")]
        Image = 5,
        [Description("word")]
        Word = 6,
        [Description("ppt")]
        PPT = 7,
        [Description("excel")]
        Excel = 8,
        [Description("文字")]
        Text = 9,
        [Description("马赛克")]
        Mosaic = 10,
        [Description("回放")]
        LocalPlayback = 11
    }
}
