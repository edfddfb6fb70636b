/*
 * A clickable time label that switches its text to an orange highlight when pressed and raises a
 * bubbling Click routed event so a containing element can react. The container sets or resets the
 * highlight afterwards through IsChoose and ClearClick.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uTimeGrid.xaml 的交互逻辑
    /// </summary>
    public partial class uTimeGrid : UserControl
    {
        public uTimeGrid()
        {
            InitializeComponent();
        }

        public void ClearClick()
        {
            TbTime.Foreground = Brushes.White;
        }

        public void IsChoose()
        {
            TbTime.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
        }

        private void TbTime_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The highlight is set before the event is raised, so a handler that calls ClearClick
            // on this same item would undo it.
            TbTime.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
            RoutedEventArgs args = new RoutedEventArgs(TimeGridClickEvent, this);
            base.RaiseEvent(args);
        }

        public event RoutedEventHandler Click
        {
            add { AddHandler(TimeGridClickEvent, value); }
            remove { RemoveHandler(TimeGridClickEvent, value); }
        }

        /// <summary>
        /// Bubble routing lets one handler on a parent panel receive Click from every time label
        /// inside it.
        /// </summary>
        public static readonly RoutedEvent TimeGridClickEvent = EventManager.RegisterRoutedEvent("TimeGridClickEvent",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(string));

    }
}
