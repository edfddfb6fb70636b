/*
 * Header control whose Text is a dependency property, so XAML, styles or bindings can set it.
 */
using System.ComponentModel;
using System.Windows;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uDateHeader.xaml 的交互逻辑
    /// </summary>
    public partial class uDateHeader : INotifyPropertyChanged
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(uDateHeader), new PropertyMetadata(null));

        public uDateHeader()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            // PropertyChanged fires only through this setter. A binding or a direct SetValue call
            // writes the dependency property and raises nothing here.
            set { SetValue(TextProperty, value); RaisePropertyChanged("Text"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
