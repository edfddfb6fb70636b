/*
 * A rounded, outlined WPF label that can work as a toggle. A Border wraps one private TextBlock
 * and passes its own dependency properties (text, font size, foreground) into it through change
 * callbacks. When IsCanClick is true, a left-button press checks or toggles IsChecked. The
 * IsChecked callback then repaints the background, border and text, either from the three checked
 * brushes or back to transparent and white. ViewType picks one of four preset sizes and colour
 * schemes through ChangeViewType. Several callbacks write the same TextBlock properties, so
 * whichever property is set last decides the text colour and size shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace OtherPro.ViewCtr
{
    internal class uBorderTextBlock : Border
    {
        /// <summary>
        /// The only child. Every text-related property here is pushed into it rather than kept on
        /// the Border itself.
        /// </summary>
        private TextBlock t;

        /// <summary>
        /// Builds the unchecked look, the same as ViewType 1. A control left at the defaults,
        /// IsChecked false and ViewType 0, therefore already looks unchecked even though neither
        /// callback has run.
        /// </summary>
        public uBorderTextBlock()
        {
            this.CornerRadius = new CornerRadius(13);
            this.Padding = new Thickness(16, 6, 16, 6);

            this.t = new TextBlock()
            {
                FontFamily = LorroRix.CState.fontFamily,
                FontSize = 14,
                Foreground = System.Windows.Media.Brushes.White,
                LineStackingStrategy = LineStackingStrategy.BlockLineHeight,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            this.Child = t;

            // Handled on the preview (tunnelling) pass, so the toggle runs before elements below
            // see the press. The event is not marked handled, so it still continues to them.
            this.PreviewMouseLeftButtonDown += UBorderTextBlock_PreviewMouseLeftButtonDown;
            this.Background = System.Windows.Media.Brushes.Transparent;
            this.BorderThickness = new Thickness(1);
            this.BorderBrush = System.Windows.Media.Brushes.White;
        }

        private void UBorderTextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // IsCanClick defaults to false, so a new control ignores clicks until it is turned on.
            if (this.IsCanClick)
            {
                // When true, a press can only check and never uncheck, like a radio button, and
                // pressing an already checked control does nothing. Otherwise the press toggles.
                // Both paths go through the IsChecked setter, so IsCheckedChange is raised.
                if (this.IsNoSwitchWhenCheckedClick)
                {
                    if (!this.IsChecked)
                    {
                        this.IsChecked = !this.IsChecked;
                    }
                }
                else
                {
                    this.IsChecked = !this.IsChecked;
                }
            }
        }

        //选中时显示的字体颜色
        private SolidColorBrush _BrushCheckedFore = System.Windows.Media.Brushes.White;
        /// <summary>
        /// These three brushes are plain CLR properties, not dependency properties, so changing one
        /// repaints nothing. The IsChecked callback reads them only when IsChecked changes, so set
        /// them before the control becomes checked.
        /// </summary>
        public SolidColorBrush BrushCheckedFore
        {
            get
            {
                return this._BrushCheckedFore;
            }
            set
            {
                _BrushCheckedFore = value;
            }
        }
        //选中时展示的背景颜色
        private Brush _BrushCheckedBkg = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
        public Brush BrushCheckedBkg
        {
            get
            {
                return this._BrushCheckedBkg;
            }
            set
            {
                _BrushCheckedBkg = value;
            }
        }
        //选中时边框的背景颜色
        private Brush _BrusheCheckedBorder = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
        public Brush BrusheCheckedBorder
        {
            get
            {
                return this._BrusheCheckedBorder;
            }
            set
            {
                _BrusheCheckedBorder = value;
            }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(uBorderTextBlock), new PropertyMetadata(FontSizePropertyChangedCallback));
        /// <summary>
        /// LineHeight is set equal to the font size. With the BlockLineHeight strategy from the
        /// constructor, every line box is exactly that tall: FontSize 14 gives a 14-unit line,
        /// which keeps the text tight inside the padding.
        /// </summary>
        private static void FontSizePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uBorderTextBlock uSwitch = sender as uBorderTextBlock;
            if (uSwitch != null && e.NewValue != null)
            {
                double i = Convert.ToDouble(e.NewValue);
                uSwitch.t.FontSize = i;
                uSwitch.t.LineHeight = i;
            }
        }

        public new Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }
        public static readonly new DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(uBorderTextBlock), new PropertyMetadata(ForegroundPropertyChangedCallback));
        /// <summary>
        /// This colour lasts only until the next IsChecked or ViewType change, since both assign
        /// t.Foreground directly. The Foreground property itself keeps its old value.
        /// </summary>
        private static void ForegroundPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uBorderTextBlock uSwitch = sender as uBorderTextBlock;
            if (uSwitch != null)
            {
                uSwitch.t.Foreground = e.NewValue as Brush;
            }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(uBorderTextBlock), new PropertyMetadata(TextPropertyChangedCallback));
        private static void TextPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uBorderTextBlock uSwitch = sender as uBorderTextBlock;
            if (uSwitch != null)
            {
                // Formatting through "{0}" turns a null value into an empty string instead of
                // passing null to the TextBlock.
                uSwitch.t.Text = string.Format("{0}", e.NewValue);
            }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            // Only this CLR setter raises IsCheckedChange, so code or bindings that set
            // IsCheckedProperty through SetValue skip the event. The event fires even when the new
            // value equals the old one, while the change callback runs only on a real change.
            set
            {
                SetValue(IsCheckedProperty, value);
                RoutedEventArgs ex = new RoutedEventArgs(IsCheckedChangeEvent, this);
                
                this.RaiseEvent(ex);
            }
        }

        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(uBorderTextBlock), new PropertyMetadata(IsCheckedPropertyChangedCallback));
        /// <summary>
        /// When the new value is true, colours come from the checked brushes. When false, they
        /// reset to a transparent background, white border and white text. That also replaces the
        /// dark text and border ViewType 3 sets, and any Foreground value.
        /// </summary>
        private static void IsCheckedPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uBorderTextBlock uSwitch = sender as uBorderTextBlock;
            if (uSwitch != null)
            {
                if (Convert.ToBoolean(e.NewValue))
                {
                    uSwitch.Background = uSwitch.BrushCheckedBkg;
                    uSwitch.BorderThickness = new Thickness(1);
                    uSwitch.BorderBrush = uSwitch.BrusheCheckedBorder;
                    uSwitch.t.Foreground = uSwitch.BrushCheckedFore;
                }
                else
                {
                    uSwitch.Background = System.Windows.Media.Brushes.Transparent;
                    uSwitch.BorderThickness = new Thickness(1);
                    uSwitch.BorderBrush = System.Windows.Media.Brushes.White;
                    uSwitch.t.Foreground = System.Windows.Media.Brushes.White;
                }
            }
        }

        public bool IsCanClick
        {
            get { return (bool)GetValue(IsCanClickProperty); }
            set { SetValue(IsCanClickProperty, value); }
        }

        public bool IsNoSwitchWhenCheckedClick
        {
            get { return (bool)GetValue(IsNoSwitchWhenCheckedClickProperty); }
            set { SetValue(IsNoSwitchWhenCheckedClickProperty, value); }
        }

        public int ViewType
        {
            get { return (int)GetValue(ViewTypeProperty); }
            set { SetValue(ViewTypeProperty, value); }
        }
        /// <summary>
        /// These two have no metadata, so they default to false and have no callbacks. They are
        /// read only when the mouse is pressed.
        /// </summary>
        public static readonly DependencyProperty IsCanClickProperty = DependencyProperty.Register("IsCanClick", typeof(bool), typeof(uBorderTextBlock));
        public static readonly DependencyProperty IsNoSwitchWhenCheckedClickProperty = DependencyProperty.Register("IsNoSwitchWhenCheckedClick", typeof(bool), typeof(uBorderTextBlock));
        public static readonly DependencyProperty ViewTypeProperty = DependencyProperty.Register("ViewType", typeof(int), typeof(uBorderTextBlock), new PropertyMetadata(ViewTypePropertyChangedCallback));
        /// <summary>
        /// The default ViewType of 0 does not trigger this callback, and 0 has no case in
        /// ChangeViewType anyway, so the constructor's look remains.
        /// </summary>
        private static void ViewTypePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uBorderTextBlock uSwitch = sender as uBorderTextBlock;
            if (uSwitch != null)
            {
                uSwitch.ChangeViewType(Convert.ToInt32(e.NewValue));
            }
        }
        /// <summary>
        /// Values other than 1 to 4 leave the control unchanged. Each case writes t.FontSize
        /// directly without touching LineHeight or the FontSize property. A FontSize set earlier
        /// therefore loses its size but keeps its LineHeight, so set FontSize after ViewType to
        /// keep the two matched.
        /// </summary>
        public void ChangeViewType(int flag)
        {
            switch (flag)
            {
                // Repeats the constructor's settings, but does not clear a MinHeight or MinWidth
                // left behind by another case.
                case 1:
                    {
                        this.CornerRadius = new CornerRadius(13);
                        this.Padding = new Thickness(16, 6, 16, 6);
                        this.t.FontSize = 14;
                        this.t.Foreground = System.Windows.Media.Brushes.White;
                        t.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                        t.HorizontalAlignment = HorizontalAlignment.Center;
                        t.VerticalAlignment = VerticalAlignment.Center;
                        break;
                    }
                case 2:
                    {
                        // A radius of 15 on a 30 by 30 minimum with no padding draws a circle
                        // while the text fits inside, such as one or two characters.
                        this.CornerRadius = new CornerRadius(15);
                        this.MinHeight = 30;
                        this.MinWidth = 30;
                        this.Padding = new Thickness(0);
                        this.t.FontSize = 16;
                        this.t.Foreground = System.Windows.Media.Brushes.White;
                        t.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                        t.HorizontalAlignment = HorizontalAlignment.Center;
                        t.VerticalAlignment = VerticalAlignment.Center;
                        break;
                    }
                case 3:
                    {
                        // A radius of 10 is half the 20-unit minimum height, so the ends are
                        // semicircular. The dark text and border here are replaced by the checked
                        // or white colours on the next IsChecked change.
                        this.CornerRadius = new CornerRadius(10);
                        this.MinHeight = 20;
                        this.MinWidth = 30;
                        this.Padding = new Thickness(11, 0, 11, 0);
                        this.t.FontSize = 12;
                        this.t.Foreground = new SolidColorBrush(Color.FromRgb(51, 51, 51));
                        t.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                        t.HorizontalAlignment = HorizontalAlignment.Center;
                        t.VerticalAlignment = VerticalAlignment.Center;
                        this.BorderBrush = new SolidColorBrush(Color.FromRgb(51, 51, 51));
                        break;
                    }
                case 4:
                    {
                        // Same pill shape as case 3, but with white text and border, matching the
                        // unchecked colours.
                        this.CornerRadius = new CornerRadius(10);
                        this.MinHeight = 20;
                        this.MinWidth = 30;
                        this.Padding = new Thickness(11, 0, 11, 0);
                        this.t.FontSize = 12;
                        this.t.Foreground = System.Windows.Media.Brushes.White;
                        t.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                        t.HorizontalAlignment = HorizontalAlignment.Center;
                        t.VerticalAlignment = VerticalAlignment.Center;
                        this.BorderBrush = System.Windows.Media.Brushes.White;
                        break;
                    }
            }
        }

        //自定义事件
        public static readonly RoutedEvent IsCheckedChangeEvent = EventManager.RegisterRoutedEvent("IsCheckedChangeEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uBorderTextBlock));

        /// <summary>
        /// The event bubbles, so an ancestor can handle changes from many of these controls with
        /// one handler and tell them apart by the event source, which is set to the control.
        /// </summary>
        public event RoutedEventHandler IsCheckedChange
        {
            add { this.AddHandler(IsCheckedChangeEvent, value); }
            remove { this.RemoveHandler(IsCheckedChangeEvent, value); }
        }
    }
}
