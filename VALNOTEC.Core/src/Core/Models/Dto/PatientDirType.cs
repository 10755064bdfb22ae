using System.ComponentModel;

namespace VALNOTEC.Core.Models.Dto
{
    /// <summary>
    /// The Description text is the status label for each directory; Pack means the material has
    /// been generated.
    /// </summary>
    public enum PatientDirType
    {
        /// <summary>
        /// 编辑中目录
        /// </summary>
        [Description("编辑中")]
        Edit = 0,
        /// <summary>
        /// 编辑完成目录
        /// </summary>
        [Description("已生成")]
        Pack = 1
    }
}
