/*
 * Two-option text switch: clicking either of the borders BdOne or BdTwo restyles both borders and
 * text blocks so the clicked one looks selected, stores which was clicked, and raises the bubbling
 * IsChecked routed event. Handlers can then read GetCurrentCheckedItem to learn the choice.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Common;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uTextSwitch.xaml 的交互逻辑
    /// </summary>
    public partial class uTextSwitch : UserControl
    {
        /// <summary>
        /// Stays 0 until the first click, when only the mouse handler sets it to 1 or 2, so calling
        /// IsCheckedOne or IsCheckedTwo directly changes the look but not this value.
        /// </summary>
        private int CurrentCheckedItem=0;
        public uTextSwitch()
        {
            InitializeComponent();
            this.CurrentCheckedItem = 0;
        }
        public static readonly DependencyProperty TextContentOneProperty = DependencyProperty.Register("TextContentOne", typeof(string), typeof(uTextSwitch), new PropertyMetadata(null));

        public string TextContentOne
        {
            get { return (string)GetValue(TextContentOneProperty); }
            set { SetValue(TextContentOneProperty, value); }
        }

        public static readonly DependencyProperty TextContentTwoProperty = DependencyProperty.Register("TextContentTwo", typeof(string), typeof(uTextSwitch), new PropertyMetadata(null));

        public string TextContentTwo
        {
            get { return (string)GetValue(TextContentTwoProperty); }
            set { SetValue(TextContentTwoProperty, value); }
        }

        //选中事件
        public static readonly RoutedEvent IsCheckedEvent = EventManager.RegisterRoutedEvent("IsChecked", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uTextSwitch));

        /// <summary>
        /// Wrapper for IsCheckedEvent; the control itself is the event source.
        /// </summary>
        public event RoutedEventHandler IsCheckedEx
        {
            add { this.AddHandler(IsCheckedEvent, value); }
            remove { this.RemoveHandler(IsCheckedEvent, value); }
        }

        /// <summary>
        /// The selected border becomes narrower (48 against 70) and gets ZIndex 2 over 1, so it is
        /// drawn on top of the wider one. Its text is centred, while the other text is pushed to
        /// the right edge with a 10 margin and stays visible beside it.
        /// </summary>
        public void IsCheckedOne()
        {
            this.BdOne.Width = 48;
            this.BdTwo.Width = 70;
            this.BdOne.Background = this.FindResource("sBrushCommon") as LinearGradientBrush;
            this.BdTwo.Background = ColorHelper.GetBrush("#999999");
            this.BdOne.SetValue(Panel.ZIndexProperty, 2);
            this.BdTwo.SetValue(Panel.ZIndexProperty, 1);
            this.TbText1.Margin = new Thickness(0);
            this.TbText1.HorizontalAlignment = HorizontalAlignment.Center;
            this.TbText2.Margin = new Thickness(0, 0, 10, 0);
            this.TbText2.HorizontalAlignment = HorizontalAlignment.Right;
           
        }

        /// <summary>
        /// Mirror image of IsCheckedOne, with the roles of the two borders and texts swapped.
        /// </summary>
        public void IsCheckedTwo()
        {
            this.BdTwo.Width = 48;
            this.BdOne.Width = 70;
            this.BdTwo.Background= this.FindResource("sBrushCommon") as LinearGradientBrush;
            this.BdOne.Background =  ColorHelper.GetBrush("#999999");
            this.BdTwo.SetValue(Panel.ZIndexProperty, 2);
            this.BdOne.SetValue(Panel.ZIndexProperty, 1);
            this.TbText2.Margin = new Thickness(0);
            this.TbText2.HorizontalAlignment = HorizontalAlignment.Center;
            this.TbText1.Margin = new Thickness(10, 0, 0, 0);
            this.TbText1.HorizontalAlignment = HorizontalAlignment.Left;
          
        }

        /// <summary>
        /// Shared by both borders; sender tells which one was clicked.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == BdOne)
            {
                IsCheckedOne();
                this.CurrentCheckedItem = 1;
            }
            else if (sender == BdTwo)
            {
                IsCheckedTwo();
                this.CurrentCheckedItem = 2;
            }

            // Raised on every click, even when the clicked option was already selected, so
            // handlers cannot assume the choice changed.
            RoutedEventArgs newArgs = new RoutedEventArgs(uTextSwitch.IsCheckedEvent, this);

            this.RaiseEvent(newArgs);
        }
        /// <summary>
        /// Returns 0 before any click, otherwise 1 or 2.
        /// </summary>
        public int GetCurrentCheckedItem()
        {
            return this.CurrentCheckedItem;
        }

    }
}
