/*
 * Direction of a pending friend request: incoming (0), outgoing (1) or both (2), with the same
 * Chinese text in the XML docs and in the Description attributes.
 */
using System.ComponentModel;

namespace VALNOTEC.Core.Models
{
    public enum TIMFriendPendencyType
    {
        /// <summary>
        /// 别人发给我的
        /// </summary>
        [Description("别人发给我的")]
        FriendPendencyTypeComeIn = 0,
        /// <summary>
        /// 我发给别人的
        /// </summary>
        [Description("我发给别人的")]
        FriendPendencyTypeSendOut = 1,
        /// <summary>
        /// 双向的
        /// </summary>
        [Description("双向的")]
        FriendPendencyTypeBoth = 2,
    }
}
