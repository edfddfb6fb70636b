/*
 * A board list row that shows a board's name and total, reveals its edit and delete buttons only
 * while the pointer is over it, and reports clicks as bubbling routed events so a parent list can
 * handle them. The Index, BoardName and BoardTotal dependency properties push new values into
 * named XAML elements from their change callbacks, so the row updates whether values come from
 * code or bindings. A press on the delete button raises BtnDelete, and a press on the edit button
 * or the name raises BtnEdit, each with the row as source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorroRix.Module;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uBoardListItem.xaml 的交互逻辑
    /// </summary>
    public partial class uBoardListItem : UserControl
    {
        /// <summary>
        /// None of the three properties declares a default, so Index starts at 0 and the strings at
        /// null. The callbacks run only on a real change, so the XAML elements keep their design
        /// values until something is assigned.
        /// </summary>
        public static readonly DependencyProperty IndexProperty =
            DependencyProperty.Register("Index", typeof(int), typeof(uBoardListItem), new PropertyMetadata(IndexPropertyChangedCallback));
        public static readonly DependencyProperty BoardNameProperty =
        DependencyProperty.Register("BoardName", typeof(string), typeof(uBoardListItem), new PropertyMetadata(BoardNamePropertyChangedCallback));
        public static readonly DependencyProperty BoardTotalProperty =
        DependencyProperty.Register("BoardTotal", typeof(string), typeof(uBoardListItem), new PropertyMetadata(BoardTotalPropertyChangedCallback));
        public uBoardListItem()
        {
            InitializeComponent();

            // Icons and tooltips are looked up by key once, at construction, and nothing later
            // changes them.
            GdIcon.Background = GlobalGdiResources.GetBrush("icon_board");
            GdEditBtn.Background = GlobalGdiResources.GetBrush("NEdit");
            GdDeleteBtn.Background = GlobalGdiResources.GetBrush("Ndel2");

            GdEditBtn.ToolTip = Utils.ResourceUtils.GetResource("ButtonEditBoardTip");
            GdDeleteBtn.ToolTip = Utils.ResourceUtils.GetResource("ButtonDeleteBoardTip");
        }
        /// <summary>
        /// Shows the button strip on hover. The leave handler collapses it again, so the strip
        /// takes no layout space while the pointer is elsewhere.
        /// </summary>
        private void uBoardListItem_MouseEnter(object sender, MouseEventArgs e)
        {
            SpBtn.Visibility = Visibility.Visible;
            e.Handled = true;
        }
        private void uBoardListItem_MouseLeave(object sender, MouseEventArgs e)
        {
            SpBtn.Visibility = Visibility.Collapsed;
            e.Handled = true;
        }

        /// <summary>
        /// Runs on the tunnelling preview pass and compares the sender by reference to tell which
        /// element was pressed. A press on the name text counts the same as the edit button, and
        /// any other sender raises nothing. The event is not marked handled, so the press still
        /// reaches the pressed element.
        /// </summary>
        private void btnOperateHandle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == GdDeleteBtn)
            {
                var newArg = new RoutedEventArgs(BtnDeleteEvent, this);
                RaiseEvent(newArg);
            }
            else if (sender == GdEditBtn)
            {
                var newArg = new RoutedEventArgs(BtnEditEvent, this);
                RaiseEvent(newArg);
            }
            else if (sender == TbName)
            {
                var newArg = new RoutedEventArgs(BtnEditEvent, this);
                RaiseEvent(newArg);
            }
        }


        public int Index
        {
            set
            {
                SetValue(IndexProperty, value);
            }
            get
            {
                return (int)GetValue(IndexProperty);
            }
        }
        private static void IndexPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var us = sender as uBoardListItem;
            if (us != null)
            {
                // Only a row whose Index is 1 draws a top line as well as a bottom one, and every
                // other row draws just its bottom line, so stacked rows share one separator. For
                // example, Index 1 gets thickness (0,1,0,1) and Index 2 gets (0,0,0,1).
                if ((int)e.NewValue == 1)
                {
                    us.BdBoardItem.BorderThickness = new Thickness(0, 1, 0, 1);
                }
                else
                {
                    us.BdBoardItem.BorderThickness = new Thickness(0, 0, 0, 1);
                }
            }
        }


        public string BoardName
        {
            set
            {
                SetValue(BoardNameProperty, value);
            }
            get
            {
                return (string)GetValue(BoardNameProperty);
            }
        }
        private static void BoardNamePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var us = sender as uBoardListItem;
            if (us != null)
            {
                us.TbName.Text = (string)e.NewValue;
            }
        }

        public string BoardTotal
        {
            set
            {
                SetValue(BoardTotalProperty, value);
            }
            get
            {
                return (string)GetValue(BoardTotalProperty);
            }
        }
        private static void BoardTotalPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var us = sender as uBoardListItem;
            if (us != null)
            {
                us.TbTotal.Text = (string)e.NewValue;
            }
        }


        //删除事件
        public static readonly RoutedEvent BtnDeleteEvent =
            EventManager.RegisterRoutedEvent("BtnDelete", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uBoardListItem));
        public event RoutedEventHandler BtnDeleteEx
        {
            add
            {
                this.AddHandler(BtnDeleteEvent, value);
            }
            remove
            {
                this.RemoveHandler(BtnDeleteEvent, value);
            }
        }

        //编辑事件
        public static readonly RoutedEvent BtnEditEvent =
            EventManager.RegisterRoutedEvent("BtnEdit", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uBoardListItem));
        public event RoutedEventHandler BtnEditEx
        {
            add
            {
                this.AddHandler(BtnEditEvent, value);
            }
            remove
            {
                this.RemoveHandler(BtnEditEvent, value);
            }
        }
    }
}
