/*
 * Shows one sync entry with a logo, a title, a comment and an add element, TbAdd. A left-button
 * press handled by Btn_PreviewMouseLeftButtonDown is forwarded as the bubbling BtnEvent, but only
 * while IsCanClick is true. InitData resets TbAdd to NAddCalendar, and setting IsCanClick to false
 * swaps it to NAddCalendarEx. Calling InitData after disabling therefore brings back the normal
 * brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Module;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uSyncItem.xaml 的交互逻辑
    /// </summary>
    public partial class uSyncItem : Border
    {

        #region Click

        /// <summary>
        /// 用于向外部传递按钮的事件
        /// </summary>
        public static readonly RoutedEvent BtnEvent = EventManager.RegisterRoutedEvent("BtnEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));

        /// <summary>
        /// Defaults to false, so a new item raises no BtnEvent until it is enabled.
        /// </summary>
        private bool _IsCanClick;

        /// <summary>
        /// 是否可以添加
        /// </summary>
        public bool IsCanClick
        {
            get { return _IsCanClick; }
            // Setting true only changes the cursor and leaves TbAdd's background alone.
            // Re-enabling after false keeps NAddCalendarEx until InitData runs again.
            set
            {
                _IsCanClick = value;
                if (value)
                {
                    TbAdd.Cursor = Cursors.Hand;
                }
                else
                {
                    TbAdd.Cursor = Cursors.Arrow;
                    TbAdd.Background = GlobalGdiResources.GetBrush("NAddCalendarEx");
                }
            }
        }

        /// <summary>
        /// 对外提供事件
        /// </summary>
        public event RoutedEventHandler BtnProcess
        {
            // Handlers go on this element's BtnEvent; because the event bubbles, ancestors can
            // also listen for it.
            add { this.AddHandler(BtnEvent, value); }
            remove { this.RemoveHandler(BtnEvent, value); }
        }

        private void Btn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender and the mouse arguments are ignored. The raised event's source is this
            // item, so handlers can tell which entry was pressed.
            if (this.IsCanClick)
            {
                RoutedEventArgs newArgs = new RoutedEventArgs(uSyncItem.BtnEvent, this);
                this.RaiseEvent(newArgs);
            }
        }

        #endregion

        #region 构造
        /// <summary>
        /// 构造
        /// </summary>
        public uSyncItem()
        {
            InitializeComponent();
        }
        #endregion

        #region 设置信息
        /// <summary>
        /// 设置信息
        /// </summary>
        /// <param name="logo"></param>
        /// <param name="title"></param>
        /// <param name="comment"></param>
        public void InitData(Brush logo,string title,string comment)
        {
            TbLogo.Background = logo;
            TbTitle.Text = title;
            TbComment.Text = comment; 
            TbAdd.Background = GlobalGdiResources.GetBrush("NAddCalendar");
        }

        #endregion

    }
}
