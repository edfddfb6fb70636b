/*
 * Renders one note entry as a title, a content box, a time line and a row of rounded tag buttons,
 * and styles those child elements from dependency properties. Each style property's change
 * callback copies its new value straight onto the named child elements. MemoId switches between
 * two modes. An empty id gives an editable entry with a translucent black background, hidden
 * ellipse and keyboard focus on the title. A non-empty id gives a read-only entry. On Loaded the
 * control sets element visibilities and rebuilds the tag buttons in sp, while the delete and
 * change buttons and mouse entry raise bubbling routed events for the host.
 */
using Lierda.WPFHelper;
using Newtonsoft.Json;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Panuon.WPF.UI;
using LorroRix.Utils;
using System.Linq;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Module;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uTextWithTitleEx.xaml 的交互逻辑
    /// </summary>
    public partial class uTextWithTitleEx : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// When not null, any tag id it contains makes setTags(List&lt;ModelTag&gt;) fill that
        /// tag's button and border in orange.
        /// </summary>
        List<string> list;
        /// <summary>
        /// Holds the buttons made by the latest setTags call, in the same order as sp's children;
        /// both overloads clear it before refilling.
        /// </summary>
        private List<Button> listCtr = new List<Button>();

        /// <summary>
        /// ModelTag objects resolved from Tags during Loaded; cleared at the start of each load so
        /// a repeated Loaded event does not append the same tags twice.
        /// </summary>
        List<ModelTag> tags = new List<ModelTag>();

        #region 新属性：随便note page，都不会随note page主题而改变。

        private int _EssayFontSize = 16;

        public int EssayFontSize
        {
            get { return (int)GetValue(EssayFontSizeProperty); }
            set { SetValue(EssayFontSizeProperty, value); }
        }

        /// <summary>
        /// Registered without a default, so the value starts at 0; the callback only runs on a
        /// change, so title and content keep their XAML font size until this is set.
        /// </summary>
        public static readonly DependencyProperty EssayFontSizeProperty =
            DependencyProperty.Register("EssayFontSize", typeof(int), typeof(uTextWithTitleEx),
                new PropertyMetadata(EssayFontSizePropertyChangedCallback));

        private static void EssayFontSizePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is uTextWithTitleEx essay)
            {
                var FontSize = (int)e.NewValue;

                essay.title.FontSize = FontSize;
                essay.content.FontSize = FontSize;
            }
        }

        private Brush _EssayFontColor = Brushes.White;

        public Brush EssayFontColor
        {
            get { return (Brush)GetValue(EssayFontColorProperty); }
            set { SetValue(EssayFontColorProperty, value); }
        }

        /// <summary>
        /// A new brush is applied to TbTime, title, content and time, but not to the tag buttons,
        /// which keep their white foreground.
        /// </summary>
        public static readonly DependencyProperty EssayFontColorProperty =
            DependencyProperty.Register("EssayFontColor", typeof(Brush), typeof(uTextWithTitleEx),
                new PropertyMetadata(EssayFontColorPropertyChangedCallback));
        private static void EssayFontColorPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is uTextWithTitleEx essay)
            {
                var FontColor = (Brush)e.NewValue;

                essay.TbTime.Foreground = FontColor;
                essay.title.Foreground = FontColor;
                essay.content.Foreground = FontColor;
                essay.time.Foreground = FontColor;
            }
        }
        private FontFamily _EssayFont = new System.Windows.Media.FontFamily("Microsoft YaHei UI");

        public FontFamily EssayFont
        {
            get { return (FontFamily)GetValue(EssayFontProperty); }
            set { SetValue(EssayFontProperty, value); }
        }

        /// <summary>
        /// The same font family is pushed to all four text elements whenever the value changes.
        /// </summary>
        public static readonly DependencyProperty EssayFontProperty =
            DependencyProperty.Register("EssayFont", typeof(FontFamily), typeof(uTextWithTitleEx),
                new PropertyMetadata(EssayFontPropertyChangedCallback));

        private static void EssayFontPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is uTextWithTitleEx essay)
            {
                FontFamily font = (FontFamily)e.NewValue;
                essay.TbTime.FontFamily = font;
                essay.title.FontFamily = font;
                essay.content.FontFamily = font;
                essay.time.FontFamily = font;
            }
        }

        private Thickness _EssayRowInterval = new Thickness(0, 0, 0, 0);

        public Thickness EssayRowInterval
        {
            get { return (Thickness)GetValue(EssayRowIntervalProperty); }
            set { SetValue(EssayRowIntervalProperty, value); }
        }

        /// <summary>
        /// Only Top and Bottom carry through to content, time and tag buttons; their left and right
        /// margins are fixed by the callback.
        /// </summary>
        public static readonly DependencyProperty EssayRowIntervalProperty =
            DependencyProperty.Register("EssayRowInterval", typeof(Thickness), typeof(uTextWithTitleEx),
                new PropertyMetadata(EssayRowIntervalPropertyChangedCallback));

        private static void EssayRowIntervalPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is uTextWithTitleEx essay)
            {
                Thickness thickness = (Thickness)e.NewValue;
                essay.TbTime.Padding = thickness;
                essay.BdEllipse.Margin = thickness;
                essay.title.Margin = thickness;
                // Worked example: Thickness(0,4,0,6) gives content (-5,4,0,6), time (2,4,0,6) and
                // every existing tag button (0,4,12,6), while TbTime padding, BdEllipse and title
                // get (0,4,0,6) as is.
                essay.content.Margin = new Thickness(-5, thickness.Top, 0, thickness.Bottom);
                essay.time.Margin = new Thickness(2, thickness.Top, 0, thickness.Bottom);

                // Updates buttons that already exist; buttons made later by setTags read
                // EssayRowInterval themselves, so both paths end with the same margin.
                if (essay.sp.Children.Count > 0)
                {
                    foreach (var item in essay.sp.Children)
                    {
                        // The cast relies on sp holding only Buttons, which is true while setTags
                        // is what fills it.
                        Button btn = (Button)item;
                        btn.Margin = new Thickness(0, thickness.Top, 12, thickness.Bottom);
                    }
                }
            }
        }

        #endregion



        /// <summary>
        /// The getter works the brush out from MemoId on every read: an empty id yields a new black
        /// brush at opacity 0.4, any other id yields Transparent; the setter's main effect is the
        /// change notification for bindings.
        /// </summary>
        public SolidColorBrush GridBackground
        {
            get
            {
                //避免与笔记风格混淆，改用纯黑透明背景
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

        private SolidColorBrush _GridBackground = Brushes.Transparent;


        private Visibility _EllipseVisibility;
        /// <summary>
        /// Like GridBackground, the getter returns Collapsed for an empty MemoId and Visible
        /// otherwise, and the setter raises the notification.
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
        /// A value of 0 shows GdTime and any other value collapses it, so 1 hides the time row.
        /// </summary>
        public int EssayShowTime
        {
            get { return (int)GetValue(EssayShowTimeProperty); }
            set { SetValue(EssayShowTimeProperty, value); }
        }

        public static readonly DependencyProperty EssayShowTimeProperty =
            DependencyProperty.Register("EssayShowTime", typeof(int), typeof(uTextWithTitleEx),
                new PropertyMetadata(EssayShowTimePropertyChangedCallback));

        private static void EssayShowTimePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is uTextWithTitleEx essay)
            {
                // Convert.ToInt32 unboxes the new int; the same 0-means-visible rule is used for
                // EssayShowTag.
                if (Convert.ToInt32(e.NewValue) == 0)
                {
                    essay.GdTime.Visibility = Visibility.Visible;
                }
                else
                {
                    essay.GdTime.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// A value of 0 shows GdTag and any other value collapses it.
        /// </summary>
        public int EssayShowTag
        {
            get { return (int)GetValue(EssayShowTagProperty); }
            set { SetValue(EssayShowTagProperty, value); }
        }

        public static readonly DependencyProperty EssayShowTagProperty =
            DependencyProperty.Register("EssayShowTag", typeof(int), typeof(uTextWithTitleEx),
                new PropertyMetadata(EssayShowTagPropertyChangedCallback));

        private static void EssayShowTagPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is uTextWithTitleEx essay)
            {
                if (Convert.ToInt32(e.NewValue) == 0)
                {
                    essay.GdTag.Visibility = Visibility.Visible;
                }
                else
                {
                    essay.GdTag.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Has no change callback; in this code it is read only in MyUserControl_Loaded to decide
        /// whether the title stays visible.
        /// </summary>
        public string EssayTitle
        {
            get { return (string)GetValue(EssayTitleProperty); }
            set { SetValue(EssayTitleProperty, value); }
        }
        public static readonly DependencyProperty EssayTitleProperty =
            DependencyProperty.Register("EssayTitle", typeof(string), typeof(uTextWithTitleEx));


        public string EssayContent
        {
            get { return (string)GetValue(EssayContentProperty); }
            set { SetValue(EssayContentProperty, value); }
        }
        public static readonly DependencyProperty EssayContentProperty =
            DependencyProperty.Register("EssayContent", typeof(string), typeof(uTextWithTitleEx));


        /// <summary>
        /// The getter passes the stored string through TimeZoneUtils.ConversionTimeZoneByStr on
        /// every read, while the setter stores the raw string, so a read can differ from what was
        /// written.
        /// </summary>
        public string EssayTime
        {
            get { return TimeZoneUtils.ConversionTimeZoneByStr((string)GetValue(EssayTimeProperty)); }
            set { SetValue(EssayTimeProperty, value); }
        }
        public static readonly DependencyProperty EssayTimeProperty =
            DependencyProperty.Register("EssayTime", typeof(string), typeof(uTextWithTitleEx));



        public string MemoId
        {
            get { return (string)GetValue(MemoIdProperty); }
            set { SetValue(MemoIdProperty, value); }
        }

        /// <summary>
        /// An empty MemoId means editable mode and a non-empty one means read-only; GridBackground,
        /// EllipseVisibility, Loaded and the callback below all branch on it.
        /// </summary>
        public static readonly DependencyProperty MemoIdProperty =
            DependencyProperty.Register("MemoId", typeof(string), typeof(uTextWithTitleEx),
                new PropertyMetadata(MemoIdPropertyChangedCallback));


        private static void MemoIdPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is uTextWithTitleEx essay)
            {
                // Interpolation turns null into an empty string, so one IsNullOrEmpty check covers
                // both. Writing it back stores "" when the new value was null, which re-enters
                // this callback once with the same branch result.
                var MemoId = $"{e.NewValue}";
                essay.MemoId = MemoId;

                // Editable mode: translucent black background, ellipse collapsed, title and
                // content open for typing.
                if (string.IsNullOrEmpty(MemoId))
                {
                    essay.GridBackground = new SolidColorBrush()
                    {
                        Color = Colors.Black,
                        Opacity = 0.4
                    };

                    essay.EllipseVisibility = Visibility.Collapsed;

                    essay.title.IsReadOnly = false;
                    essay.content.IsReadOnly = false;
                }
                else
                {
                    // Read-only mode: transparent background, ellipse shown, and both text boxes
                    // locked.
                    essay.GridBackground = Brushes.Transparent;
                    essay.EllipseVisibility = Visibility.Visible;

                    essay.title.IsReadOnly = true;
                    essay.content.IsReadOnly = true;
                }
            }
        }

        /// <summary>
        /// Tag ids to look up in CState.appData.listBingObsTag on Loaded; with no default in the
        /// metadata it starts null, and Loaded replaces null with an empty list.
        /// </summary>
        public List<string> Tags
        {
            get { return (List<string>)GetValue(TagsProperty); }
            set { SetValue(TagsProperty, value); }
        }

        public static readonly DependencyProperty TagsProperty =
            DependencyProperty.Register("Tags", typeof(List<string>), typeof(uTextWithTitleEx),
                new PropertyMetadata());


        public string EssayTimeStr
        {
            get { return (string)GetValue(EssayTimeStrProperty); }
            set { SetValue(EssayTimeStrProperty, value); }
        }
        public static readonly DependencyProperty EssayTimeStrProperty =
            DependencyProperty.Register("EssayTimeStr", typeof(string), typeof(uTextWithTitleEx));

        public bool EssayVisibleTime
        {
            get { return (bool)GetValue(EssayVisibleTimeProperty); }
            set { SetValue(EssayVisibleTimeProperty, value); }
        }
        public static readonly DependencyProperty EssayVisibleTimeProperty =
            DependencyProperty.Register("EssayVisibleTime", typeof(bool), typeof(uTextWithTitleEx));

        public MainWindow _mainWindow;

        /// <summary>
        /// The brushes and tooltip keys are set after InitializeComponent because the named buttons
        /// exist only from then on; the tooltips are tied to resource keys rather than fixed text.
        /// </summary>
        public uTextWithTitleEx()
        {
            InitializeComponent();

            btnChange.Background = GlobalGdiResources.GetBrush("tipBack");

            ResourceUtils.SetDynamicResourceKey(btnChange, ToolTipProperty, "RestoreNoteTip");

            btnDel.Background = GlobalGdiResources.GetBrush("Ndel2");

            ResourceUtils.SetDynamicResourceKey(btnDel, ToolTipProperty, "ButtonDeleteEaasyTip");

           
            // Starts at zero margin; Loaded changes it to (-10,3,0,5) for an entry with an empty
            // MemoId.
            SpEssay.Margin = new Thickness(0, 0, 0, 0);
        }

        #region 事件module

        /// <summary>
        /// All three events bubble and are raised with this control as the source, so a parent
        /// handler can read e.Source to find the entry.
        /// </summary>
        public event RoutedEventHandler TitleDelEventEx
        {
            add { AddHandler(TitleDelEvent, value); }
            remove { RemoveHandler(TitleDelEvent, value); }
        }
        public static readonly RoutedEvent TitleDelEvent =
            EventManager.RegisterRoutedEvent("TitleDelEvent", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventArgs<object>), typeof(uTextWithTitleEx));

        public event RoutedEventHandler TitleChangeEventEx
        {
            add { AddHandler(TitleChangeEvent, value); }
            remove { RemoveHandler(TitleChangeEvent, value); }
        }
        public static readonly RoutedEvent TitleChangeEvent =
            EventManager.RegisterRoutedEvent("TitleChangeEvent", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventArgs<object>), typeof(uTextWithTitleEx));

        public event RoutedEventHandler GridEnter
        {
            add { AddHandler(GridEnterEvent, value); }
            remove { RemoveHandler(GridEnterEvent, value); }
        }
        public static readonly RoutedEvent GridEnterEvent =
            EventManager.RegisterRoutedEvent("GridEnterEvent", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventArgs<object>), typeof(uTextWithTitleEx));

        #endregion

        #region 界面效果渲染

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sends the notification only when a handler is attached; GridBackground and
        /// EllipseVisibility use it.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Only raises GridEnter; nothing in this code makes btnChange or btnDel visible, while
        /// grid_MouseLeave collapses both.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            RoutedEventArgs eventArgs = new RoutedEventArgs(GridEnterEvent, this);

            RaiseEvent(eventArgs);
        }

        private void grid_MouseLeave(object sender, MouseEventArgs e)
        {
            btnChange.Visibility = Visibility.Collapsed;
            btnDel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Runs on PreviewMouseDown, so the event is raised as the button is pressed, before any
        /// Click. The sender is matched by reference to decide between delete and change.
        /// </summary>
        private void btnOperateHandle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == btnDel)
            {
                RoutedEventArgs eventArgs = new RoutedEventArgs(TitleDelEvent, this);

                RaiseEvent(eventArgs);
            }
            else if (sender == btnChange)
            {
                RoutedEventArgs eventArgs = new RoutedEventArgs(TitleChangeEvent, this);

                RaiseEvent(eventArgs);
            }
        }


        /// <summary>
        /// Order matters: reset tags, set visibilities, resolve Tags against the shared tag
        /// dictionary, build the buttons, then queue keyboard focus. It can run again if the
        /// control is loaded again, which is why the tags are cleared first.
        /// </summary>
        private void MyUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(MemoId))
            {
                tbFocus.Focus();

                SpEssay.Margin = new Thickness(-10, 3, 0, 5);
            }
            if (tags.Count > 0)
            {
                tags.Clear();
            }

            Dictionary<string, ModelTag> objs = CState.appData.listBingObsTag;

            // Tests the converted EssayTime; Hidden keeps the time element's layout space rather
            // than collapsing it.
            if (string.IsNullOrEmpty(EssayTime))
            {
                time.Visibility = Visibility.Hidden;
            }
            else
            {
                time.Visibility = Visibility.Visible;
            }

            // Only a read-only entry hides empty content or title; an editable entry always shows
            // both so the user can type in them.
            if (!string.IsNullOrEmpty(MemoId) && string.IsNullOrEmpty(EssayContent))
            {
                content.Visibility = Visibility.Hidden;
            }
            else
            {
                content.Visibility = Visibility.Visible;
            }

            if (!string.IsNullOrEmpty(MemoId) && string.IsNullOrEmpty(EssayTitle))
            {
                title.Visibility = Visibility.Hidden;
            }
            else
            {
                title.Visibility = Visibility.Visible;
            }


            // Replacing null with an empty list lets the foreach below run without a null check.
            if (Tags == null)
            {
                Tags = new List<string>();
            }
            if (!string.IsNullOrEmpty(MemoId))
            {
                foreach (string tag in Tags)
                {
                    // Ids missing from the dictionary are skipped, and button order follows Tags.
                    // Example: Tags ["a","x"] with only "a" in the dictionary gives one button.
                    if (objs.ContainsKey(tag))
                    {
                        ModelTag modelTag = objs[tag];

                        tags.Add(modelTag);
                    }
                }
                setTags(tags);
            }
            else
            {
                // An editable entry shows every tag in the dictionary rather than only its own.
                setTags();
            }


            if (string.IsNullOrEmpty(MemoId))
            {
                // Queued at Background priority, so it runs after pending higher-priority work
                // such as layout, and moves keyboard focus into title after tbFocus took focus at
                // the start of the load.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    Keyboard.Focus(title);
                }));
            }
        }

        /// <summary>
        /// Rebuilds sp from the given tags. Each button gets its index as Uid and tag_id as Tag, so
        /// a handler can trace a button back to its tag.
        /// </summary>
        private void setTags(List<ModelTag> modelTags)
        {
            sp.Children.Clear();
            listCtr.Clear();
            int num = 0;
            foreach (ModelTag tag in modelTags)
            {
                var btn = new Button()
                {
                    Uid = num + "",//设置 uid
                    Height = 24,
                    Padding = new Thickness(9, 3, 9, 3),
                    FontSize = 12,
                    Content = tag.tag_name,
                    Tag = tag.tag_id,
                    Margin = new Thickness(0, EssayRowInterval.Top, 12, EssayRowInterval.Bottom),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = System.Windows.Media.Brushes.Transparent,
                    BorderBrush = System.Windows.Media.Brushes.White,
                    BorderThickness = new Thickness(1),
                    Foreground = System.Windows.Media.Brushes.White
                };
                ButtonHelper.SetCornerRadius(btn, new CornerRadius(12));
                listCtr.Add(btn);
                if (list != null)
                {
                    if (list.Contains(tag.tag_id))
                    {
                        // ARGB (255,255,136,8) is an opaque orange used for both border and fill
                        // to mark a tag found in list.
                        btn.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
                        btn.Background = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
                    }
                }

                sp.Children.Add(btn);
                num++;
            }
        }

        /// <summary>
        /// Builds one button per dictionary entry in the dictionary's order, using the key as Tag.
        /// Unlike the other overload it adds a hand cursor and never highlights anything.
        /// </summary>
        private void setTags()
        {
            sp.Children.Clear();
            listCtr.Clear();
            int num = 0;
            foreach (KeyValuePair<string, ModelTag> tag in CState.appData.listBingObsTag)
            {
                var btn = new Button()
                {
                    Uid = num + "",//设置 uid
                    Height = 24,
                    Padding = new Thickness(9, 3, 9, 3),
                    FontSize = 12,
                    Content = tag.Value.tag_name,
                    Tag = tag.Key,
                    Margin = new Thickness(0, EssayRowInterval.Top, 12, EssayRowInterval.Bottom),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = System.Windows.Media.Brushes.Transparent,
                    BorderBrush = System.Windows.Media.Brushes.White,
                    BorderThickness = new Thickness(1),
                    Cursor = System.Windows.Input.Cursors.Hand,
                    Foreground = System.Windows.Media.Brushes.White
                };
                ButtonHelper.SetCornerRadius(btn, new CornerRadius(12));
                listCtr.Add(btn);
                sp.Children.Add(btn);
                num++;
            }
        }

        #endregion

    }
}
