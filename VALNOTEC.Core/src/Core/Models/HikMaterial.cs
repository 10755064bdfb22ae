namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 海康摄像头实体类
    /// </summary> 
    public class HikMaterial : MaterialDto
    {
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
