/*
 * A square, toggleable text tile: a left click flips its checked state, paints the border and
 * background with the choose brush or returns it to a white border on a transparent fill, then
 * raises the bubbling ChooseCheck event. The checked state is a plain field, not a dependency
 * property, so it cannot be bound. Callers read it with IsChecked() and set it with IsCheck() or
 * IsUnCheck(), which repaint but raise no event. IsCanChange can stop a click from unchecking the
 * tile.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uBorderSquareTextBlock.xaml 的交互逻辑
    /// </summary>
    public partial class uBorderSquareTextBlock : UserControl
    {
        public static readonly DependencyProperty TextProperty =
         DependencyProperty.Register("Text", typeof(string), typeof(uBorderSquareTextBlock), new PropertyMetadata(TextPropertyChangedCallback));
        SolidColorBrush DefaultBrush = Brushes.White;
        SolidColorBrush ChooseBrush = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
        private bool _IsChecked = false;
        /// <summary>
        /// The field mirrors IsCanChange and starts true, matching the dependency property's
        /// default.
        /// </summary>
        public bool _IsCanChange = true;
        public uBorderSquareTextBlock()
        {
            InitializeComponent();
        }

        public void IsCheck()
        {
            _IsChecked = true;
            MainBd.BorderBrush = ChooseBrush;
            MainBd.Background = ChooseBrush;
        }
        public void IsUnCheck()
        {
            _IsChecked = false;
            MainBd.BorderBrush = DefaultBrush;
            MainBd.Background = Brushes.Transparent;
        }
        public bool IsChecked()
        {
            return _IsChecked;
        }
        public string Text
        {
            set
            {
                SetValue(TextProperty, value);
            }
            get
            {
                return (string)GetValue(TextProperty);
            }
        }
        /// <summary>
        /// Formatting through string.Format turns a null value into an empty string, so the inner
        /// text block never receives null.
        /// </summary>
        private static void TextPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var us = sender as uBorderSquareTextBlock;
            if (us != null)
            {
                us.TbText.Text = string.Format("{0}", e.NewValue);
            }
        }

        public bool IsCanChange
        {
            set
            {
                SetValue(IsCanChangeProperty, value);
            }
            get
            {
                return (bool)GetValue(IsCanChangeProperty);
            }
        }

        public static readonly DependencyProperty IsCanChangeProperty =
        DependencyProperty.Register("IsCanChange", typeof(bool), typeof(uBorderSquareTextBlock), new PropertyMetadata(true, IsCanChangeChangedCallback));
        /// <summary>
        /// The callback copies the new value into _IsCanChange, which the click handler reads
        /// instead of calling GetValue.
        /// </summary>
        private static void IsCanChangeChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var us = sender as uBorderSquareTextBlock;
            if (us != null)
            {
                us._IsCanChange = (bool)e.NewValue;
            }
        }
        private void MainBd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_IsChecked && _IsCanChange)
            {
                MainBd.BorderBrush = DefaultBrush;
                MainBd.Background = Brushes.Transparent;
                _IsChecked = false;
            }
            else
            {
                MainBd.BorderBrush = ChooseBrush;
                MainBd.Background = ChooseBrush;
                _IsChecked = true;
            }
            var newArg = new RoutedEventArgs(ChooseCheckEvent, this);
            RaiseEvent(newArg);
        }

        public static readonly RoutedEvent ChooseCheckEvent =
        EventManager.RegisterRoutedEvent("ChooseCheckEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        public event RoutedEventHandler ChooseCheck
        {
            add
            {
                this.AddHandler(ChooseCheckEvent, value);
            }
            remove
            {
                this.RemoveHandler(ChooseCheckEvent, value);
            }
        }
    }
}
