/*
 * A rounded, bordered text chip built in code: a Border whose only child is a TextBlock, with the
 * Text, FontSize and Foreground dependency properties forwarded to that child. It can act as a
 * check button. With IsCanClick set, a left press toggles IsChecked, or only checks it when
 * IsNoSwitchWhenCheckedClick is set, and each IsChecked assignment through the property raises the
 * bubbling IsCheckedChange event. The checked look comes from three brush properties, read at the
 * moment IsChecked changes. ViewType picks one of four preset sizes and colour schemes through
 * ChangeViewType.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Common;

namespace LorroRix.ViewCtrl
{
    class uBorderTextBlock:Border
    {
        /// <summary>
        /// The inner text block is created in the constructor and becomes the Border's child, and
        /// every forwarding callback writes to it.
        /// </summary>
        private TextBlock t;
        SolidColorBrush brushChecked = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));

        private SolidColorBrush _BrushCheckedFore = Brushes.White;
        private Brush _BrushCheckedBkg = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
        private Brush _BrusheCheckedBorder = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
        public uBorderTextBlock()
        {
            // The constructor applies the same look as ViewType 1, because ViewType defaults to 0
            // and its callback does not run until a different value is set.
            CornerRadius = new CornerRadius(13);
            this.Padding = new Thickness(16, 6, 16, 6);
            t = new TextBlock() { 
                FontFamily = CState.fontFamily, 
                FontSize = 14, 
                Foreground = Brushes.White, 
                LineStackingStrategy = LineStackingStrategy.BlockLineHeight ,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            this.Child = t;
            // The press is handled on the preview pass and not marked handled, so the bubbling
            // press event still follows.
            PreviewMouseLeftButtonDown += UBorderTextBlock_PreviewMouseLeftButtonDown;
            Background = Brushes.Transparent;
            BorderThickness = new Thickness(1);
            BorderBrush = Brushes.White;
        }

        private void UBorderTextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // IsCanClick has no explicit default, so it is false and presses do nothing until it
            // is set true. With IsNoSwitchWhenCheckedClick true, a press on an already checked
            // chip leaves it checked, and because the setter is not called it raises no
            // IsCheckedChange event. Otherwise every press toggles the state and raises the event.
            if (IsCanClick)
            {
                if(IsNoSwitchWhenCheckedClick)
                {
                    if (!IsChecked)
                        IsChecked = !IsChecked;
                }
                else
                {
                    IsChecked = !IsChecked;
                }

            }
        }

        /// 颜色
        public SolidColorBrush BrushCheckedFore {
            // These are plain CLR properties, not dependency properties. The IsChecked callback
            // reads them only when the checked state changes, so replacing a brush while the chip
            // is checked shows nothing until the state flips again.
            get { return _BrushCheckedFore; } 
            set { _BrushCheckedFore = value; }
        }
        public Brush BrushCheckedBkg {
            get { return _BrushCheckedBkg; }
            set { _BrushCheckedBkg = value; }
        }
        public Brush BrusheCheckedBorder {
            get { return _BrusheCheckedBorder; }
            set { _BrusheCheckedBorder = value; }
        }


        /// 在xaml中改属性

        public double FontSize
        {
            set
            {
                SetValue(FontSizeProperty, value);
            }
            get
            {
                return (double)GetValue(FontSizeProperty);
            }
        }
        /// <summary>
        /// Line height is set equal to the font size, and with BlockLineHeight stacking the line
        /// box is exactly that tall; for example, FontSize 14 gives a 14-unit line. The property's
        /// default is 0, so until it is assigned the child keeps the size set by the constructor or
        /// ChangeViewType.
        /// </summary>
        private static void FontSizePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var us = sender as uBorderTextBlock;
            if (us != null)
            {
                if (e.NewValue != null)
                {
                    double fontSize = Convert.ToDouble(e.NewValue);
                    us.t.FontSize = fontSize;
                    us.t.LineHeight = fontSize;
                }
            }
        }
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(double), typeof(uBorderTextBlock), new PropertyMetadata(FontSizePropertyChangedCallback));

        public Brush Foreground
        {
            set
            {
                SetValue(ForegroundProperty, value);
            }
            get
            {
                return (Brush)GetValue(ForegroundProperty);
            }
        }
        /// <summary>
        /// Sets only the inner text's brush, and a later IsChecked change or ChangeViewType call
        /// overwrites it with its own foreground.
        /// </summary>
        private static void ForegroundPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var us = sender as uBorderTextBlock;
            if (us != null)
            {
                us.t.Foreground = e.NewValue as Brush;
            }
        }
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(uBorderTextBlock), new PropertyMetadata(ForegroundPropertyChangedCallback));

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
        private static void TextPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var us = sender as uBorderTextBlock;
            if (us != null)
            {
                us.t.Text = string.Format("{0}", e.NewValue);
            }
        }
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(uBorderTextBlock), new PropertyMetadata(TextPropertyChangedCallback));

        public event RoutedEventHandler IsCheckedChange
        {
            add
            {
                this.AddHandler(IsCheckedChangeEvent, value);
            }
            remove
            {
                this.RemoveHandler(IsCheckedChangeEvent, value);
            }
        }

        public bool IsChecked
        {
            set
            {
                // SetValue runs the change callback only when the value actually differs, but the
                // event below is raised on every assignment, including one that repeats the
                // current value. Setting IsCheckedProperty through SetValue or a binding skips
                // this setter, so no event is raised.
                SetValue(IsCheckedProperty, value);
                var newArg = new RoutedEventArgs(IsCheckedChangeEvent, this);
                RaiseEvent(newArg);
            }
            get
            {
                return (bool)GetValue(IsCheckedProperty);
            }
        }
        private static void IsCheckedPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var us = sender as uBorderTextBlock;
            if (us != null)
            {
                // The checked state uses the three brush properties. The unchecked state returns
                // to a transparent fill with white border and text, which also replaces the dark
                // border and text set by ViewType 3.
                if (Convert.ToBoolean(e.NewValue))
                {
                    us.Background = us.BrushCheckedBkg;
                    us.BorderThickness = new Thickness(1);
                    us.BorderBrush = us.BrusheCheckedBorder;
                    us.t.Foreground = us.BrushCheckedFore;
                }
                else
                {
                    us.Background = Brushes.Transparent;
                    us.BorderThickness = new Thickness(1);
                    us.BorderBrush = Brushes.White;
                    us.t.Foreground = Brushes.White;
                }
            }
        }
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(uBorderTextBlock), new PropertyMetadata(IsCheckedPropertyChangedCallback));
        public static readonly DependencyProperty IsCanClickProperty =
            DependencyProperty.Register("IsCanClick", typeof(bool), typeof(uBorderTextBlock), 
              new PropertyMetadata());
        public static readonly DependencyProperty IsNoSwitchWhenCheckedClickProperty =
            DependencyProperty.Register("IsNoSwitchWhenCheckedClick", typeof(bool), typeof(uBorderTextBlock));
        public static readonly RoutedEvent IsCheckedChangeEvent =
            EventManager.RegisterRoutedEvent("IsCheckedChangeEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));

        public bool IsCanClick
        {
            set
            {
                SetValue(IsCanClickProperty, value);
            }
            get
            {
                return (bool)GetValue(IsCanClickProperty);
            }
        }
        public bool IsNoSwitchWhenCheckedClick
        {
            set
            {
                SetValue(IsNoSwitchWhenCheckedClickProperty, value);
            }
            get
            {
                return (bool)GetValue(IsNoSwitchWhenCheckedClickProperty);
            }
        }

        public int ViewType
        {
            set
            {
                SetValue(ViewTypeProperty, value);
            }
            get
            {
                return (int)GetValue(ViewTypeProperty);
            }
        }
        private static void ViewTypePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var us = sender as uBorderTextBlock;
            if (us != null)
            {
                us.ChangeViewType(Convert.ToInt32(e.NewValue));
            }
        }
        public static readonly DependencyProperty ViewTypeProperty =
            DependencyProperty.Register("ViewType", typeof(int), typeof(uBorderTextBlock), new PropertyMetadata(ViewTypePropertyChangedCallback));
        /// <summary>
        /// Values other than 1 to 4 change nothing. The presets write the child's FontSize
        /// directly, so the FontSize property is not updated and the line height keeps its previous
        /// value. Only case 1 leaves MinHeight, MinWidth and the border brush as they were.
        /// </summary>
        public void ChangeViewType(int flag)
        {
            switch (flag)
            {
                case 1:
                    {
                    CornerRadius = new CornerRadius(13);
                    Padding = new Thickness(16, 6, 16, 6);
                    t.FontSize = 14;
                    t.Foreground = Brushes.White;
                    t.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                    t.HorizontalAlignment = HorizontalAlignment.Center;
                    t.VerticalAlignment = VerticalAlignment.Center;
                }
                    break;
                //圆形模式
                case 2:
                    {
                        // A radius of 15 on a box at least 30 by 30 with no padding makes the chip
                        // a circle while its size stays 30 by 30, and wider content stretches it
                        // into a pill.
                        CornerRadius = new CornerRadius(15);
                        MinHeight = 30;
                        MinWidth = 30;
                        this.Padding = new Thickness(0);
                        t.FontSize = 16;
                        t.Foreground = Brushes.White;
                        t.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                        t.HorizontalAlignment = HorizontalAlignment.Center;
                        t.VerticalAlignment = VerticalAlignment.Center;
                    }
                    break;
                case 3:
                    {
                        // The two small presets share sizes and differ only in colour: ViewType 3
                        // draws dark text and border, and ViewType 4 white ones. A radius of 10 on
                        // the 20-unit minimum height rounds the ends fully.
                        CornerRadius = new CornerRadius(10);
                        MinHeight = 20;
                        MinWidth = 30;
                        Padding = new Thickness(11, 0, 11, 0);
                        t.FontSize = 12;
                        t.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(51, 51, 51));
                        t.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                        t.HorizontalAlignment = HorizontalAlignment.Center;
                        t.VerticalAlignment = VerticalAlignment.Center;
                        this.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(51, 51, 51));
                    }
                    break;
                case 4:
                    {
                        CornerRadius = new CornerRadius(10);
                        MinHeight = 20;
                        MinWidth = 30;
                        Padding = new Thickness(11, 0, 11, 0);
                        t.FontSize = 12;
                        t.Foreground = Brushes.White;
                        t.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                        t.HorizontalAlignment = HorizontalAlignment.Center;
                        t.VerticalAlignment = VerticalAlignment.Center;
                        this.BorderBrush = Brushes.White;
                    }
                    break;
            }
        }
    }
}
