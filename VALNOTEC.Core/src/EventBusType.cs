/*
 * Event-bus message keys with no explicit values, so they number 0 to 6 in order and reordering
 * renumbers them.
 */
namespace VALNOTEC
{
    public enum EventBusType
    {
        GetMsgListEventCallBack,
        ElemDownLoadComplateEventCallBack,
        ChatUserListViewModelGetUserProfile,
        AddFriendSearchUserProfile,
        FriendRequestUserProfile,
        ConsultationGetUserInfoEvent,
        GetSelfProfileEvent
    }
}
