/*
 * Renders one row of a plan list and turns clicks on its parts into bubbling routed events that a
 * parent list can handle. Dependency properties carry the row's data. Index and IsCreated have
 * change callbacks that update the border and the created label in code, while PlanTypeName and
 * PlanName have none here. The edit and delete buttons sit in a panel that shows only while the
 * pointer is over the row. The row does not edit or delete anything itself; it raises BtnEdit or
 * BtnDelete with itself as the source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uPlanListItem.xaml 的交互逻辑
    /// </summary>
    public partial class uPlanListItem : UserControl
    {
        public uPlanListItem()
        {
            InitializeComponent();
            // InitializeComponent must run first, because the named elements used below are only
            // assigned by it. Brushes and tooltips are looked up by key once, here at
            // construction.
            this.GdEditBtn.Background = GlobalGdiResources.GetBrush("NEdit");
            this.GdDeleteBtn.Background = GlobalGdiResources.GetBrush("Ndel2");
            this.GdEditBtn.ToolTip = ResourceUtils.GetResource("ButtonEditPlanTip");
            this.GdDeleteBtn.ToolTip = ResourceUtils.GetResource("ButtonDeletePlanTip");
        }

        /// <summary>
        /// Shows the button panel while the pointer is over the row. The leave handler collapses it
        /// again, so the hidden panel takes no layout space.
        /// </summary>
        private void uPlanListItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {

            this.SpBtn.Visibility = Visibility.Visible;
            e.Handled = true;
        }

        private void uPlanListItem_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.SpBtn.Visibility = Visibility.Collapsed;
            e.Handled = true;
        }

        /// <summary>
        /// Shared by the delete button, the edit button and the name text, and sender picks which
        /// event to raise. Clicking the name acts the same as the edit button, and any other sender
        /// raises nothing. Because it handles preview mouse-down, any mouse button triggers it, on
        /// press rather than release.
        /// </summary>
        private void btnOperateHandle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == this.GdDeleteBtn)
            {
                // The source is the row itself, not the inner button, so a handler higher in the
                // tree can get this uPlanListItem from the event source.
                RoutedEventArgs arg = new RoutedEventArgs(BtnDeleteEvent, this);
                this.RaiseEvent(arg);
            }
            else if (sender == this.GdEditBtn)
            {
                RoutedEventArgs arg = new RoutedEventArgs(BtnEditEvent, this);
                this.RaiseEvent(arg);
            }
            else if (sender == this.TbName)
            {
                RoutedEventArgs arg = new RoutedEventArgs(BtnEditEvent, this);
                this.RaiseEvent(arg);
            }
        }


        /// <summary>
        /// 是否显示分割线，最后一行为0，其它行为1
        /// </summary>
        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        public static readonly DependencyProperty IndexProperty =
            DependencyProperty.Register("Index", typeof(int), typeof(uPlanListItem), new PropertyMetadata(IndexPropertyChangedCallback));
        /// <summary>
        /// Runs only when Index changes. With the default of 0, a row whose Index is never set
        /// keeps the border given in markup. Example: Index = 1 gives lines of 1 at top and bottom,
        /// while any other value, such as 0 or 2, leaves only the bottom line.
        /// </summary>
        private static void IndexPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var info = sender as uPlanListItem;
            if (info != null)
            {
                if ((int)e.NewValue == 1)
                {
                    info.BdBoardItem.BorderThickness = new Thickness(0, 1, 0, 1);
                }
                else
                {
                    info.BdBoardItem.BorderThickness = new Thickness(0, 0, 0, 1);
                }
            }
        }

        #region 计划类型

        public string PlanTypeName
        {
            get { return (string)GetValue(PlanTypeNameProperty); }
            set { SetValue(PlanTypeNameProperty, value); }
        }

        public static readonly DependencyProperty PlanTypeNameProperty =
            DependencyProperty.Register("PlanTypeName", typeof(string), typeof(uPlanListItem), new PropertyMetadata(null));

        #endregion

        #region 计划名称

        public string PlanName
        {
            get { return (string)GetValue(PlanNameProperty); }
            set { SetValue(PlanNameProperty, value); }
        }

        public static readonly DependencyProperty PlanNameProperty =
            DependencyProperty.Register("PlanName", typeof(string), typeof(uPlanListItem), new PropertyMetadata(null));

        #endregion

        #region 是否已经创建

        public bool IsCreated
        {
            get { return (bool)GetValue(IsCreatedProperty); }
            set { SetValue(IsCreatedProperty, value); }
        }

        public static readonly DependencyProperty IsCreatedProperty =
            DependencyProperty.Register("IsCreated", typeof(bool), typeof(uPlanListItem), new PropertyMetadata(IsCreatedPropertyChangedCallback));
        /// <summary>
        /// True fills TbCreated with the localized created text, and false clears it. As with
        /// Index, this runs only on an actual change, so the default false never clears the text by
        /// itself.
        /// </summary>
        private static void IsCreatedPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var info = sender as uPlanListItem;
            if (info != null)
            {
                if ((bool)e.NewValue)
                {
                    info.TbCreated.Text = ResourceUtils.GetResource("StrCreatedText");
                }
                else
                {
                    info.TbCreated.Text = "";
                }
            }
        }

        #endregion

        #region 事件路由BtnDeleteEx、
        /// <summary>
        /// 删除操作
        /// </summary>
        public event RoutedEventHandler BtnDeleteEx
        {
            add { this.AddHandler(BtnDeleteEvent, value); }
            remove { this.RemoveHandler(BtnDeleteEvent, value); }
        }
        /// <summary>
        /// The bubbling strategy lets a list container subscribe once for all its rows instead of
        /// once per item.
        /// </summary>
        public static readonly RoutedEvent BtnDeleteEvent =
                      EventManager.RegisterRoutedEvent("BtnDelete", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uPlanListItem));
        /// <summary>
        /// 编辑操作
        /// </summary>
        public  event RoutedEventHandler BtnEditEx
        {
            add { this.AddHandler(BtnEditEvent, value); }
            remove { this.RemoveHandler(BtnEditEvent, value); }
        }
        public static readonly RoutedEvent BtnEditEvent =
                      EventManager.RegisterRoutedEvent("BtnEdit", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uPlanListItem));


        #endregion
    }
}
