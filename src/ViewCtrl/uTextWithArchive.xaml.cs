/*
 * Displays one memo as a WPF user control with a title box, a content box, a time text and a row
 * of rounded tag chips. It switches between an editable mode and a read-only display mode
 * depending on whether MemoId is empty. Styling dependency properties (font, size, colour, row
 * spacing, time and tag visibility) push their values straight into the named child elements
 * through change callbacks. On Loaded the control decides which parts to show and builds the tag
 * chips, either from the memo's own Tags looked up in the shared CState.appData.listBingObsTag
 * dictionary or from every tag in that dictionary. Mouse and button input is turned into bubbling
 * routed events (GridEnter, TitleDelEvent, TitleChangeEvent) for a parent element to handle.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Utils;
using LorroRix.Module;
using Panuon.WPF.UI;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uTextWithArchive.xaml 的交互逻辑
    /// </summary>
    public partial class uTextWithArchive : UserControl,INotifyPropertyChanged
    {
        /// <summary>
        /// Tag chip buttons, kept in the same order as they were added to sp; each setTags overload
        /// clears and refills this list together with sp.Children so the two stay aligned.
        /// </summary>
        private List<Button> listCtr = new List<Button>();
        List<string> list;
        public MainWindow _mainWindow;
        /// <summary>
        /// Tag models looked up from Tags in display mode; emptied at the start of every Loaded
        /// pass before being refilled.
        /// </summary>
        List<ModelTag> tags = new List<ModelTag>();

        public uTextWithArchive()
        {
            // Brushes and tooltips are set after InitializeComponent because btnChange, btnDel and
            // essayElp only exist once the XAML tree is built; tooltips use dynamic resource keys
            // so they follow resource changes at run time.
            InitializeComponent();
            btnChange.Background = GlobalGdiResources.GetBrush("tipBack");
            ResourceUtils.SetDynamicResourceKey(btnChange, ToolTipProperty, "RestoreNoteTip");
            btnDel.Background = GlobalGdiResources.GetBrush("Ndel2");
            ResourceUtils.SetDynamicResourceKey(btnDel, ToolTipProperty, "ButtonDeleteEaasyTip");
            ResourceUtils.SetDynamicResourceKey(essayElp, ToolTipProperty, "CompleteMemoDragSortTip");
            // Zero margin is the display-mode default; Loaded replaces it with (-10, 3, 0, 5) when
            // the control opens in edit mode.
            SpEssay.Margin = new Thickness(0, 0, 0, 0);
        }
        #region 布局实现
        /// <summary>
        /// Raises GridEnter instead of acting on the hover here, so the hosting view decides what
        /// happens when the pointer enters.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            RoutedEventArgs events = new RoutedEventArgs(GridEnterEvent, this);
            this.RaiseEvent(events);
        }

        /// <summary>
        /// Hides both action buttons whenever the pointer leaves; nothing in this class makes them
        /// visible again, so that is left to whoever handles GridEnter.
        /// </summary>
        private void grid_MouseLeave(object sender, MouseEventArgs e)
        {
            btnChange.Visibility = Visibility.Hidden;
            btnDel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Handled on the tunnelling preview press, so the routed event fires as the button goes
        /// down rather than on the release that a default Click waits for.
        /// </summary>
        private void btnOperateHandle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Sender is compared by reference; any other element wired to this handler raises
            // nothing.
            if (sender == btnDel) 
            {
                RoutedEventArgs events = new RoutedEventArgs(TitleDelEvent, this);
                this.RaiseEvent(events);
                return;
            }
            if (sender == btnChange)
            {
                RoutedEventArgs events = new RoutedEventArgs(TitleChangeEvent, this);
                this.RaiseEvent(events);
                return;
            }
        }

        /// <summary>
        /// Runs on every load, so each step resets state rather than assuming a fresh instance; an
        /// empty MemoId means a new memo being written, and a non-empty one means an existing memo
        /// shown read-only.
        /// </summary>
        private void MyUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(MemoId)) 
            {
                tbFocus.Focus();
                // Edit mode pulls the content panel 10 to the left and adds small vertical gaps,
                // giving Thickness(-10, 3, 0, 5) in place of the zero margin set in the
                // constructor.
                SpEssay.Margin = new Thickness(-10, 3, 0, 5);
            }
            // WPF can raise Loaded more than once, for example when the control is added to the
            // tree again, so clearing stops tag models from piling up as duplicates.
            if (tags.Count > 0) 
            {
                tags.Clear();
            }
            var listTags = CState.appData.listBingObsTag;
            if (string.IsNullOrEmpty(EssayTime))
            {
                time.Visibility = Visibility.Collapsed;
            }
            else
            {
                time.Visibility = Visibility.Visible;
            }

            // An empty content box is collapsed only in display mode; in edit mode it stays
            // visible so there is somewhere to type. The title below follows the same rule.
            if (!string.IsNullOrEmpty(MemoId) && string.IsNullOrEmpty(EssayContent))
            {
                content.Visibility = Visibility.Collapsed;
            }
            else
            {
                content.Visibility = Visibility.Visible;
            }

            if (!string.IsNullOrEmpty(MemoId) && string.IsNullOrEmpty(EssayTitle))
            {
                title.Visibility = Visibility.Collapsed;
            }
            else
            {
                title.Visibility = Visibility.Visible;
            }
            // A null Tags is replaced with an empty list so the lookup loop below can run.
            if (Tags == null) 
            {
                Tags = new List<string>();
            }
            if (!string.IsNullOrEmpty(MemoId)) 
            {
                // Chip order follows Tags, and ids missing from the shared dictionary are skipped,
                // so Tags ["a", "x"] with only "a" known yields one chip.
                foreach (var st in Tags)
                {
                    if (listTags.ContainsKey(st))
                    {
                        var t = listTags[st];
                        tags.Add(t);
                    }
                }
                // Display mode shows only the memo's own tags.
                setTags(tags);
            }
            else 
            {
                // Edit mode lists every known tag as a chip with a hand cursor.
                setTags();
            }
            if (string.IsNullOrEmpty(MemoId))
            {
                // Background priority runs after the work queued at higher priorities in this load
                // pass; tbFocus receives focus first, and the title takes keyboard focus once this
                // queued action runs.
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    System.Windows.Input.Keyboard.Focus(title);
                }));
            }
        }

        /// <summary>
        /// Builds one chip per ModelTag, with Uid holding its 0-based position and Tag holding
        /// tag_id; the vertical margin copies EssayRowInterval so the chips match the current row
        /// spacing.
        /// </summary>
        private void setTags(List<ModelTag> modelTags) 
        {
            sp.Children.Clear();
            listCtr.Clear();
            int index = 0;
            foreach (var m in modelTags)
            {
                Button btn = new Button()
                {
                    Uid = index.ToString(),
                    Height = 24,
                    Padding = new Thickness(9, 3, 9, 3),
                    FontSize = 12,
                    Content = m.tag_name,
                    Tag = m.tag_id,
                    Margin = new Thickness(0, EssayRowInterval.Top, 12, EssayRowInterval.Bottom),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    BorderBrush = Brushes.Gray,
                    BorderThickness = new Thickness(1),
                    Foreground = Brushes.Gray
                };
                // A corner radius of 12 on a 24-high button makes both ends fully round.
                ButtonHelper.SetCornerRadius(btn, new CornerRadius(12));
                listCtr.Add(btn);
                this.sp.Children.Add(btn);
                index++;
            }
        }
        /// <summary>
        /// Same chip layout built from every entry in the shared tag dictionary, using the key as
        /// Tag and the entry's tag_name as text; the dictionary's enumeration order decides chip
        /// order.
        /// </summary>
        private void setTags()
        {
            sp.Children.Clear();
            listCtr.Clear();
            int index = 0;
            foreach (var m in CState.appData.listBingObsTag)
            {
                Button btn = new Button()
                {
                    Uid = index.ToString(),
                    Height = 24,
                    Padding = new Thickness(9, 3, 9, 3),
                    FontSize = 12,
                    Content = m.Value.tag_name,
                    Tag = m.Key,
                    Margin = new Thickness(0, EssayRowInterval.Top, 12, EssayRowInterval.Bottom),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    BorderBrush = Brushes.Gray,
                    BorderThickness = new Thickness(1),
                    Cursor = Cursors.Hand,
                    Foreground = Brushes.Gray
                };
                ButtonHelper.SetCornerRadius(btn, new CornerRadius(12));
                listCtr.Add(btn);
                this.sp.Children.Add(btn);
                index++;
            }
        }
        public int EssayFontSize
        {
            get { return (int)GetValue(EssayFontSizeProperty); }
            set { SetValue(EssayFontSizeProperty, value); }
        }
        public static readonly DependencyProperty EssayFontSizeProperty =
            DependencyProperty.Register("EssayFontSize", typeof(int), typeof(uTextWithArchive), new PropertyMetadata(EssayFontSizePropertyChangedCallback));
        /// <summary>
        /// Copies the new size onto title and content only; the time text keeps its own size.
        /// </summary>
        private static void EssayFontSizePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextWithArchive _this = sender as uTextWithArchive;
            if (_this != null)
            {
                int fontsize = (int)e.NewValue;
                _this.title.FontSize = fontsize;
                _this.content.FontSize = fontsize;
            }

        }
        private int _EssayFontSize=16;
        

        public Brush EssayFontColor
        {
            get { return (Brush)GetValue(EssayFontColorProperty); }
            set { SetValue(EssayFontColorProperty, value); }
        }

        public static readonly DependencyProperty EssayFontColorProperty =
            DependencyProperty.Register("EssayFontColor", typeof(Brush), typeof(uTextWithArchive), new PropertyMetadata(EssayFontColorPropertyChangedCallback));
        /// <summary>
        /// The new colour goes to title, content and time together.
        /// </summary>
        private static void EssayFontColorPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextWithArchive _this = sender as uTextWithArchive;
            if (_this != null)
            {
                Brush fontcolor = (Brush)e.NewValue;
                _this.title.Foreground = fontcolor;
                _this.content.Foreground = fontcolor;
                _this.time.Foreground = fontcolor;
            }

        }
        private Brush _EssayFontColor = Brushes.White;

        public FontFamily EssayFont
        {
            get { return (FontFamily)GetValue(EssayFontProperty); }
            set { SetValue(EssayFontProperty, value); }
        }

        public static readonly DependencyProperty EssayFontProperty =
            DependencyProperty.Register("EssayFont", typeof(FontFamily), typeof(uTextWithArchive), new PropertyMetadata(EssayFontPropertyChangedCallback));
        /// <summary>
        /// The new font family goes to title, content and time together.
        /// </summary>
        private static void EssayFontPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextWithArchive _this = sender as uTextWithArchive;
            if (_this != null)
            {
                FontFamily fontFamily = (FontFamily)e.NewValue;
                _this.title.FontFamily = fontFamily;
                _this.content.FontFamily = fontFamily;
                _this.time.FontFamily = fontFamily;
            }

        }
        private FontFamily _EssayFont = new FontFamily("Microsoft YaHei UI");

        public Thickness EssayRowInterval
        {
            get { return (Thickness)GetValue(EssayRowIntervalProperty); }
            set { SetValue(EssayRowIntervalProperty, value); }
        }

        // Using a DependencyProperty as the backing store for EssayRowInterval.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty EssayRowIntervalProperty =
            DependencyProperty.Register("EssayRowInterval", typeof(Thickness), typeof(uTextWithArchive), new PropertyMetadata(EssayRowIntervalPropertyChangedCallback));
        /// <summary>
        /// Applies the spacing to the ellipse, title, content, time and every chip already in sp;
        /// chips created later get it in setTags. Content is shifted 5 left and time 2 right, so
        /// Thickness(0, 4, 0, 6) gives content (-5, 4, 0, 6) and time (2, 4, 0, 6).
        /// </summary>
        private static void EssayRowIntervalPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextWithArchive _this = sender as uTextWithArchive;
            if (_this != null)
            {
                Thickness thickness = (Thickness)e.NewValue;
                _this.BdEllipse.Margin = thickness;
                _this.title.Margin = thickness;
                _this.content.Margin = new Thickness(-5, thickness.Top, 0, thickness.Bottom);
                _this.time.Margin = new Thickness(2, thickness.Top, 0, thickness.Bottom);
                if (_this.sp.Children.Count > 0) 
                {
                    // Each child is cast with as; the children placed in sp by this class are the
                    // buttons from setTags.
                    foreach (var btn  in _this.sp.Children) 
                    {
                        var btnEle = btn as Button;
                        btnEle.Margin = new Thickness(0, thickness.Top, 12, thickness.Bottom);
                    }
                }
            }

        }
        //---内容间距默认值
        private Thickness _EssayRowInterval = new Thickness(0, 0, 0, 0);

        /// <summary>
        /// The getter recomputes the brush from MemoId on every read and stores it, so a value
        /// passed to the setter is replaced on the next read; the setter still raises
        /// PropertyChanged so bindings read it again. Edit mode gets black at 0.4 opacity, display
        /// mode gets transparent.
        /// </summary>
        public SolidColorBrush GridBackground
        {
            get 
            {
                if (string.IsNullOrEmpty(MemoId))
                {
                    _GridBackground = new SolidColorBrush()
                    {
                        Color = Colors.Black,
                        Opacity = 0.4
                    };
                }
                else 
                {
                    _GridBackground = Brushes.Transparent;
                }
                return _GridBackground; 
            }
            set 
            { 
                _GridBackground = value;
                RaisePropertyChanged("GridBackground");
            }
        }
        //---编辑页背景色
        private SolidColorBrush _GridBackground = Brushes.Transparent;

        /// <summary>
        /// Same pattern as GridBackground: collapsed while MemoId is empty and visible otherwise,
        /// whatever was last set.
        /// </summary>
        public Visibility EllipseVisibility
        {
            get 
            {
                if (string.IsNullOrEmpty(MemoId))
                {
                    _EllipseVisibility = Visibility.Collapsed;
                }
                else 
                {
                    _EllipseVisibility = Visibility.Visible;
                }
                return _EllipseVisibility;
            }
            set 
            { 
                _EllipseVisibility = value;
                RaisePropertyChanged("EllipseVisibility");
            }
        }
        /// <summary>
        /// 备忘录设置发布日期是否显示
        /// </summary>
        public int EssayShowTime
        {
            // Zero shows GdTime; any other value collapses it (see the callback).
            get { return (int)GetValue(EssayShowTimeProperty); }
            set { SetValue(EssayShowTimeProperty, value); }
        }
        public static readonly DependencyProperty EssayShowTimeProperty =
            DependencyProperty.Register("EssayShowTime", typeof(int), typeof(uTextWithArchive), new PropertyMetadata(EssayShowTimePropertyChangedCallback));
        private static void EssayShowTimePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextWithArchive _this = sender as uTextWithArchive;
            if (_this != null)
            {
                // Convert.ToInt32 unboxes the new value; only exactly 0 shows the time grid, so
                // both 1 and -1 hide it.
                var vals = Convert.ToInt32(e.NewValue);
                if (vals == 0) 
                {
                    _this.GdTime.Visibility = Visibility.Visible;
                    return;
                }
                _this.GdTime.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 备忘录设置标签是否显示
        /// </summary>
        public int EssayShowTag
        {
            get { return (int)GetValue(EssayShowTagProperty); }
            set { SetValue(EssayShowTagProperty, value); }
        }
        public static readonly DependencyProperty EssayShowTagProperty =
            DependencyProperty.Register("EssayShowTag", typeof(int), typeof(uTextWithArchive), new PropertyMetadata(EssayShowTagPropertyChangedCallback));
        private static void EssayShowTagPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextWithArchive _this = sender as uTextWithArchive;
            if (_this != null)
            {
                // Same rule for GdTag: 0 shows the tag area, and any other value collapses it.
                var vals = Convert.ToInt32(e.NewValue);
                if (vals == 0)
                {
                    _this.GdTag.Visibility = Visibility.Visible;
                    return;
                }
                _this.GdTag.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Title, content and time have no change callbacks; they are read in Loaded to decide what
        /// is shown, so changing them after load does not run that visibility logic again.
        /// </summary>
        public string EssayTitle
        {
            get { return (string)GetValue(EssayTitleProperty); }
            set { SetValue(EssayTitleProperty, value); }
        }
        public static readonly DependencyProperty EssayTitleProperty =
            DependencyProperty.Register("EssayTitle", typeof(string), typeof(uTextWithArchive));

        public string EssayContent
        {
            get { return (string)GetValue(EssayContentProperty); }
            set { SetValue(EssayContentProperty, value); }
        }
        public static readonly DependencyProperty EssayContentProperty =
            DependencyProperty.Register("EssayContent", typeof(string), typeof(uTextWithArchive));
        public string EssayTime
        {
            get { return (string)GetValue(EssayTimeProperty); }
            set { SetValue(EssayTimeProperty, value); }

        }
        public static readonly DependencyProperty EssayTimeProperty =
            DependencyProperty.Register("EssayTime", typeof(string), typeof(uTextWithArchive));

        public string MemoId
        {
            get { return (string) GetValue(MemoIdProperty); }
            set { SetValue(MemoIdProperty, value); }
        }
        public static readonly DependencyProperty MemoIdProperty =
            DependencyProperty.Register("MemoId", typeof(string), typeof(uTextWithArchive), new PropertyMetadata(MemoIdPropertyChangedCallback));

        /// <summary>
        /// Switches the control between modes whenever MemoId changes: empty gives an editable view
        /// with a dark background and the ellipse hidden, while non-empty gives a read-only view
        /// with a transparent background and the ellipse shown.
        /// </summary>
        private static void MemoIdPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextWithArchive _this = sender as uTextWithArchive;
            if (_this != null) 
            {
                // Interpolating null yields an empty string, so a null MemoId is written back as
                // ""; the nested callback for "" then writes the same value, which raises no
                // further change, so this does not loop.
                string str = $"{e.NewValue}";
                _this.MemoId = str;
                if (string.IsNullOrEmpty(str)) 
                {
                    _this.GridBackground = new SolidColorBrush()
                    {
                        Color = Colors.Black,
                        Opacity = 0.4
                    };
                    _this.EllipseVisibility = Visibility.Collapsed;
                    _this.title.IsReadOnly = false;
                    _this.content.IsReadOnly = false;
                    return;
                }
                _this.GridBackground = Brushes.Transparent;
                _this.EllipseVisibility = Visibility.Visible;
                _this.title.IsReadOnly =true;
                _this.content.IsReadOnly = true;
            }
        }
        /// <summary>
        /// Tag ids for the memo; read only in Loaded, where a null value is replaced by an empty
        /// list.
        /// </summary>
        public List<string> Tags
        {
            get { return (List<string>)GetValue(TagsProperty); }
            set { SetValue(TagsProperty, value); }
        }
        public static readonly DependencyProperty TagsProperty =
            DependencyProperty.Register("Tags", typeof(List<string>), typeof(uTextWithArchive));

        public string EssayTimeStr
        {
            get { return (string)GetValue(EssayTimeStrProperty); }
            set { SetValue(EssayTimeStrProperty, value); }
        }
        public static readonly DependencyProperty EssayTimeStrProperty =
            DependencyProperty.Register("EssayTimeStr", typeof(string), typeof(uTextWithArchive));

        public bool EssayVisibleTime
        {
            get { return (bool)GetValue(EssayVisibleTimeProperty); }
            set { SetValue(EssayVisibleTimeProperty, value); }
        }
        public static readonly DependencyProperty EssayVisibleTimeProperty =
            DependencyProperty.Register("EssayVisibleTime", typeof(bool), typeof(uTextWithArchive));

        #region 路由事件
        /// <summary>
        /// Raised when btnDel is pressed; it bubbles, so an ancestor can handle it.
        /// </summary>
        public event RoutedEventHandler TitleDelEventEx
        {
            add { AddHandler(TitleDelEvent, value); }
            remove { RemoveHandler(TitleDelEvent, value); }
        }
        public static readonly RoutedEvent TitleDelEvent =
                         EventManager.RegisterRoutedEvent("TitleDelEvent", RoutingStrategy.Bubble,
                         typeof(RoutedPropertyChangedEventArgs<object>), typeof(uTextWithArchive));
        /// <summary>
        /// Raised when btnChange is pressed; it bubbles like the delete event.
        /// </summary>
        public event RoutedEventHandler TitleChangeEventEx
        {
            add { AddHandler(TitleChangeEvent, value); }
            remove { RemoveHandler(TitleChangeEvent, value); }
        }
        public static readonly RoutedEvent TitleChangeEvent =
                         EventManager.RegisterRoutedEvent("TitleChangeEvent", RoutingStrategy.Bubble,
                         typeof(RoutedPropertyChangedEventArgs<object>), typeof(uTextWithArchive));
        /// <summary>
        /// Raised when the pointer enters the grid.
        /// </summary>
        public event RoutedEventHandler GridEnter
        {
            add { AddHandler(GridEnterEvent, value); }
            remove { RemoveHandler(GridEnterEvent, value); }
        }
        public static readonly RoutedEvent GridEnterEvent =
                         EventManager.RegisterRoutedEvent("GridEnterEvent", RoutingStrategy.Bubble,
                         typeof(RoutedPropertyChangedEventArgs<object>), typeof(uTextWithArchive));
        #endregion

        #region 绑定属性

        private Visibility _EllipseVisibility;

        /// <summary>
        /// Change notification for GridBackground and EllipseVisibility, which are plain CLR
        /// properties rather than dependency properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            // Checks for subscribers first, because invoking a null delegate would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #endregion
    }
}
