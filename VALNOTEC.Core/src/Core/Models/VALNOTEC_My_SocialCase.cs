/*
 * Models entries of the user's community list. VALNOTEC_My_SocialCase is the bindable form: each
 * member is a private auto-property behind a public property whose setter raises PropertyChanged
 * under the property name only when the value changes. VALNOTEC_My_SocialUserData keeps just id,
 * name and avatar, and VALNOTEC_My_SocialUserList repeats the bindable class's members as plain
 * auto-properties with no notifications.
 */
using System;
using System.Windows.Media;

namespace VALNOTEC.Core.Models
{
    // 我的社群的实体类
    public class VALNOTEC_My_SocialCase : NotifyBase
    {
        /// <summary>
        /// Each private auto-property is storage only; views must bind to the public wrapper to get
        /// updates.
        /// </summary>
        private string _Conv_Id { get; set; }

        public string Conv_Id
        {
            get
            {
                return _Conv_Id;
            }
            set
            {
                if (_Conv_Id != value)
                {
                    _Conv_Id = value;
                    NotifyPropertyChanged("Conv_Id");
                }
            }
        }

        /// <summary>
        /// Message_Conv_Id is kept separately from Conv_Id, and each notifies on its own.
        /// </summary>
        private string _Message_Conv_Id { get; set; }

        public string Message_Conv_Id
        {
            get
            {
                return _Message_Conv_Id;
            }
            set
            {
                if (_Message_Conv_Id != value)
                {
                    _Message_Conv_Id = value;
                    NotifyPropertyChanged("Message_Conv_Id");
                }
            }
        }

        private int _DoctorContentNumber { get; set; }

        public int DoctorContentNumber
        {
            get
            {
                return _DoctorContentNumber;
            }
            set
            {
                // The unread count raises only when it changes, for example 2 to 3; assigning 2
                // again is silent.
                if (_DoctorContentNumber != value)
                {
                    _DoctorContentNumber = value;
                    NotifyPropertyChanged("DoctorContentNumber");
                }
            }
        }

        private DateTime _SocialMessageTime { get; set; }

        public DateTime SocialMessageTime
        {
            get
            {
                return _SocialMessageTime;
            }
            set
            {
                // DateTime != compares ticks only, so the same instant with a different Kind
                // raises no event, while any tick-level difference does.
                if (_SocialMessageTime != value)
                {
                    _SocialMessageTime = value;
                    NotifyPropertyChanged("SocialMessageTime");
                }
            }
        }

        /// <summary>
        /// The latest message text, held as a plain string.
        /// </summary>
        private string _DoctorContent { get; set; }

        public string DoctorContent
        {
            get
            {
                return _DoctorContent;
            }
            set
            {
                if (_DoctorContent != value)
                {
                    _DoctorContent = value;
                    NotifyPropertyChanged("DoctorContent");
                }
            }
        }

        private string _DoctorName { get; set; }

        public string DoctorName
        {
            get
            {
                return _DoctorName;
            }
            set
            {
                if (_DoctorName != value)
                {
                    _DoctorName = value;
                    NotifyPropertyChanged("DoctorName");
                }
            }
        }

        /// <summary>
        /// The avatar is an ImageSource, so whoever sets it must supply an image object, not a URL
        /// string.
        /// </summary>
        private ImageSource _DoctorImageSource { get; set; }

        public ImageSource DoctorImageSource
        {
            get
            {
                return _DoctorImageSource;
            }
            set
            {
                if (_DoctorImageSource != value)
                {
                    _DoctorImageSource = value;
                    NotifyPropertyChanged("DoctorImageSource");
                }
            }
        }
    } 

    // 实例化好友的数据表结构
    public class VALNOTEC_My_SocialUserData
    {
        /// <summary>
        /// Data-only record: setters raise nothing, so bound views will not see later edits.
        /// </summary>
        public string Conv_Id { get; set; }

        public string DoctorName { get; set; }

        public ImageSource DoctorImageSource { get; set; }
    }

    // 实例化好友的数据表结构
    public class VALNOTEC_My_SocialUserList
    {
        //对应的会话id
        public string Conv_Id { get; set; }

        //对会话消息进行回复的id
        public string Message_Conv_Id { get; set; }

        //用于存储未读消息的数量
        public int DoctorContentNumber { get; set; }

        //存储最后一次的接受未读消息的时间点
        public DateTime SocialMessageTime { get; set; }

        //用于存储医生的名称
        public string DoctorName { get; set; }

        //用于存储医生的头像
        public ImageSource DoctorImageSource { get; set; }

        //用于存储医生接收的信息
        public string DoctorContent { get; set; }
    }
}
