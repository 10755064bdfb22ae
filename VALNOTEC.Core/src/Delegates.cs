namespace VALNOTEC
{
    #region 回调函数
    /// <summary>
    /// Receives local messages as a JSON text array; parsing is up to the handler.
    /// </summary>
    public delegate void IM_MessageLocalMsg(string json_msg_array);

    /// <summary>
    /// Like the local-message callback, but also passes a numeric result code for the send.
    /// </summary>
    public delegate void IM_MessageSendMsg(string json_msg_array, uint code);
    /// <summary>
    /// 获取会话列表 回调函数
    /// </summary>
    public delegate void IM_ConvMessageListlMsg(string json_msg_array);

    /// <summary>
    /// 登录
    /// </summary>
    public delegate void LoginSendMsg(int code, string desc);

    /// <summary>
    /// 添加好友
    /// </summary>
    public delegate void SetFriendsMsg(int code, string desc);

    /// <summary>
    /// 会话对话消息
    /// </summary>
    public delegate void IM_UpdateConversation_Msg(string json_msg_array);

    /// <summary>
    /// 会话对话消息
    /// </summary>
    public delegate void IM_AddConversation_Msg(string json_msg_array);

    /// <summary>
    /// 被挤下线
    /// </summary>
    public delegate void IM_KickedOffline();

    /// <summary>
    /// 好友申请
    /// </summary>
    public delegate void IM_FriendAddRequestMsg(string json_msg_array);

    /// <summary>
    /// Same JSON-string shape as the incoming friend request callback, used for requests sent out.
    /// </summary>
    public delegate void IM_FriendAddRequest_Out_Msg(string json_msg_array);

    /// <summary>
    /// 获取好友列表
    /// </summary>
    public delegate void IM_UserFriendsListMsg(string json_msg_array);

    /// <summary>
    /// Passes the friend data JSON together with an integer value supplied by the caller.
    /// </summary>
    public delegate void IM_UserFriendsDataMsg(string json_msg_array, int user_data);

    /// <summary>
    /// 好友待处理列表，我收到的
    /// </summary>
    public delegate void IM_UserFriendsOutstandingListMsg(string json_msg_array);

    /// <summary>
    /// 在线用户加入名单
    /// </summary>
    public delegate void IM_ManageUserFriendsOutstandingListMsg(string json_msg_array,int pass);


    #endregion
}
