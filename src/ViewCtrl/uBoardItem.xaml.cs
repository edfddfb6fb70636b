/*
 * Displays one board row with an icon, a name and an edit button. SetInfo stores the board id and
 * shows the board's name. Pressing the edit button raises the bubbling BorderEdit routed event
 * with this item as source, so an ancestor can read BoardId from the sender to know which board to
 * edit.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lierda.WPFHelper;
using LorroRix.Common;
using LorroRix.Module;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uBoardItem.xaml 的交互逻辑
    /// </summary>
    public partial class uBoardItem : UserControl
    {
        public uBoardItem()
        {
            InitializeComponent();

            boardIcon.Background = GlobalGdiResources.GetBrush("NBoard");
            boardEdit.Background = GlobalGdiResources.GetBrush("NEdit");
        }

        private string _BoardId;

        public string BoardId
        {
            get
            {
                return _BoardId;

            }
            set
            {
                _BoardId = value;
            }
        }

        /// <summary>
        /// Must be called after construction to give the item its id and label; until then BoardId
        /// is null.
        /// </summary>
        public void SetInfo(string id,string name)
        {
            this.BoardId = id;
            this.boardName.Text = name;
        }

        /// <summary>
        /// 冒泡事件
        /// </summary>
        public event RoutedEventHandler BorderEdit
        {
            add
            {
                this.AddHandler(BorderEditEvent, value);
            }
            remove
            {
                this.RemoveHandler(BorderEditEvent, value);
            }
        }

        public static readonly RoutedEvent BorderEditEvent = EventManager.RegisterRoutedEvent("BorderEditEvent",
                    RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));


        /// <summary>
        /// 编辑按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BoardEdit_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Raised in the preview (tunneling) phase of the mouse press, and the mouse event
            // itself is not marked handled.
            var rea = new RoutedEventArgs(BorderEditEvent, this);
            this.RaiseEvent(rea);
        }
    }
}
