// Stand-in for Syncfusion.Windows.Shared.NotificationObject (Syncfusion.Shared.WPF),
// the change-notification base class of the app's scheduler items.

using System.ComponentModel;

namespace Syncfusion.Windows.Shared
{
    public class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
