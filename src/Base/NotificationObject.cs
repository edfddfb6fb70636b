/*
 * Base for bindable objects: subclasses call RaisePropertyChanged with a property name so bindings
 * reread that property.
 */
using System.ComponentModel;

namespace LorroRix.Base
{
    public class NotificationObject : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        public void RaisePropertyChanged(string propertyName)
        {
            // Nothing is raised when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
