/*
 * A text display with two clickable parts, choose and clear, each raising its own bubbling routed
 * event for a parent view to handle. TextContent is a dependency property, and its change callback
 * copies the value into the TbText element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Module;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uIconTextBox.xaml 的交互逻辑
    /// </summary>
    public partial class uIconTextBox : UserControl
    {
        public uIconTextBox()
        {
            InitializeComponent();
        }

        public string TextContent
        {
            get { return (string)GetValue(TextContentProperty); }
            // Bindings and styles call SetValue directly and skip this setter, so TbText is
            // updated by the property-changed callback.
            set
            {
                TbText.Text = value;
                SetValue(TextContentProperty, value);
            }
        }
        public static readonly DependencyProperty TextContentProperty =
            DependencyProperty.Register("TextContent", typeof(string), typeof(uIconTextBox),
                new PropertyMetadata(null, OnTextContentChanged));

        /// <summary>
        /// This callback is what keeps TbText in step when TextContent is set through a binding or
        /// a style.
        /// </summary>
        private static void OnTextContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((uIconTextBox)d).TbText.Text = (string)e.NewValue;
        }

        /// <summary>
        /// The text turns white before the event is raised, and nothing in this control sets the
        /// colour back.
        /// </summary>
        private void Choose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TbText.Foreground = Brushes.White;
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(ChooseEvent, this);
            RaiseEvent(routedEventArgs);
        }
        public event RoutedEventHandler ChooseClick
        {
            add
            {
                AddHandler(ChooseEvent, value);
            }
            remove
            {
                RemoveHandler(ChooseEvent, value);
            }
        }
        public static readonly RoutedEvent ChooseEvent = EventManager.RegisterRoutedEvent("ChooseEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));

        /// <summary>
        /// Only raises the event; the control does not empty TextContent itself, so a handler must
        /// do that if the text should be cleared.
        /// </summary>
        private void Clear_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(ClearContentEvent, this);
            RaiseEvent(routedEventArgs);
        }
        public event RoutedEventHandler ClearClick
        {
            add
            {
                AddHandler(ClearContentEvent, value);
            }
            remove
            {
                RemoveHandler(ClearContentEvent, value);
            }
        }
        public static readonly RoutedEvent ClearContentEvent = EventManager.RegisterRoutedEvent("ClearContentEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
    }
}
