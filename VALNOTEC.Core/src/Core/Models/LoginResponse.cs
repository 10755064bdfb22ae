namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 桌面客户端登录返回结果
    /// </summary>
    public class LoginResponse
    {
        /// <summary>
        /// 访问令牌
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// 刷新令牌
        /// </summary>
        public string ReferToken { get; set; }

        /// <summary>
        /// jwtToken
        /// </summary>
        public string Token { get; set; }
    }
}
