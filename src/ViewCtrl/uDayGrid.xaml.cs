/*
 * A day cell for a calendar grid. It holds a date, its day and lunar-day text, and the tasks shown
 * in listTask, and it works out the day text's colour and weight from IsBefore and today's date.
 * Mouse handlers on a task's text climb the visual tree to its ListBoxItem, read the ModelDayGrid
 * there, and open a WinCalendarTips window at the cursor, converted from physical pixels to WPF
 * units. Hover opens winTips, a left click opens winFloat, and a right click closes the hover tip
 * and opens winCalendarControl. Each window field is set back to null when its window closes, so
 * the next event builds a new window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using LorroRix.Model;
using LorroRix.View;
using LorroRix.Helper;
using System.Windows.Interop;
using LorroRix.Module;

namespace LorroRix.ViewCtrl
{
    public partial class uDayGrid : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Hover tip window: it is created on mouse enter, then closed and cleared on mouse leave
        /// or on a right click.
        /// </summary>
        private WinCalendarTips winTips;
        // The float window and the click window are both the item window WinCalendarTips.
        private WinCalendarTips winFloat;
        /// <summary>
        /// Window opened by a right click; it stays referenced until its Closed event clears the
        /// field.
        /// </summary>
        private WinCalendarTips winCalendarControl;
        public uDayGrid()
        {
            InitializeComponent();
        }
        //按钮是否可用
        private bool _Lock = false;
        /// <summary>
        /// Only the left-click and right-click handlers check this, so hover tips still open while
        /// it is true.
        /// </summary>
        public bool Lock
        {
            get { return _Lock; }
            set { _Lock = value; }
        }
        //日期
        private DateTime _Date;
        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; }
        }
        //是几号
        private string _Day;
        public string Day
        {
            get { return _Day; }
            set { _Day = value; }
        }
        //农历号
        private string _LunnarDay;
        public string LunnarDay
        {
            get { return _LunnarDay; }
            set { _LunnarDay = value; }
        }
        //是否是之前的日期
        private bool _IsBefore = false;
        /// <summary>
        /// Read by FontBrush, where it is checked before the today test.
        /// </summary>
        public bool IsBefore
        {
            get { return _IsBefore; }
            set { _IsBefore = value; }
        }
        //日文本颜色
        public SolidColorBrush FontBrush
        {
            // IsBefore is tested first, so a cell marked before is grey #999999 even on today's
            // date. Otherwise today is #FF9900 and any other day is white. Each read builds a new
            // brush.
            get
            {
                if (IsBefore)
                {
                    return (SolidColorBrush)new BrushConverter().ConvertFrom("#999999");
                }
                else
                {
                    if (_Date.Date == DateTime.Now.Date)
                    {
                        return (SolidColorBrush)new BrushConverter().ConvertFrom("#FF9900");
                    }
                    else
                        return Brushes.White;
                }
            }
        }
        //日文本是否是粗体
        public FontWeight uDayFontWeight {
            // Compares only the date part with the local clock, so just the cell for today gets
            // Heavy and every other cell gets Thin.
            get {
                if (_Date.Date == DateTime.Now.Date)
                {
                    return FontWeights.Heavy;
                }
                else
                {
                    return FontWeights.Thin;
                }
            }
        }
        public double GridWidth
        {
            get {
                // ActualWidth is zero until layout has run, and no change notification is raised
                // for this property.
                return this.ActualWidth;
            }
        }
        //任务
        private List<ModelDayGrid> _DayTaskList;
        public List<ModelDayGrid> DayTaskList {
            get { return _DayTaskList; }
            set { _DayTaskList = value; }
        }
        /// <summary>
        /// Clearing ItemsSource before setting it again makes the ListBox rebuild its items, even
        /// when DayTaskList is the same List instance changed in place, since a List raises no
        /// change events.
        /// </summary>
        public void RefreshDayTask()
        {
            listTask.ItemsSource = null;
            listTask.ItemsSource = DayTaskList;
        }
        /// <summary>
        /// Left click on a task: opens or reuses winFloat below the cursor with 340 width, unless
        /// Lock is set.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Lock)
                return;
            ListBoxItem item = null;
            try
            {
                // Walks from the clicked element up to the root. Any ListBoxItem on the way whose
                // content is a ModelDayGrid with a non-null Model opens the window.
                for (DependencyObject obj = sender as DependencyObject; obj != null; obj = VisualTreeHelper.GetParent(obj))
                {
                    item = obj as ListBoxItem;
                    if (item != null)
                    {
                        ModelDayGrid m = item.Content as ModelDayGrid;
                        if (m != null && m.Model != null)
                        {
                            // An open float window is reused, because the Closed handler below
                            // sets the field to null only once it closes.
                            if (winFloat == null)
                            {
                                winFloat = new WinCalendarTips();
                                // The first float window is shown off-screen at -1000,-1000 so it
                                // exists before the lines below place it at the cursor.
                                winFloat.Left = -1000;
                                winFloat.Top = -1000;
                                winFloat.Show();
                                winFloat.Topmost = true;
                            }
                            winFloat.Closed += (object o1, EventArgs e1) =>
                            {
                                winFloat = null;
                            };
                            POINT point;
                            User32Helper.GetCursorPos(out point);
                            // GetCursorPos gives physical pixels, while WPF Left and Top use
                            // 1/96-inch units, so the main window's DPI over 96 gives the divisor.
                            // At 144 DPI the scale is 1.5, and cursor X 1500 becomes Left 1000.
                            System.Drawing.Graphics T = System.Drawing.Graphics.FromHwnd(new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle);
                            float scaleX = T.DpiX / 96;
                            float scaleY = T.DpiY / 96;
                            winFloat.Left = point.X / scaleX;
                            // The window is placed 5 units below the cursor point.
                            winFloat.Top = point.Y / scaleY + 5;
                            winFloat.Width = 340;
                            winFloat.Show(m.Model);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("MouseEnterHandle", ex);
            }
        }
        /// <summary>
        /// Hover over a task: places winTips at the cursor with no offset and raises it. Lock is
        /// not checked here.
        /// </summary>
        public void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            ListBoxItem item = null;
            try
            {
                for (DependencyObject obj = sender as DependencyObject; obj != null; obj = VisualTreeHelper.GetParent(obj))
                {
                    item = obj as ListBoxItem;
                    if (item != null)
                    {
                        ModelDayGrid m = item.Content as ModelDayGrid;
                        if (m != null && m.Model != null)
                        {
                            if (winTips == null)
                            {
                                // Created but not shown yet; Show(m.Model) below makes it visible.
                                winTips = new WinCalendarTips();
                                
                            }
                            POINT point;
                            User32Helper.GetCursorPos(out point);
                            System.Drawing.Graphics T = System.Drawing.Graphics.FromHwnd(new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle);
                            float scaleX = T.DpiX / 96;
                            float scaleY = T.DpiY / 96;
                            winTips.Top = point.Y / scaleY;
                            winTips.Left = point.X / scaleX;
                            winTips.Closed += (object o1, EventArgs e1) =>
                            {
                                winTips = null;
                            };
                            // If the tip is already visible it is only moved, and Show is not
                            // called again, so it keeps the model it was first shown with.
                            if (winTips.IsVisible == false)
                            {
                                winTips.Show(m.Model);
                            }
                            // Activate brings the tip to the front on every mouse enter, whether
                            // it was just shown or was already open.
                            winTips.Activate();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("MouseEnterHandle", ex);
            }
        }
        /// <summary>
        /// Closes only the hover tip, and only when it is visible; the float and right-click
        /// windows stay open.
        /// </summary>
        private void TextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            if (winTips != null && winTips.IsVisible == true)
            {
                winTips.Close();
                winTips = null;
            }
        }
        /// <summary>
        /// Right click on a task: closes any visible hover tip, then opens or moves
        /// winCalendarControl at the cursor, unless Lock is set.
        /// </summary>
        private void TextBlock_MouseRigthButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Lock)
                return;
            ListBoxItem item = null;
            try
            {
                for (DependencyObject obj = sender as DependencyObject; obj != null; obj = VisualTreeHelper.GetParent(obj))
                {
                    item = obj as ListBoxItem;
                    if (item != null)
                    {
                        ModelDayGrid m = item.Content as ModelDayGrid;
                        if (m != null && m.Model != null)
                        {
                            // Closing the hover tip first keeps it from covering the window opened
                            // by this right click.
                            if (winTips != null && winTips.IsVisible == true)
                            {
                                winTips.Close();
                                winTips = null;
                            }
                            if (winCalendarControl == null)
                            {
                                winCalendarControl = new WinCalendarTips();
                                
                            }
                            POINT point;
                            User32Helper.GetCursorPos(out point);
                            System.Drawing.Graphics T = System.Drawing.Graphics.FromHwnd(new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle);
                            float scaleX = T.DpiX / 96;
                            float scaleY = T.DpiY / 96;
                            winCalendarControl.Top = point.Y / scaleY;
                            winCalendarControl.Left= point.X / scaleX;
                            winCalendarControl.Closed += (object o1, EventArgs e1) =>
                            {
                                winCalendarControl = null;
                            };
                            // As with the hover tip, a window that is already visible is
                            // repositioned but not shown again.
                            if (winCalendarControl.IsVisible == false)
                            {
                                winCalendarControl.Show(m.Model);
                            }
                            winCalendarControl.Activate();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // All three handlers log their exceptions under the same tag.
                WriteLog.Write("MouseEnterHandle", ex);
            }
        }
        /// <summary>  
        /// 绑定属性通知  
        /// </summary>  
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised only when called from outside: none of the setters in this class call it, so
        /// bound values refresh only when a caller passes the property name.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
