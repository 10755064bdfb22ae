/*
 * Holds friend-list models: a notifying pair of counters, a friend entry in which only the own id
 * and the star tag raise change events, and the plain paged response of friend custom profiles.
 * Notifying setters compare old and new values and raise PropertyChanged under the property name
 * only on a difference. The entry's other members are plain auto-properties, so changes to them
 * after binding do not reach the UI.
 */
using System.Collections.Generic;

namespace VALNOTEC.Core.Models
{
    // 定义一个列表中数量的属性
    public class VALNOTECUserMyListInfoNumber : NotifyBase
    {
        /// <summary>
        /// Private auto-property used only as storage; bindings go through User_Friends_Number.
        /// </summary>
        private int _User_Friends_Number { get; set; }

        public int User_Friends_Number
        {
            get
            {
                return _User_Friends_Number;
            }
            set
            {
                // Setting 3 when the count is already 3 raises no event.
                if (_User_Friends_Number != value)
                {
                    _User_Friends_Number = value;
                    NotifyPropertyChanged("User_Friends_Number");
                }
            }
        }

        private int _User_Message_Number { get; set; }

        public int User_Message_Number
        {
            get
            {
                return _User_Message_Number;
            }
            set
            {
                if (_User_Message_Number != value)
                {
                    _User_Message_Number = value;
                    NotifyPropertyChanged("User_Message_Number");
                }
            }
        }
    }

    public class VALNOTECUserMyListInfo : NotifyBase
    {
        // 用户自己的ID
        public string _User_Myself_Id { get; set; }

        /// <summary>
        /// Notifies under User_Myself_Id; its public backing _User_Myself_Id can be written without
        /// notification.
        /// </summary>
        public string User_Myself_Id
        {
            get
            {
                return _User_Myself_Id;
            }
            set
            {
                if (_User_Myself_Id != value)
                {
                    _User_Myself_Id = value;
                    NotifyPropertyChanged("User_Myself_Id");
                }
            }
        }

        // 用户自己的名称
        public string User_Myself_NickName { get; set; }

        #region 以下属性是获取指定用户的所有TIM好友信息 Fri_GetFriendList
        // 用户好友的备注
        public string Friend_Profile_Remark { get; set; }
        // 用户好友的账号ID
        public string Friend_Profile_Id { get; set; }
        // 用户好友的名称
        public string Friend_Profile_Nick_Name { get; set; }
        // 用户好友的头像链接
        public string Friend_Profile_Face_Url { get; set; }
        // 用户好友的简介
        public string Friend_Profile_Self_Signature { get; set; }

        /// <summary>
        /// Private storage for the star tag, held as a string without parsing.
        /// </summary>
        private string _Friend_Profile_Tag_SNS_Custom_Star { get; set; }

        // 用户好友的星级状态
        public string Friend_Profile_Tag_SNS_Custom_Star
        {
            get
            {
                return _Friend_Profile_Tag_SNS_Custom_Star;
            }
            set
            {
                // Comparison is by string contents; a change from null to empty string still
                // raises.
                if (_Friend_Profile_Tag_SNS_Custom_Star != value)
                {
                    _Friend_Profile_Tag_SNS_Custom_Star = value;
                    NotifyPropertyChanged("Friend_Profile_Tag_SNS_Custom_Star");
                }
            }
        }

        // 用户好友的添加来源
        public string Friend_Profile_Add_Source { get; set; }
        #endregion
    }

    // type TimFriendPageResponse
    public class TimFriendPageResponse
    {
        /// <summary>
        /// Paging counters are ints copied from the payload as is; this class applies no paging
        /// logic.
        /// </summary>
        public int standardSequence { get; set; }
        public int customSequence { get; set; }
        public int completeFlag { get; set; }
        public int nextStartIndex { get; set; }
        /// <summary>
        /// data has no initializer, so it is null unless the payload supplies it.
        /// </summary>
        public List<FriendCustomProfileOtd> data { get; set; }
        public string statusCode { get; set; }
        public string statusMessage { get; set; }
    }

    // type FriendCustomProfileOtd
    public class FriendCustomProfileOtd
    {
        // 鉴权电话号码
        public string UserPhone { get; set; }
        // 好友来源
        public string AddSource { get; set; }
        // 添加时间
        public string AddTime { get; set; }
        // 验证信息
        public string AddWording { get; set; }
        // 好友分组
        public string Group { get; set; }
        // 星级类型
        public string Star { get; set; }
    }
}
