/*
 * A check box made of a Grid that shows one of two icon brushes and a TextBlock label. Most state
 * lives in plain fields behind CLR properties whose setters write straight into the grid or the
 * label. Text, mFontSize and mMarginLeft are dependency properties whose callbacks forward to the
 * same elements. A left mouse press anywhere on the control flips IsChecked, which swaps only the
 * icon and raises no notification.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LorroRix.ViewCtrl
{
    public partial class uCheckBox : UserControl
    {
        /// <summary>
        /// The control starts unchecked. The checked foreground starts as RGB 108, 232, 114 but is
        /// not applied until its setter runs.
        /// </summary>
        private bool isChecked;
        private int myFontSize;
        private Brush myBackground;
        private Brush myForeground = Brushes.White;
        private Brush myForegroundChecked = new SolidColorBrush(Color.FromRgb(108, 232, 114));
        public uCheckBox()
        {
            this.InitializeComponent();
            // The setters are re-run with the field values so that the icon, a font size of 20 and
            // a white label match the fields from the start. MyBackground is not re-run, so the
            // label keeps its markup background.
            this.IsChecked = isChecked;
            this.MyFontSize = 20;
            this.MyForeground = myForeground;
        }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                // Only the icon follows the state ("Nchecked" or "Nnocheck"); the label's
                // foreground is left unchanged.
                isChecked = value;
                //表示图标
                this.grid.Background = Module.GlobalGdiResources.GetBrush(isChecked ? "Nchecked" : "Nnocheck");
            }
        }

        /// <summary>
        /// 设置字体大小
        /// </summary>
        public int MyFontSize
        {
            get { return myFontSize; }
            set
            {
                this.myFontSize = value;
                // Only the label's size changes here; the icon grid is resized only through
                // mFontSize.
                this.tb.FontSize = myFontSize;
            }
        }

        /// <summary>
        /// 设置背景
        /// </summary>
        public Brush MyBackground
        {
            get { return myBackground; }
            set
            {
                myBackground = value;
                this.tb.Background = myBackground;
            }
        }
        /// <summary>
        /// 设置前景色
        /// </summary>
        public Brush MyForeground
        {
            get { return myForeground; }
            set
            {
                myForeground = value;
                this.tb.Foreground = myForeground;
            }
        }

        /// <summary>
        /// 设置选中的前景色
        /// </summary>
        public Brush MyForegroundChecked
        {
            get { return myForegroundChecked; }
            set
            {
                myForegroundChecked = value;
                // The label shows whichever of MyForeground or MyForegroundChecked was set last,
                // and IsChecked does not switch between them.
                this.tb.Foreground = myForegroundChecked;
            }
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(uCheckBox),
            new PropertyMetadata(TextPropertyChangedCallback)
        );
        /// <summary>
        /// 改变图标的文本
        /// </summary>
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }
        private static void TextPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var myUserControl = sender as uCheckBox;
            if (myUserControl != null)
            {
                // Formatting with "{0}" turns a null value into an empty string, so clearing Text
                // blanks the label without passing null.
                myUserControl.tb.Text = string.Format("{0}", e.NewValue);
            }
        }

        /// <summary>
        /// 点击鼠标将自动处理选中状态
        /// </summary>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each left press toggles the state. Nothing is raised, so callers must read IsChecked
            // afterwards.
            this.IsChecked = !this.IsChecked;
        }
        /// <summary>
        /// 设置文本左侧
        /// </summary>
        public void SetMarginLeft(int left)
        {
            // This has the same effect as mMarginLeft but does not update that property, so the
            // two can disagree.
            tb.Margin = new Thickness(left, 0, 0, 0);
        }

        /// <summary>
        /// 字体大小
        /// </summary>
        public int mFontSize
        {
            get { return (int)GetValue(mFontSizeProperty); }
            set { SetValue(mFontSizeProperty, value); }
        }
        public static readonly DependencyProperty mFontSizeProperty = DependencyProperty.Register(
           nameof(mFontSize),
           typeof(int),
           typeof(uCheckBox),
           new PropertyMetadata(mFontSizePropertyChangedCallback)
        );
        private static void mFontSizePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var myUserControl = sender as uCheckBox;
            if (myUserControl != null)
            {
                // One value drives both the label size and the square icon; for example, 16 gives
                // a 16-point label and a 16 by 16 grid.
                var fontsize = Convert.ToInt32(e.NewValue);
                myUserControl.MyFontSize = fontsize;
                myUserControl.grid.Width = fontsize;
                myUserControl.grid.Height = fontsize;
            }
        }
        /// <summary>
        /// 文本边界左侧
        /// </summary>
        public int mMarginLeft
        {
            get { return (int)GetValue(mMarginLeftProperty); }
            set { SetValue(mMarginLeftProperty, value); }
        }
        public static readonly DependencyProperty mMarginLeftProperty = DependencyProperty.Register(
           nameof(mMarginLeft),
           typeof(int),
           typeof(uCheckBox),
           new PropertyMetadata(mMarginLeftPropertyChangedCallback)
        );
        private static void mMarginLeftPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var myUserControl = sender as uCheckBox;
            if (myUserControl != null)
            {
                // Only the left margin is set, and the top, right and bottom margins are reset to
                // 0.
                myUserControl.tb.Margin = new Thickness(Convert.ToInt32(e.NewValue), 0, 0, 0);
            }
        }

        public void hiddenOrViewGrid(bool flag)
        {
            if (flag)
            {
                this.grid.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Collapsed also removes the icon's layout space, so the label shifts into it.
                this.grid.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        public bool isGridVisibility()
        {
            // Only Visible counts; a grid set to Hidden elsewhere reports false as well.
            return this.grid.Visibility == System.Windows.Visibility.Visible;
        }

    }
}
