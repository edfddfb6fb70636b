/*
 * A WPF user control that pairs a toggle (tsb) with a label (tb) and an icon area (gIcon).
 * SwichValue and IsReadonly pass through to tsb and raise PropertyChanged, while Text only writes
 * to tb. TypeValue picks the icon bitmap. When the toggle changes, swich_changed re-raises it from
 * this control as the bubbling SwichClick routed event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uNavigationSwich.xaml 的交互逻辑
    /// </summary>
    public partial class uNavigationSwich : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Bubbling routed event exposed through SwichClick, so ancestor elements can handle it
        /// too.
        /// </summary>
        public static readonly RoutedEvent SwichCLickEvent = EventManager.RegisterRoutedEvent("SwichCLickEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));

        private bool swichValue;
        private String text;
        private bool _IsReadonly = false;
        private int typeValue;

        public uNavigationSwich()
        {
            this.InitializeComponent();
        }


        public bool SwichValue
        {
            get
            {
                // Reads from tsb rather than the swichValue field, so the result reflects changes
                // made inside the toggle itself.
                return tsb.SwichValue;
            }
            set
            {
                swichValue = value;
                tsb.SwichValue = swichValue;
                RaisePropertyChanged("SwichValue");
            }
        }

        public String Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                // No PropertyChanged is raised here, unlike the other setters.
                tb.Text = text;
            }

        }

        public bool IsReadonly
        {
            get
            {
                return _IsReadonly;
            }
            set
            {
                _IsReadonly = value;
                tsb.IsReadonly = _IsReadonly;
                RaisePropertyChanged("IsReadonly");
            }

        }

        public int TypeValue
        {
            get
            {
                return typeValue;
            }
            set
            {
                typeValue = value;
                // Only 6, 7 and 8 change the icon; any other value is stored but leaves the
                // previous background. For example, setting 7 and then 3 keeps the calendar icon.
                switch (value)
                {
                    case 6: gIcon.Background = CState.CvtBmpToBsh(Properties.Resources.icon_view); break;
                    case 7: gIcon.Background = CState.CvtBmpToBsh(Properties.Resources.icon_calendar); break; ;
                    case 8: gIcon.Background = CState.CvtBmpToBsh(Properties.Resources.icon_essay); break;
                    default: break;
                }
            }
        }

        private void swich_changed(object sender, RoutedEventArgs e)
        {
            // A new RoutedEventArgs is built with this control as the source, so handlers see the
            // control rather than the inner toggle.
            RoutedEventArgs eventArgs = new RoutedEventArgs(uNavigationSwich.SwichCLickEvent, this);
            this.RaiseEvent(eventArgs);
        }


        public event RoutedEventHandler SwichClick
        {
            add { this.AddHandler(SwichCLickEvent, value); }
            remove { this.RemoveHandler(SwichCLickEvent, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 声明一个方法，方便对字段的数据绑定的通知及方便外部传入属性名
        /// </summary>
        /// <param name="propertyName">属性名</param>
        public void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers the call does nothing.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

}
