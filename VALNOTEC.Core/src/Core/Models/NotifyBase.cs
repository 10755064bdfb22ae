/*
 * Base for bindable models: NotifyPropertyChanged raises PropertyChanged with the given name only
 * when a handler is attached, avoiding a null invocation.
 */
using System.ComponentModel;

namespace VALNOTEC.Core.Models
{
    public class NotifyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string strName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strName));
            }
        }
    }
}
