/*
 * Bindable view of one pending friend request: requester id, nickname, time, source, wording and
 * avatar, plus page sequence and unread count. Each notifying property keeps its value in a
 * backing auto-property and, in its setter, raises PropertyChanged under the public property name
 * only when the new value differs, so assigning the same value again refreshes nothing. InfoType
 * is a plain auto-property and raises no notification.
 */
using System.Windows.Media;


namespace VALNOTEC.Core.Models
{
    // 定义待处理好友的信息体
    public class OutstandingFriendsInfo : NotifyBase
    {
        // 表示请求页面的序列
        private int _Pendency_Page_Current_Seq { get; set; }

        /// <summary>
        /// Bindings must target this wrapper, not the backing member, to receive change events.
        /// </summary>
        public int Pendency_Page_Current_Seq
        {
            get
            {
                return _Pendency_Page_Current_Seq;
            }
            set
            {
                // The equality check suppresses events for unchanged values: setting 5 when it
                // already holds 5 raises nothing.
                if (_Pendency_Page_Current_Seq != value)
                {
                    _Pendency_Page_Current_Seq = value;
                    // The string passed must equal the property name exactly; a mismatch would
                    // leave bindings stale without any error.
                    NotifyPropertyChanged("Pendency_Page_Current_Seq");
                }
            }
        }

        // 表示请求页面的未读信息条数
        public int _Pendency_Page_Unread_Num { get; set; }

        /// <summary>
        /// The backing _Pendency_Page_Unread_Num is public, so writing to it directly changes the
        /// value without a PropertyChanged event.
        /// </summary>
        public int Pendency_Page_Unread_Num
        {
            get
            {
                return _Pendency_Page_Unread_Num;
            }
            set
            {
                if (_Pendency_Page_Unread_Num != value)
                {
                    _Pendency_Page_Unread_Num = value;
                    NotifyPropertyChanged("Pendency_Page_Unread_Num");
                }
            }
        }

        // 好友列表中，需要处理的信息类型
        public TIMFriendPendencyType InfoType { get; set; }

        // 请求方的id
        private string _InfoIdenitifer { get; set; }

        public string InfoIdenitifer
        {
            get
            {
                return _InfoIdenitifer;
            }
            set
            {
                // String != compares contents, so assigning an equal string built elsewhere raises
                // no event, while null to empty string does.
                if (_InfoIdenitifer != value)
                {
                    _InfoIdenitifer = value;
                    NotifyPropertyChanged("InfoIdenitifer");
                }
            }
        }

        // 申请方的昵称
        private string _InfoNickName { get; set; }

        public string InfoNickName
        {
            get
            {
                return _InfoNickName;
            }
            set
            {
                if (_InfoNickName != value)
                {
                    _InfoNickName = value;
                    NotifyPropertyChanged("InfoNickName");
                }
            }
        }

        // 申请的时间
        private long _InfoAddTime { get; set; }

        /// <summary>
        /// Stored as a raw long and passed through unchanged; no conversion happens in this setter.
        /// </summary>
        public long InfoAddTime
        {
            get
            {
                return _InfoAddTime;
            }
            set
            {
                if (_InfoAddTime != value)
                {
                    _InfoAddTime= value;
                    NotifyPropertyChanged("InfoAddTime");
                }
            }
        }

        // 申请方的添加来源
        private string _InfoAddSource { get; set; }

        public string InfoAddSource
        {
            get
            {
                return _InfoAddSource;
            }
            set
            {
                if (_InfoAddSource != value)
                {
                    _InfoAddSource = value;
                    NotifyPropertyChanged("InfoAddSource");
                }
            }
        }

        // 申请方的附言信息
        private string _InfoAddWording { get; set; }

        public string InfoAddWording
        {
            get
            {
                return _InfoAddWording;
            }
            set
            {
                if (_InfoAddWording != value)
                {
                    _InfoAddWording= value;
                    NotifyPropertyChanged("InfoAddWording");
                }
            }
        }

        // 请求方的头像
        private ImageSource _UserImageSource { get; set; }

        public ImageSource UserImageSource
        {
            get
            {
                return _UserImageSource;
            }
            set
            {
                if (_UserImageSource != value)
                {
                    _UserImageSource = value;
                    // The event name matches the property, so an image bound to UserImageSource
                    // reloads when it changes.
                    NotifyPropertyChanged("UserImageSource");
                }
            }
        }
    }
}
