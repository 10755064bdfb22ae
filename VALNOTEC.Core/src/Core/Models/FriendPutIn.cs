/*
 * Holds the result of one friend-add request: a numeric result code, its description and an
 * identifier.
 */
namespace VALNOTEC.Core.Models
{
    #region 添加TIM好友 value
    // 定义添加好友的返回结果
    public class FriendPutIn
    {
        public int friend_result_code { get; set; }
        public string friend_result_desc { get; set; }
        public string friend_result_identifier { get; set; }
    }
    #endregion
}
