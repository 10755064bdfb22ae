using System;
namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// LocalPlayback materials deserialize to this type; it repeats the device connection fields
    /// because it derives from FileMaterial, not HikMaterial.
    /// </summary>
    public class VideoBackPlayMaterial : FileMaterial
    {
        public VideoBackPlayMaterial()
        {
        }
        /// <summary>
        /// 查看文件开始时间
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 查看文件关闭时间
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// ip地址
        /// </summary>
        public string IPAddress { get; set; }

        /// <summary>
        /// 端口号
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Video 的登录名
        /// </summary>
        public string LoginName { get; set; }

        /// <summary>
        /// Video的登录密码
        /// </summary>
        public string LoginPwd { get; set; }

        /// <summary>
        /// 摄像头通道号
        /// </summary>
        public int Channel { get; set; }
    }
}
