/*
 * Three-tab switch bar in which one tab at a time is highlighted. InitData binds each tab label to
 * a resource key. DefaultCheck highlights a tab by index without notifying anyone. A mouse click
 * highlights the clicked tab and raises the bubbling TabChoose routed event, which carries the
 * chosen index. Highlighting gives the chosen border the orange brush for both outline and fill,
 * and resets the other two to a white outline on a transparent fill.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.EventArg;
using LorroRix.Utils;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uRepeatTab.xaml 的交互逻辑
    /// </summary>
    public partial class uRepeatTab : Border
    {
        //定义事件
        public static readonly RoutedEvent TabChooseEvent = EventManager.RegisterRoutedEvent("TabChooseEvent", RoutingStrategy.Bubble, typeof(System.EventHandler<CustomRoutedEventArgs>), typeof(uRepeatTab));

        //定义一个自定义事件
        public event RoutedEventHandler TabChoose
        {
            // Handlers are stored through the routed event system, so elements higher in the tree
            // can also listen as the event bubbles up.
            add { this.AddHandler(TabChooseEvent, value); }
            remove { this.RemoveHandler(TabChooseEvent, value); }
        }

        /// <summary>
        /// A single brush instance is shared by every highlighted border.
        /// </summary>
        private SolidColorBrush brushChecked = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
        public uRepeatTab()
        {
            InitializeComponent();
        }

        public void InitData(string tabName1, string tabName2, string tabName3)
        {
            // Each argument is passed to ResourceUtils.SetDynamicResourceKey as a resource key
            // rather than assigned as literal text.
            ResourceUtils.SetDynamicResourceKey(this.TbTab1, TextBlock.TextProperty, tabName1);
            ResourceUtils.SetDynamicResourceKey(this.TbTab2, TextBlock.TextProperty, tabName2);
            ResourceUtils.SetDynamicResourceKey(this.TbTab3, TextBlock.TextProperty, tabName3);
        }

        /// <summary>
        /// Index 0, 1 or 2 selects the first, second or third tab; any other value leaves the
        /// current styling untouched.
        /// </summary>
        public void DefaultCheck(int tabIndex)
        {
            switch (tabIndex)
            {
                case 0:
                    this.BdTab1.BorderBrush = brushChecked;
                    this.BdTab1.Background = brushChecked;
                    this.BdTab2.BorderBrush = Brushes.White;
                    this.BdTab2.Background = Brushes.Transparent;
                    this.BdTab3.BorderBrush = Brushes.White;
                    this.BdTab3.Background = Brushes.Transparent;
                    break;
                case 1:
                    this.BdTab2.BorderBrush = brushChecked;
                    this.BdTab2.Background = brushChecked;
                    this.BdTab1.BorderBrush = Brushes.White;
                    this.BdTab1.Background = Brushes.Transparent;
                    this.BdTab3.BorderBrush = Brushes.White;
                    this.BdTab3.Background = Brushes.Transparent;
                    break;
                case 2:
                    this.BdTab3.BorderBrush = brushChecked;
                    this.BdTab3.Background = brushChecked;
                    this.BdTab1.BorderBrush = Brushes.White;
                    this.BdTab1.Background = Brushes.Transparent;
                    this.BdTab2.BorderBrush = Brushes.White;
                    this.BdTab2.Background = Brushes.Transparent;
                    break;
            }
        }

        /// <summary>
        /// The sender decides which tab is highlighted; if it is none of the three borders, no
        /// styling changes and the index stays -1.
        /// </summary>
        public void BdTab_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int index = -1;
            if (sender == BdTab1)
            {
                this.BdTab1.BorderBrush = brushChecked;
                this.BdTab1.Background = brushChecked;
                this.BdTab2.BorderBrush = Brushes.White;
                this.BdTab2.Background = Brushes.Transparent;
                this.BdTab3.BorderBrush = Brushes.White;
                this.BdTab3.Background = Brushes.Transparent;
                index = 0;
            }
            else if (sender == BdTab2)
            {
                this.BdTab2.BorderBrush = brushChecked;
                this.BdTab2.Background = brushChecked;
                this.BdTab1.BorderBrush = Brushes.White;
                this.BdTab1.Background = Brushes.Transparent;
                this.BdTab3.BorderBrush = Brushes.White;
                this.BdTab3.Background = Brushes.Transparent;
                index = 1;
            }
            else if (sender == BdTab3)
            {
                this.BdTab3.BorderBrush = brushChecked;
                this.BdTab3.Background = brushChecked;
                this.BdTab1.BorderBrush = Brushes.White;
                this.BdTab1.Background = Brushes.Transparent;
                this.BdTab2.BorderBrush = Brushes.White;
                this.BdTab2.Background = Brushes.Transparent;
                index = 2;
            }

            //执行事件
            RepeatTabEventArgs args = new RepeatTabEventArgs(TabChooseEvent, this);
            // The index uses the same zero-based numbering as DefaultCheck, and the event is
            // raised even when it is -1.
            args.tabIndex = index;
            this.RaiseEvent(args);
        }
    }
}
