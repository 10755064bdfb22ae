using System.ComponentModel;

namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// The action taken on a pending friend request: 0 accepts it and 1 rejects it.
    /// </summary>
    public enum TIMFriendOutstandingType
    {
        /// <summary>
        /// 同意好友申请
        /// </summary>
        [Description("同意好友申请")]
        ConsentFriend = 0, //同意好友申请
        /// <summary>
        /// 拒绝好友申请
        /// </summary>
        [Description("拒绝好友申请")]
        RefuseFriend = 1,  //拒绝好友申请
    }
}
