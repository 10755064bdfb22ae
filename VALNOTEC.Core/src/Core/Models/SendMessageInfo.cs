/*
 * Bindable chat message entry: conversation ids, sender, sequence id, a type label with its
 * colour, brush and visibility, mute state and duration, avatar, nickname, location, and task text
 * and image. Each setter stores the value and raises PropertyChanged under the property name only
 * when the value differs. The first eleven properties keep their values in private fields; the
 * last four keep them in public fields, and writing those fields directly skips notification.
 */
using System.Windows.Media;

namespace VALNOTEC.Core.Models
{
    public class SendMessageInfo : NotifyBase
    {
        private string _Message_Conv_Id;

        /// <summary>
        /// Notified under its own name, so a view bound to it refreshes when a different string is
        /// assigned.
        /// </summary>
        public string Message_Conv_Id
        {
            get
            {
                return _Message_Conv_Id;
            }
            set
            {
                // String != compares contents, so null to empty string counts as a change while an
                // equal string does not.
                if (_Message_Conv_Id != value)
                {
                    _Message_Conv_Id = value;
                    NotifyPropertyChanged("Message_Conv_Id");
                }
            }
        }

        private string _Location;

        public string Location
        {
            get
            {
                return _Location;
            }
            set
            {
                if (_Location != value)
                {
                    _Location = value;
                    NotifyPropertyChanged("Location");
                }
            }
        }

        private string _Avatar;

        public string Avatar
        {
            get
            {
                return _Avatar;
            }
            set
            {
                if (_Avatar != value)
                {
                    _Avatar = value;
                    NotifyPropertyChanged("Avatar");
                }
            }
        }

        private string _MessageType;

        public string MessageType
        {
            get
            {
                return _MessageType;
            }
            set
            {
                if (_MessageType != value)
                {
                    _MessageType = value;
                    NotifyPropertyChanged("MessageType");
                }
            }
        }

        private string _GuId_Message_Sender;

        public string GuId_Message_Sender
        {
            get
            {
                return _GuId_Message_Sender;
            }
            set
            {
                if (_GuId_Message_Sender != value)
                {
                    _GuId_Message_Sender = value;
                    NotifyPropertyChanged("GuId_Message_Sender");
                }
            }
        }

        private string _MessageSeqId;

        public string MessageSeqId
        {
            get
            {
                return _MessageSeqId;
            }
            set
            {
                if (_MessageSeqId != value)
                {
                    _MessageSeqId = value;
                    NotifyPropertyChanged("MessageSeqId");
                }
            }
        }

        private bool _ShutUpStatus;

        public bool ShutUpStatus
        {
            get
            {
                return _ShutUpStatus;
            }
            set
            {
                // A bool only raises when it flips, true to false or back.
                if (_ShutUpStatus != value)
                {
                    _ShutUpStatus = value;
                    NotifyPropertyChanged("ShutUpStatus");
                }
            }
        }

        /// <summary>
        /// A plain int with no unit conversion; 0 until set.
        /// </summary>
        private int _ShutUpTime;

        public int ShutUpTime
        {
            get
            {
                return _ShutUpTime;
            }
            set
            {
                if (_ShutUpTime != value)
                {
                    _ShutUpTime = value;
                    NotifyPropertyChanged("ShutUpTime");
                }
            }
        }

        private string _MessageTypeColor;

        public string MessageTypeColor
        {
            get
            {
                return _MessageTypeColor;
            }
            set
            {
                if (_MessageTypeColor != value)
                {
                    _MessageTypeColor = value;
                    NotifyPropertyChanged("MessageTypeColor");
                }
            }
        }

        /// <summary>
        /// The background is a WPF Brush while MessageTypeColor keeps a string; the two are set
        /// independently, so one can change without the other.
        /// </summary>
        private Brush _MessageTypeBackground;

        public Brush MessageTypeBackground
        {
            get
            {
                return _MessageTypeBackground;
            }
            set
            {
                if (_MessageTypeBackground != value)
                {
                    _MessageTypeBackground = value;
                    NotifyPropertyChanged("MessageTypeBackground");
                }
            }
        }
        /// <summary>
        /// Visibility is held as a string and passed through unchanged; the setter does no
        /// validation of its text.
        /// </summary>
        private string _MessageTypeVisibility;

        public string MessageTypeVisibility
        {
            get
            {
                return _MessageTypeVisibility;
            }
            set
            {
                if (_MessageTypeVisibility != value)
                {
                    _MessageTypeVisibility = value;
                    NotifyPropertyChanged("MessageTypeVisibility");
                }
            }
        }


        /// <summary>
        /// From here on the backing members are public fields; assigning ReceiveTask_Message
        /// directly bypasses the setter and raises nothing.
        /// </summary>
        public string ReceiveTask_Message;
        public string ReceiveTaskMessage
        {
            get
            {
                return ReceiveTask_Message;
            }
            set
            {
                if (ReceiveTask_Message != value)
                {
                    ReceiveTask_Message = value;
                    // Notification uses the property name ReceiveTaskMessage, not the field name,
                    // which is what bindings listen for.
                    NotifyPropertyChanged("ReceiveTaskMessage");
                }
            }
        }

        /// <summary>
        /// Nick_Name backs NickName and, being public, can be changed without notification.
        /// </summary>
        public string Nick_Name;
        public string NickName
        {
            get
            {
                return Nick_Name;
            }
            set
            {
                if (Nick_Name != value)
                {
                    Nick_Name = value;
                    NotifyPropertyChanged("NickName");
                }
            }
        }

        /// <summary>
        /// Same pattern as ReceiveTask_Message: a public field behind a notifying property.
        /// </summary>
        public string SendTask_Message;
        public string SendTaskMessage
        {
            get
            {
                return SendTask_Message;
            }
            set
            {
                if (SendTask_Message != value)
                {
                    SendTask_Message = value;
                    NotifyPropertyChanged("SendTaskMessage");
                }
            }
        }

        /// <summary>
        /// TaskImage stores a string, as Avatar does, so no image is loaded by this class.
        /// </summary>
        public string Task_Image;
        public string TaskImage
        {
            get
            {
                return Task_Image;
            }
            set
            {
                if (Task_Image != value)
                {
                    Task_Image = value;
                    NotifyPropertyChanged("TaskImage");
                }
            }
        }
    }
}
