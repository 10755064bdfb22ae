/*
 * Unified response envelope: StatusCode and StatusMessage with a success test against
 * Success_Code, and a generic subclass that adds Data.
 */
namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// Ebs接口统一返回结构体
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValnotecResponse<T> : ValnotecResponse
    {
        public ValnotecResponse() { }

        public ValnotecResponse(string statusCode, string statusMessage) : base(statusCode, statusMessage) { }

        /// <summary>
        /// 返回数据
        /// </summary>
        public T Data { get; set; }
        /// <summary>
        /// This constructor leaves StatusCode null, so IsSuccessCode is false and
        /// EnsureSuccessStatusCode throws until a code is set.
        /// </summary>
        public ValnotecResponse(T data)
        {
            Data = data;
        }
    }

    /// <summary>
    /// Ebs接口统一返回结构体
    /// </summary>
    public class ValnotecResponse
    {
        const string Success_Code = "000000";
        public ValnotecResponse() { }
        public ValnotecResponse(string statusCode, string statusMessage)
        {
            StatusCode = statusCode;
            StatusMessage = statusMessage;
        }

        public string StatusCode { get; set; }

        public string StatusMessage { get; set; }

        public bool IsSuccessCode
        {
            get
            {
                // Exact ordinal string match; null or any other code counts as failure.
                return StatusCode == Success_Code;
            }
        }

        public void EnsureSuccessStatusCode()
        {
            // Failure throws HttpResposeStatusException carrying both code and message.
            if (!IsSuccessCode)
            {
                throw new HttpResposeStatusException(this.StatusCode, this.StatusMessage);
            }
        }
    }
}
