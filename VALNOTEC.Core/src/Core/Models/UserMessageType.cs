using System.ComponentModel;

namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// Tells whether a notification targets the contact list or the message list.
    /// </summary>
    public enum UserMessageType
    {
        /// <summary>
        /// 联系人列表消息通知
        /// </summary>
        [Description("联系人列表消息通知")]
        userFriendsList = 0,//联系人列表消息通知
        /// <summary>
        /// 消息列表通知
        /// </summary>
        [Description("消息列表通知")]
        userMessageList = 1,//消息列表
    }
}
