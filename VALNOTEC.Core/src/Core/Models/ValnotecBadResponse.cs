namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 错误响应
    /// </summary>
    public class ValnotecBadResponse
    {
        public ValnotecBadResponseError Error { get; set; }
    }

    /// <summary>
    /// 错误响应错误项
    /// </summary>
    public class ValnotecBadResponseError
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public string StatusCode { get; set; }

        /// <summary>
        /// 状态描述
        /// </summary>
        public string StatusMessage { get; set; }

        /// <summary>
        /// 错误具体信息
        /// </summary>
        public string Details { get; set; }
    }
}
