/*
 * A WPF user control that shows one memo as a title box, a body box, a time stamp, a row of tag
 * buttons and three action buttons, and switches between a read-only view mode and an edit mode.
 * Values arrive through dependency properties, and their change callbacks push fonts, colours,
 * margins and visibility onto the named child elements. MemoId decides the mode: an empty id means
 * a new memo that can be edited, and a non-empty id means a saved memo shown read-only. Tag
 * buttons are rebuilt from the shared dictionary CState.appData.listBingObsTag. A tag counts as
 * selected while its button's Background is anything other than Brushes.Transparent. User actions
 * become bubbling routed events raised from this control, so a parent handles delete, complete,
 * pin, focus and text changes; in edit mode, leaving the grid first writes the selected tag ids
 * back to Tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Model;
using LorroRix.Utils;
using static System.Net.Mime.MediaTypeNames;

namespace LorroRix.ViewCtrl
{
    public partial class uTextWithTitle : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Tag ids that setTags(modelTags, ...) draws highlighted. A null list highlights nothing.
        /// </summary>
        private List<string> list;
        public MainWindow _mainWindow;
        /// <summary>
        /// Bubbling event raised by grid_MouseLeave only while both the title and the content are
        /// editable, and only after Tags has been refreshed from the highlighted buttons.
        /// </summary>
        public static readonly RoutedEvent GEssayMouseLeaveEvent =
           EventManager.RegisterRoutedEvent("GEssayMouseLeave", RoutingStrategy.Bubble,
       typeof(RoutedPropertyChangedEventArgs<System.Object>), typeof(System.Int32));
        //鼠标离开父窗口时所触发的事件  
        public event RoutedEventHandler GEssayMouseLeave
        {
            add { AddHandler(GEssayMouseLeaveEvent, value); }
            remove { RemoveHandler(GEssayMouseLeaveEvent, value); }
        }
        /// <summary>
        /// Bubbling event raised on every left-button press on the grid, with this control as the
        /// source.
        /// </summary>
        public static readonly RoutedEvent GEssayMouseLeftButtonDownEvent =
           EventManager.RegisterRoutedEvent("GEssayMouseLeftButtonDown", RoutingStrategy.Bubble,
       typeof(RoutedPropertyChangedEventArgs<System.Object>), typeof(System.Int32));
        //鼠标按下父窗口时所触发的事件  
        public event RoutedEventHandler GEssayMouseLeftButtonDown
        {
            add { AddHandler(GEssayMouseLeftButtonDownEvent, value); }
            remove { RemoveHandler(GEssayMouseLeftButtonDownEvent, value); }
        }
        /// <summary>
        /// Raised only for the Escape key, after keyboard focus has been cleared.
        /// </summary>
        public static readonly RoutedEvent GEssayKeyDownEvent =
           EventManager.RegisterRoutedEvent("GEssayKeyDownEvent", RoutingStrategy.Bubble,
       typeof(RoutedPropertyChangedEventArgs<System.Object>), typeof(System.Int32));
        public event RoutedEventHandler GEssayKeyDown
        {
            add { AddHandler(GEssayKeyDownEvent, value); }
            remove { RemoveHandler(GEssayKeyDownEvent, value); }
        }
        /// <summary>
        /// Tag buttons in the same order as sp.Children, so index i of both collections holds the
        /// same button. Each button's Uid is that index as text, and Tag_Click relies on this when
        /// it swaps a button.
        /// </summary>
        List<Button> listCtr = new List<Button>();
        /// <summary>
        /// ModelTag objects resolved from Tags. Loaded and setEditStatus clear and refill this
        /// list, then pass it to setTags or setEditTags.
        /// </summary>
        List<ModelTag> tags = new List<ModelTag>();
        /// <summary>
        /// Font size applied to the title and content boxes. The time text keeps its own size.
        /// </summary>
        public static readonly DependencyProperty EssayFontSizeProperty = DependencyProperty.Register("EssayFontSize", typeof(int), typeof(uTextWithTitle), new PropertyMetadata(new PropertyChangedCallback(EssayFontSizePropertyChangedCallback)));
        private int _EssayFontSize = 16;
        public int EssayFontSize { get { return (int)GetValue(EssayFontSizeProperty); } set { SetValue(EssayFontSizeProperty, value); } }
        /// <summary>
        /// Runs on each value change. The as-cast and null check skip any sender that is not this
        /// control type.
        /// </summary>
        private static void EssayFontSizePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextWithTitle instance = sender as uTextWithTitle;
            if (instance != null)
            {
                int NewValue = (int)e.NewValue;
                instance.title.FontSize = NewValue;
                instance.content.FontSize = NewValue;
            }
        }

        /// <summary>
        /// Brush applied to the title, content and time together.
        /// </summary>
        public static readonly DependencyProperty EssayFontColorProperty = DependencyProperty.Register("EssayFontColor", typeof(System.Windows.Media.Brush), typeof(uTextWithTitle), new PropertyMetadata(new PropertyChangedCallback(EssayFontColorPropertyChangedCallback)));
        private System.Windows.Media.Brush _EssayFontColor = Brushes.White;
        public System.Windows.Media.Brush EssayFontColor { get { return (System.Windows.Media.Brush)GetValue(EssayFontColorProperty); } set { SetValue(EssayFontColorProperty, value); } }
        private static void EssayFontColorPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextWithTitle instance = sender as uTextWithTitle;
            if (instance != null)
            {
                System.Windows.Media.Brush NewValue = (System.Windows.Media.Brush)e.NewValue;
                instance.title.Foreground = NewValue;
                instance.content.Foreground = NewValue;
                instance.time.Foreground = NewValue;
            }
        }

        /// <summary>
        /// Font family applied to the title, content and time together.
        /// </summary>
        public static readonly DependencyProperty EssayFontProperty = DependencyProperty.Register("EssayFont", typeof(System.Windows.Media.FontFamily), typeof(uTextWithTitle), new PropertyMetadata(new PropertyChangedCallback(EssayFontPropertyChangedCallback)));
        private System.Windows.Media.FontFamily _EssayFont = new System.Windows.Media.FontFamily("Microsoft YaHei UI");
        public System.Windows.Media.FontFamily EssayFont { get { return (System.Windows.Media.FontFamily)GetValue(EssayFontProperty); } set { SetValue(EssayFontProperty, value); } }
        private static void EssayFontPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextWithTitle instance = sender as uTextWithTitle;
            if (instance != null)
            {
                System.Windows.Media.FontFamily NewValue = (System.Windows.Media.FontFamily)e.NewValue;
                instance.title.FontFamily = NewValue;
                instance.content.FontFamily = NewValue;
                instance.time.FontFamily = NewValue;
            }
        }

        /// <summary>
        /// Vertical spacing shared by the ellipse, title, content, time and tag buttons.
        /// </summary>
        public static readonly DependencyProperty EssayRowIntervalProperty = DependencyProperty.Register("EssayRowInterval", typeof(Thickness), typeof(uTextWithTitle), new PropertyMetadata(new PropertyChangedCallback(EssayRowIntervalPropertyChangedCallback)));
        private Thickness _EssayRowInterval = new Thickness(0, 0, 0, 0);
        public Thickness EssayRowInterval
        {
            get
            {
                return (Thickness)GetValue(EssayRowIntervalProperty);
            }

            set
            {
                this.SetValue(EssayRowIntervalProperty, value);
            }
        }
        /// <summary>
        /// The title and ellipse take the whole thickness. Content, time and tag buttons keep only
        /// Top and Bottom, with fixed horizontal values. For example, Thickness(0,4,0,4) gives
        /// content (-5,4,0,4), time (2,4,0,4) and each tag button (0,4,12,4).
        /// </summary>
        private static void EssayRowIntervalPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextWithTitle instance = sender as uTextWithTitle;
            if (instance != null)
            {
                Thickness NewValue = (Thickness)e.NewValue;
                instance.BdEllipse.Margin = NewValue;
                instance.title.Margin = NewValue;
                instance.content.Margin = new Thickness(-5, NewValue.Top, 0, NewValue.Bottom);
                instance.time.Margin = new Thickness(2, NewValue.Top, 0, NewValue.Bottom);
                // Updates buttons that already exist. Buttons built later read EssayRowInterval
                // themselves when they are constructed.
                if (instance.sp.Children.Count > 0)
                {
                    // Every child this class adds to sp is a Button, so the typed loop fits them.
                    foreach (Button item in instance.sp.Children)
                    {
                        item.Margin = new Thickness(0, NewValue.Top, 12, NewValue.Bottom);
                    }
                }

            }
        }
        private SolidColorBrush _GridBackground = Brushes.Transparent;
        /// <summary>
        /// Background exposed through INotifyPropertyChanged. The getter ignores the stored value
        /// and recomputes it from MemoId on each read: an empty id gives black at 40% opacity, and
        /// any other id gives transparent. The setter's effect is to raise PropertyChanged, which
        /// makes bindings call the getter again.
        /// </summary>
        public SolidColorBrush GridBackground
        {
            get {

                if (string.IsNullOrEmpty(MemoId))
                {
                    _GridBackground = new SolidColorBrush { Color = Colors.Black, Opacity = 0.4 };
                }
                else
                {
                    _GridBackground = Brushes.Transparent;
                }
                    return _GridBackground; 
            }
            set { _GridBackground = value; RaisePropertyChanged("GridBackground"); }
        }

        private Visibility _EllipseVisibility;
        /// <summary>
        /// Collapsed for an empty MemoId and Visible otherwise, recomputed on each read. The setter
        /// stores the value and raises PropertyChanged so bindings read the getter again.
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
        /// InitializeComponent runs first because every later line touches named elements it
        /// creates. Watermarks and button images come from the application's resource helpers.
        /// Tooltips are attached by resource key rather than as fixed strings.
        /// </summary>
        public uTextWithTitle()
        {
            InitializeComponent();
            Panuon.WPF.UI.TextBoxHelper.SetWatermark(this.title, ResourceUtils.GetResource("EaasyTitleWatermark"));
            Panuon.WPF.UI.TextBoxHelper.SetWatermark(this.content, ResourceUtils.GetResource("EaasyContentWatermark"));
            btnChange.Background = LorroRix.Module.GlobalGdiResources.GetBrush("Ndone");
            ResourceUtils.SetDynamicResourceKey(btnChange, FrameworkElement.ToolTipProperty, "CompleteNoteTip");
            btnStick.Background = LorroRix.Module.GlobalGdiResources.GetBrush("Nstick");
            ResourceUtils.SetDynamicResourceKey(btnStick, FrameworkElement.ToolTipProperty, "TopMemoTip");
            btnDel.Background = LorroRix.Module.GlobalGdiResources.GetBrush("Ndel2");
            ResourceUtils.SetDynamicResourceKey(btnDel, FrameworkElement.ToolTipProperty, "ButtonDeleteEaasyTip");
            // Starts with no inset. Loaded and setEditStatus add the (5,3,0,5) inset for edit
            // mode.
            SpEssay.Margin = new Thickness(0, 0, 0, 0);
        }
        /// <summary>
        /// Only forwards mouse entry as a bubbling GridEnter event. What changes on entry is left
        /// to the handlers.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            RoutedEventArgs arg = new RoutedEventArgs(uTextWithTitle.GridEnterEvent, this);
            this.RaiseEvent(arg);
        }

        /// <summary>
        /// Hides the three action buttons on every leave. Only in edit mode, when both boxes are
        /// writable, does it rebuild Tags from listCtr and raise the event. The event is raised
        /// after Tags is set, so handlers read the new selection.
        /// </summary>
        private void grid_MouseLeave(object sender, MouseEventArgs e)
        {
            btnChange.Visibility = Visibility.Collapsed;
            btnStick.Visibility = Visibility.Collapsed;
            btnDel.Visibility = Visibility.Collapsed;
            if (!this.title.IsReadOnly && !this.content.IsReadOnly)
            {
                // A button counts as selected when its Background is not the shared
                // Brushes.Transparent instance, and its Tag is formatted into a string id. For
                // example, with three buttons where only the second is highlighted and has Tag
                // "t2", a becomes ["t2"].
                var a = this.listCtr.Where(item => item.Background != Brushes.Transparent).Select(item => string.Format("{0}", item.Tag)).ToList();
                this.Tags = a;
                RoutedEventArgs arg = new RoutedEventArgs(uTextWithTitle.GEssayMouseLeaveEvent, this);
                this.RaiseEvent(arg);
            }

        }

        /// <summary>
        /// Forwards every left-button press on the grid to the parent as GEssayMouseLeftButtonDown.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            RoutedEventArgs arg = new RoutedEventArgs(uTextWithTitle.GEssayMouseLeftButtonDownEvent, this);
            this.RaiseEvent(arg);
        }
        /// <summary>
        /// Other keys pass through untouched. On Escape, keyboard focus is cleared before
        /// GEssayKeyDown is raised, so the text boxes no longer hold focus when handlers run.
        /// </summary>
        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Keyboard.ClearFocus();
                RoutedEventArgs arg = new RoutedEventArgs(uTextWithTitle.GEssayKeyDownEvent, this);
                this.RaiseEvent(arg);
            }
        }

        /// <summary>
        /// Delete, complete and pin requests are three separate bubbling events, each exposed
        /// through its own Ex event.
        /// </summary>
        public static readonly RoutedEvent TitleDelEvent =
           EventManager.RegisterRoutedEvent("TitleDelEvent", RoutingStrategy.Bubble,
        typeof(RoutedPropertyChangedEventArgs<System.Object>), typeof(uTextWithTitle));
        public event RoutedEventHandler TitleDelEventEx
        {
            add { AddHandler(TitleDelEvent, value); }
            remove { RemoveHandler(TitleDelEvent, value); }
        }
        public static readonly RoutedEvent TitleChangeEvent =
           EventManager.RegisterRoutedEvent("TitleChangeEvent", RoutingStrategy.Bubble,
        typeof(RoutedPropertyChangedEventArgs<System.Object>), typeof(uTextWithTitle));
        public event RoutedEventHandler TitleChangeEventEx
        {
            add { AddHandler(TitleChangeEvent, value); }
            remove { RemoveHandler(TitleChangeEvent, value); }
        }
        public static readonly RoutedEvent TitleStickEvent =
           EventManager.RegisterRoutedEvent("TitleStickEvent", RoutingStrategy.Bubble,
        typeof(RoutedPropertyChangedEventArgs<System.Object>), typeof(uTextWithTitle));
        public event RoutedEventHandler TitleStickEventEx
        {
            add { AddHandler(TitleStickEvent, value); }
            remove { RemoveHandler(TitleStickEvent, value); }
        }
        /// <summary>
        /// One PreviewMouseDown handler serves all three action buttons, told apart by reference
        /// against the named fields. It acts on the press rather than waiting for Click. It sets
        /// Handled even when the sender matches none of them, so ordinary handlers further along
        /// the route do not process the press.
        /// </summary>
        private void btnOperateHandle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == this.btnDel)
            {
                RoutedEventArgs arg = new RoutedEventArgs(uTextWithTitle.TitleDelEvent, this);
                this.RaiseEvent(arg);
            }
            else if (sender == this.btnChange)
            {
                RoutedEventArgs arg = new RoutedEventArgs(uTextWithTitle.TitleChangeEvent, this);
                this.RaiseEvent(arg);
            }
            else if (sender == this.btnStick)
            {
                RoutedEventArgs arg = new RoutedEventArgs(uTextWithTitle.TitleStickEvent, this);
                this.RaiseEvent(arg);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Raised from title_GotKeyboardFocus after the action buttons are hidden.
        /// </summary>
        public static readonly RoutedEvent TitleGotFocusEvent =
                       EventManager.RegisterRoutedEvent("TitleGotFocusEvent", RoutingStrategy.Bubble,
                   typeof(RoutedPropertyChangedEventArgs<System.Object>), typeof(System.Int32));
        public event RoutedEventHandler TitleGotFocus
        {
            add { AddHandler(TitleGotFocusEvent, value); }
            remove { RemoveHandler(TitleGotFocusEvent, value); }
        }

        /// <summary>
        /// Raised from content_GotKeyboardFocus after the action buttons are hidden.
        /// </summary>
        public static readonly RoutedEvent ContentGotFocusEvent =
                       EventManager.RegisterRoutedEvent("ContentGotFocusEvent", RoutingStrategy.Bubble,
                   typeof(RoutedPropertyChangedEventArgs<System.Object>), typeof(System.Int32));
        public event RoutedEventHandler ContentGotFocus
        {
            add { AddHandler(ContentGotFocusEvent, value); }
            remove { RemoveHandler(ContentGotFocusEvent, value); }
        }

        /// <summary>
        /// Raised from Grid_MouseEnter.
        /// </summary>
        public static readonly RoutedEvent GridEnterEvent =
                       EventManager.RegisterRoutedEvent("GridEnterEvent", RoutingStrategy.Bubble,
                   typeof(RoutedPropertyChangedEventArgs<System.Object>), typeof(System.Int32));
        public event RoutedEventHandler GridEnter
        {
            add { AddHandler(GridEnterEvent, value); }
            remove { RemoveHandler(GridEnterEvent, value); }
        }


        /// <summary>
        /// Raised after EssayTitle has been updated from the title box, so handlers see the new
        /// title.
        /// </summary>
        public static readonly RoutedEvent TitleTextChangedEvent =
                           EventManager.RegisterRoutedEvent("TitleTextChangedEvent", RoutingStrategy.Bubble,
                       typeof(RoutedPropertyChangedEventArgs<System.Object>), typeof(System.Int32));
        public event RoutedEventHandler TitleTextChanged
        {
            add { AddHandler(TitleTextChangedEvent, value); }
            remove { RemoveHandler(TitleTextChangedEvent, value); }
        }

        /// <summary>
        /// Raised after EssayContent has been updated from the content box, so handlers see the new
        /// text.
        /// </summary>
        public static readonly RoutedEvent ContentTextChangedEvent =
                       EventManager.RegisterRoutedEvent("ContentTextChangedEvent", RoutingStrategy.Bubble,
                   typeof(RoutedPropertyChangedEventArgs<System.Object>), typeof(System.Int32));
        public event RoutedEventHandler ContentTextChanged
        {
            add { AddHandler(ContentTextChangedEvent, value); }
            remove { RemoveHandler(ContentTextChangedEvent, value); }
        }


        /// <summary>
        /// Raised from title_LostKeyboardFocus after the caret has been moved back to the start.
        /// </summary>
        public static readonly RoutedEvent TitleLostFocusEvent =
                       EventManager.RegisterRoutedEvent("TitleLostFocusEvent", RoutingStrategy.Bubble,
                       typeof(RoutedPropertyChangedEventArgs<System.Object>), typeof(System.Int32));
        public event RoutedEventHandler TitleLostFocus
        {
            add { AddHandler(TitleLostFocusEvent, value); }
            remove { RemoveHandler(TitleLostFocusEvent, value); }
        }

        public static readonly RoutedEvent ContentLostFocusEvent =
                  EventManager.RegisterRoutedEvent("ContentLostFocusEvent", RoutingStrategy.Bubble,
                  typeof(RoutedPropertyChangedEventArgs<System.Object>), typeof(System.Int32));
        public event RoutedEventHandler ContentLostFocus
        {
            add { AddHandler(ContentLostFocusEvent, value); }
            remove { RemoveHandler(ContentLostFocusEvent, value); }
        }

        /// <summary>
        /// Raised from gEssay_LostFocus. Because LostFocus bubbles in WPF, that handler also runs
        /// when a child element loses focus.
        /// </summary>
        public static readonly RoutedEvent GEssayLostFocusEvent =
                      EventManager.RegisterRoutedEvent("GEssayLostFocusEvent", RoutingStrategy.Bubble,
                      typeof(RoutedPropertyChangedEventArgs<System.Object>), typeof(System.Int32));
        public event RoutedEventHandler GEssayLostFocus
        {
            add { AddHandler(GEssayLostFocusEvent, value); }
            remove { RemoveHandler(GEssayLostFocusEvent, value); }
        }
        /// <summary>
        /// Moves the caret to index 0 before reporting the loss, so the title box leaves its caret
        /// at the first character.
        /// </summary>
        private void title_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.title.SelectionStart = 0;
            RoutedEventArgs arg = new RoutedEventArgs(uTextWithTitle.TitleLostFocusEvent, this);
            this.RaiseEvent(arg);
        }

        /// <summary>
        /// Runs each time the control is loaded, which WPF can do more than once, so the tags list
        /// is cleared before it is refilled. It sets the inset and focus for a new memo, and hides
        /// the time, title or content when they have nothing to show. It then picks one of three
        /// tag layouts.
        /// </summary>
        private void MyUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.MemoId))
            {
                // For a new memo, tbFocus takes focus first. The deferred call at the end of this
                // method moves focus on to the title.
                tbFocus.Focus();
                this.SpEssay.Margin = new Thickness(5, 3, 0, 5);
            }
            if (tags.Count > 0)
            {
                tags.Clear();
            }
            // Dictionary from tag id to ModelTag, shared across the app. Ids in Tags with no entry
            // here are skipped below.
            var acc = LorroRix.CState.appData.listBingObsTag;
            // An empty EssayTime hides the time but keeps its layout space, because Hidden is used
            // rather than Collapsed.
            if (string.IsNullOrEmpty(this.EssayTime))
            {
                this.time.Visibility = Visibility.Hidden;
            }
            else
            {
                this.time.Visibility = Visibility.Visible;
            }
            // A saved memo with no body hides the content box. A new memo always shows it.
            if (!string.IsNullOrEmpty(this.MemoId) && string.IsNullOrEmpty(this.EssayContent))
            {
                this.content.Visibility = Visibility.Hidden;
            }
            else
            {
                this.content.Visibility = Visibility.Visible;
            }
            // The same rule as for the content box: an empty title is hidden only for a saved
            // memo.
            if (!string.IsNullOrEmpty(this.MemoId) && string.IsNullOrEmpty(this.EssayTitle))
            {
                this.title.Visibility = Visibility.Hidden;
            }
            else
            {
                this.title.Visibility = Visibility.Visible;


            }
            // Replaces a null Tags with an empty list, so the loops and the Count check below
            // never dereference null.
            if (this.Tags == null)
            {
                this.Tags = new List<string>();
            }
            // Saved memo: the row shows only the memo's own tags. They are built by
            // setTags(modelTags) with IsCanClick left false, so clicking them does not toggle
            // anything.
            if (!string.IsNullOrEmpty(this.MemoId))
            {

          
                foreach (string s in this.Tags)
                {
                    if (acc.ContainsKey(s))
                    {
                        ModelTag tag = acc[s];
                        tags.Add(tag);
                    }
                }
                setTags(tags);
            }
            else if (string.IsNullOrEmpty(this.MemoId) && this.Tags.Count > 0)
            {
                // New memo that already carries tags: every known tag is listed, those in Tags are
                // highlighted, and all of them are clickable.
                foreach (string s in this.Tags)
                {
                    if (acc.ContainsKey(s))
                    {
                        ModelTag tag = acc[s];
                        tags.Add(tag);
                    }
                }
                setEditTags(tags);
            }
            else
            {
                // New memo with no tags: every known tag is listed, none highlighted.
                setTags();
            }

            if (string.IsNullOrEmpty(this.MemoId))
            {
                // Focus is deferred at Background priority, so it runs after the pending load and
                // layout work has finished.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,new Action(() => { Keyboard.Focus(this.title); }));
            }
        }
        /// <summary>
        /// Puts the control into read-only view mode: action buttons visible, transparent
        /// background, no inset, ellipse shown, both boxes read-only with an arrow cursor, and the
        /// time shown. The tag row is shown only when EssayShowTag is 0. The row is rebuilt from
        /// all known tags with no highlight, so the memo's own selection is not drawn in this mode.
        /// </summary>
        public void setViewStatus()
        {
            btnChange.Visibility = Visibility.Visible;
            btnStick.Visibility = Visibility.Visible;
            btnDel.Visibility = Visibility.Visible;
            // Setting GridBackground raises PropertyChanged. The value bindings then read comes
            // from MemoId through the getter.
            GridBackground = Brushes.Transparent;
            this.gEssay.Background = Brushes.Transparent;
            this.SpEssay.Margin = new Thickness(0, 0, 0, 0);
            this.EllipseVisibility = Visibility.Visible;
            this.essayElp.Visibility = Visibility.Visible;
            this.title.Visibility = Visibility.Visible;
            this.content.Visibility = Visibility.Visible;
            if (this.EssayShowTag == 0)
            {
                this.GdTag.Visibility = Visibility.Visible;
            }
            else
            {
                this.GdTag.Visibility = Visibility.Hidden;
            }
            this.title.IsReadOnly = true;
            this.content.IsReadOnly = true;
            this.title.Cursor = Cursors.Arrow;
            this.content.Cursor = Cursors.Arrow;
            this.time.Visibility = Visibility.Visible;

            setTags();
        }
        /// <summary>
        /// Counterpart of setViewStatus. It hides the action buttons and the time, darkens the
        /// background, adds the inset, hides the ellipse, and makes both boxes writable with an
        /// I-beam cursor. It then rebuilds every known tag as a clickable button, highlights the
        /// ids in Tags, and moves focus to the title after pending work.
        /// </summary>
        public void setEditStatus()
        {
            btnChange.Visibility = Visibility.Collapsed;
            btnStick.Visibility = Visibility.Collapsed;
            btnDel.Visibility = Visibility.Collapsed;
            var acc = LorroRix.CState.appData.listBingObsTag;
            GridBackground = new SolidColorBrush { Color = Colors.Black, Opacity = 0.4 };

            this.gEssay.Background = new SolidColorBrush { Color = Colors.Black, Opacity = 0.4 };
            this.SpEssay.Margin = new Thickness(5, 3, 0, 5);
            this.EllipseVisibility = Visibility.Collapsed;
            this.essayElp.Visibility = Visibility.Collapsed;
            this.title.Visibility = Visibility.Visible;
            this.content.Visibility = Visibility.Visible;
            this.GdTag.Visibility = Visibility.Visible;
            this.title.IsReadOnly = false;
            this.content.IsReadOnly = false;
            this.title.Cursor = Cursors.IBeam;
            this.content.Cursor = Cursors.IBeam;
            this.time.Visibility = Visibility.Collapsed;
            // Places the caret after the last character of the title, with nothing selected.
            this.title.Select(this.title.Text.Length, 0);
            if (this.Tags == null)
            {
                this.Tags = new List<string>();
            }
            // Cleared before refilling, so repeated calls do not pile up duplicate entries.
            tags.Clear();
            foreach (string s in this.Tags)
            {
                if (acc.ContainsKey(s))
                {
                    ModelTag tag = acc[s];
                    tags.Add(tag);
                }
            }
            setEditTags(tags);
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { Keyboard.Focus(this.title); }));
        }
        /// <summary>
        /// Rebuilds the tag row from only the given tags, in their list order. Buttons get a click
        /// handler only when IsCanClick is true, and are highlighted only when their id is in list.
        /// Both sp.Children and listCtr are emptied first, so indexes and each Uid stay aligned. An
        /// empty modelTags leaves the row empty.
        /// </summary>
        private void setTags(List<ModelTag> modelTags, bool IsCanClick = false)
        {
            this.sp.Children.Clear();
            listCtr.Clear();
            int i = 0;
            foreach (var tag in modelTags)
            {
                // Uid holds the position as text. Tag holds the tag id, which grid_MouseLeave
                // later reads back as the selection.
                Button btn = new Button
                {
                    Uid = i.ToString(),
                    Height = 24,
                    Padding = new Thickness(9, 3, 9, 3),
                    FontSize = 12,
                    Content = tag.tag_name,
                    Tag = tag.tag_id,
                    Margin = new Thickness(0, this.EssayRowInterval.Top, 12, this.EssayRowInterval.Bottom),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    BorderBrush = Brushes.White,
                    BorderThickness = new Thickness(1),

                    Foreground = Brushes.White
                };
                // Pill shape: the corner radius of 12 is half the button height of 24.
                Panuon.WPF.UI.ButtonHelper.SetCornerRadius(btn, new CornerRadius(12));
                btn.IsHitTestVisible = true;
                if (IsCanClick)
                {
                    // Rows built from a memo's own tags leave this off, so those buttons are shown
                    // but do not toggle.
                    btn.Click += Tag_Click;
                }

                listCtr.Add(btn);
                // Selected tags get the highlight brush for both border and fill. Any
                // non-transparent background is what marks the button as selected.
                if (this.list != null && this.list.Contains(tag.tag_id))
                {
                    btn.BorderBrush = new SolidColorBrush(Color.FromArgb(byte.Parse("255"), byte.Parse("255"), byte.Parse("136"), byte.Parse("8")));
                    btn.Background = new SolidColorBrush(Color.FromArgb(byte.Parse("255"), byte.Parse("255"), byte.Parse("136"), byte.Parse("8")));
                }
                this.sp.Children.Add(btn);
                i++;
            }
        }
        /// <summary>
        /// Lists every tag in the shared dictionary, in its enumeration order, as a clickable
        /// button, and highlights those whose id appears in modelTags. Unlike setTags(modelTags),
        /// the set of buttons does not depend on the memo's tags; only the highlight does.
        /// </summary>
        private void setEditTags(List<ModelTag> modelTags)
        {
            this.sp.Children.Clear();
            listCtr.Clear();
            var acc = LorroRix.CState.appData.listBingObsTag;
            int i = 0;
            foreach (KeyValuePair<string, ModelTag> item in acc)
            {

                Button btn = new Button
                {
                    Uid = i.ToString(),
                    Height = 24,
                    Padding = new Thickness(9, 3, 9, 3),
                    FontSize = 12,
                    Content = item.Value.tag_name,
                    Tag = item.Key,
                    Margin = new Thickness(0, this.EssayRowInterval.Top, 12, this.EssayRowInterval.Bottom),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    BorderBrush = Brushes.White,
                    BorderThickness = new Thickness(1),
                    Cursor = Cursors.Hand,
                    Foreground = Brushes.White
                };
                Panuon.WPF.UI.ButtonHelper.SetCornerRadius(btn, new CornerRadius(12));
                btn.IsHitTestVisible = true;
                btn.Click += Tag_Click;
                listCtr.Add(btn);
                // Selection is matched by tag id through IsTagSelected. That method scans
                // linearly, so the whole build costs the dictionary size times the selected count
                // in comparisons.
                if (IsTagSelected(modelTags, item.Key))
                {
                    btn.BorderBrush = new SolidColorBrush(Color.FromArgb(byte.Parse("255"), byte.Parse("255"), byte.Parse("136"), byte.Parse("8")));
                    btn.Background = new SolidColorBrush(Color.FromArgb(byte.Parse("255"), byte.Parse("255"), byte.Parse("136"), byte.Parse("8")));
                }
                this.sp.Children.Add(btn);
                i++;
            }
        }
        /// <summary>
        /// Returns true on the first ModelTag whose tag_id equals key. Returns false for an empty
        /// list or when nothing matches.
        /// </summary>
        private bool IsTagSelected(List<ModelTag> modelTags, string key)
        {
            foreach (ModelTag item in modelTags)
            {
                if (item.tag_id == key)
                { return true; }
            }
            return false;
        }
        /// <summary>
        /// Lists every known tag with none highlighted, so any selection shown before is dropped.
        /// listCtr is rebuilt in step with sp.Children.
        /// </summary>
        private void setTags()
        {
            this.sp.Children.Clear();
            listCtr.Clear();
            var acc = LorroRix.CState.appData.listBingObsTag;
            int i = 0;
            foreach (KeyValuePair<string, ModelTag> item in acc)
            {

                Button btn = new Button
                {

                    Uid = i.ToString(),
                    Height = 24,
                    Padding = new Thickness(9, 3, 9, 3),
                    FontSize = 12,
                    Content = item.Value.tag_name,
                    Tag = item.Key,
                    Margin = new Thickness(0, this.EssayRowInterval.Top, 12, this.EssayRowInterval.Bottom),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    BorderBrush = Brushes.White,
                    BorderThickness = new Thickness(1),
                    Cursor = Cursors.Hand,
                    Foreground = Brushes.White
                };
                Panuon.WPF.UI.ButtonHelper.SetCornerRadius(btn, new CornerRadius(12));
                btn.IsHitTestVisible = true;
                // Clickable here, so clicking a tag in view mode still toggles its highlight
                // through Tag_Click.
                btn.Click += Tag_Click;
                listCtr.Add(btn);
                this.sp.Children.Add(btn);
                i++;
            }
        }
        /// <summary>
        /// Sends keyboard focus back to the title, deferred at Background priority until pending
        /// work is done.
        /// </summary>
        private void Tag_IsCheckedChange(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { Keyboard.Focus(this.title); }));
        }

        /// <summary>
        /// Toggles one tag. Selecting repaints the clicked button in place with the highlight
        /// brush. Deselecting replaces it with a fresh, transparent button at the same index in
        /// both listCtr and sp.Children, using Uid as that index. This depends on Uid still
        /// matching the button's position, which every build and swap in this class preserves.
        /// </summary>
        private void Tag_Click(object sender, RoutedEventArgs e)
        {
            Button btnCtr = sender as Button;
            // Reference comparison with the shared Brushes.Transparent. Every unselected button is
            // built with that instance, while each highlight is a new SolidColorBrush.
            if (btnCtr.Background == Brushes.Transparent)
            {
                btnCtr.BorderBrush = new SolidColorBrush(Color.FromArgb(byte.Parse("255"), byte.Parse("255"), byte.Parse("136"), byte.Parse("8")));
                btnCtr.Background = new SolidColorBrush(Color.FromArgb(byte.Parse("255"), byte.Parse("255"), byte.Parse("136"), byte.Parse("8")));
            }
            else
            {
                // For example, the third button built has Uid "2", so index is 2 and element 2 is
                // replaced in both collections.
                int index = Convert.ToInt32(btnCtr.Uid);
                Button btn = new Button
                {
                    Uid = btnCtr.Uid,
                    Height = 24,
                    Padding = new Thickness(9, 3, 9, 3),
                    FontSize = 12,
                    Content = btnCtr.Content,
                    Tag = btnCtr.Tag,
                    Margin = new Thickness(0, this.EssayRowInterval.Top, 12, this.EssayRowInterval.Bottom),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    BorderBrush = Brushes.White,
                    BorderThickness = new Thickness(1),
                    Cursor = Cursors.Hand,
                    Foreground = Brushes.White
                };
                Panuon.WPF.UI.ButtonHelper.SetCornerRadius(btn, new CornerRadius(12));

                btn.Click += Tag_Click;
                // Remove and insert in both collections, so listCtr stays index-for-index with the
                // panel.
                listCtr.RemoveAt(index);
                this.sp.Children.RemoveAt(index);
                listCtr.Insert(index, btn);
                this.sp.Children.Insert(index, btn);
                // Focus goes to the replacement because the clicked button has just been removed
                // from the panel.
                this.sp.Children[index].Focus();
            }
        }

        /// <summary>
        /// Hides the action buttons while the title is being edited, then reports the focus to the
        /// parent.
        /// </summary>
        private void title_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            btnChange.Visibility = Visibility.Collapsed;
            btnStick.Visibility = Visibility.Collapsed;
            btnDel.Visibility = Visibility.Collapsed;
            RoutedEventArgs arg = new RoutedEventArgs(uTextWithTitle.TitleGotFocusEvent, this);
            this.RaiseEvent(arg);
        }
        /// <summary>
        /// A value of 0 shows the time area; any other value hides it while keeping its space.
        /// </summary>
        public int EssayShowTime
        {
            get
            {
                return (int)GetValue(EssayShowTimeProperty);
            }

            set
            {
                this.SetValue(EssayShowTimeProperty, value);
            }
        }
        public static readonly DependencyProperty EssayShowTimeProperty = DependencyProperty.Register("EssayShowTime", typeof(int), typeof(uTextWithTitle), new PropertyMetadata(new PropertyChangedCallback(EssayShowTimePropertyChangedCallback)));
        private static void EssayShowTimePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextWithTitle instance = sender as uTextWithTitle;
            if (instance != null)
            {
                if (Convert.ToInt32(e.NewValue) == 0)
                {
                    instance.GdTime.Visibility = Visibility.Visible;
                }
                else
                {
                    instance.GdTime.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// A value of 0 shows the tag area; any other value hides it. setViewStatus reads this
        /// again when entering view mode, while setEditStatus shows the tag area regardless.
        /// </summary>
        public int EssayShowTag
        {
            get
            {
                return (int)GetValue(EssayShowTagProperty);
            }

            set
            {
                this.SetValue(EssayShowTagProperty, value);
            }
        }
        public static readonly DependencyProperty EssayShowTagProperty = DependencyProperty.Register("EssayShowTag", typeof(int), typeof(uTextWithTitle), new PropertyMetadata(new PropertyChangedCallback(EssayShowTagPropertyChangedCallback)));
        private static void EssayShowTagPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextWithTitle instance = sender as uTextWithTitle;
            if (instance != null)
            {
                if (Convert.ToInt32(e.NewValue) == 0)
                {
                    instance.GdTag.Visibility = Visibility.Visible;
                }
                else
                {
                    instance.GdTag.Visibility = Visibility.Hidden;
                }
            }
        }

        #region 依赖属性EssayTitle
        /// <summary>
        /// title_TextChanged writes this back from the title box on every edit. Loaded reads it to
        /// hide an empty title on a saved memo.
        /// </summary>
        public string EssayTitle
        {
            get
            {
                return (string)GetValue(EssayTitleProperty);
            }

            set
            {
                this.SetValue(EssayTitleProperty, value);
            }
        }
        public static readonly DependencyProperty EssayTitleProperty = DependencyProperty.Register("EssayTitle", typeof(string), typeof(uTextWithTitle), new PropertyMetadata(null));
        #endregion
        #region 依赖属性EssayContent
        /// <summary>
        /// content_TextChanged writes this back from the content box on every edit. Loaded reads it
        /// to hide an empty body on a saved memo.
        /// </summary>
        public string EssayContent
        {
            get
            {
                return (string)GetValue(EssayContentProperty);
            }

            set
            {
                this.SetValue(EssayContentProperty, value);
            }
        }
        public static readonly DependencyProperty EssayContentProperty = DependencyProperty.Register("EssayContent", typeof(string), typeof(uTextWithTitle), new PropertyMetadata(null));
        #endregion
        #region 依赖属性EssayTime
        /// <summary>
        /// Loaded hides the time when this is null or empty.
        /// </summary>
        public string EssayTime
        {
            get
            {
                return (string)GetValue(EssayTimeProperty);
            }

            set
            {
                this.SetValue(EssayTimeProperty, value);
            }
        }
        /// <summary>
        /// Public flag that is false only while title_TextChanged or content_TextChanged copies box
        /// text into EssayTitle or EssayContent, and true at all other times.
        /// </summary>
        public Boolean IsTitleChanged = true;

        public static readonly DependencyProperty EssayTimeProperty = DependencyProperty.Register("EssayTime", typeof(string), typeof(uTextWithTitle), new PropertyMetadata(null));
        #endregion
        #region 依赖属性IsStick
        public Boolean IsStick
        {
            get
            {
                return (Boolean)GetValue(IsStickProperty);
            }

            set
            {
                this.SetValue(IsStickProperty, value);
            }
        }
        public static readonly DependencyProperty IsStickProperty = DependencyProperty.Register("IsStick", typeof(Boolean), typeof(uTextWithTitle), new PropertyMetadata(new PropertyChangedCallback(IsStickPropertyChangedCallback)));
        /// <summary>
        /// Parses the new value through its string form, so any value that does not read as a
        /// boolean true counts as not pinned.
        /// </summary>
        private static void IsStickPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextWithTitle instance = sender as uTextWithTitle;
            if (instance != null)
            {
                Boolean result = false;
                Boolean.TryParse($"{e.NewValue}", out result);
                if (result)
                {
                    // Pinned: the ellipse gets a coloured fill, the pin button uses the rotated
                    // image, and its tooltip switches to the cancel-pin text.
                    instance.essayElp.Fill = new SolidColorBrush(Color.FromRgb(255, 204, 0));
                    instance.btnStick.Background =LorroRix.Module.GlobalGdiResources.GetRotateBrush("Nstick"); 
                    ResourceUtils.SetDynamicResourceKey(instance.btnStick, FrameworkElement.ToolTipProperty, "CancelTopTodoTip");
                }
                else
                {
                    // Not pinned: white ellipse, upright pin image and the plain pin tooltip,
                    // matching what the constructor sets up.
                    instance.essayElp.Fill = Brushes.White;
                    instance.btnStick.Background = LorroRix.Module.GlobalGdiResources.GetBrush("Nstick");
                    ResourceUtils.SetDynamicResourceKey(instance.btnStick, FrameworkElement.ToolTipProperty, "TopMemoTip");
                }
            }
        }
        #endregion
        #region 依赖属性MemoId
        public string MemoId
        {
            get
            {
                return (string)GetValue(MemoIdProperty);
            }

            set
            {
                this.SetValue(MemoIdProperty, value);
            }
        }
        public static readonly DependencyProperty MemoIdProperty = DependencyProperty.Register("MemoId", typeof(string), typeof(uTextWithTitle), new PropertyMetadata(new PropertyChangedCallback(MemoIdPropertyChangedCallback)));
        /// <summary>
        /// Applies the new-or-saved mode. An empty id makes title and content writable with an
        /// I-beam cursor and the dark background. Any other id makes them read-only with an arrow
        /// cursor. The value is formatted with string interpolation, so null becomes an empty
        /// string before it is written back.
        /// </summary>
        private static void MemoIdPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTextWithTitle instance = sender as uTextWithTitle;
            if (instance != null)
            {

                string result = $"{e.NewValue}";
                // Writing back the same string a second time is not a value change, so the
                // callback does not run again for it.
                instance.MemoId = result;
                                
                    if (string.IsNullOrEmpty(result))
                        {
                        // Setting these raises PropertyChanged. The getters then derive the bound
                        // values from MemoId, and those values agree with what is set here.
                        instance.GridBackground = new SolidColorBrush { Color = Colors.Black, Opacity = 0.4 };
                        instance.EllipseVisibility = Visibility.Collapsed;
                        instance.title.IsReadOnly = false;
                        instance.content.IsReadOnly = false;
                        instance.title.Cursor = Cursors.IBeam;
                        instance.content.Cursor = Cursors.IBeam;
                    }
                    else
                        {
                        instance.GridBackground = Brushes.Transparent;
                        instance.EllipseVisibility = Visibility.Visible;
                        instance.title.IsReadOnly = true;
                        instance.content.IsReadOnly = true;
                        instance.title.Cursor = Cursors.Arrow;
                        instance.content.Cursor = Cursors.Arrow;
                    }
                

            }
        }
        #endregion
        #region 依赖属性Tags
        /// <summary>
        /// Tag ids of the memo. Loaded and setEditStatus replace null with an empty list, and
        /// grid_MouseLeave replaces the list with the highlighted ids while editing.
        /// </summary>
        public List<string> Tags
        {
            get
            {
                return (List<string>)GetValue(TagsProperty);
            }

            set
            {
                this.SetValue(TagsProperty, value);
            }
        }
        public static readonly DependencyProperty TagsProperty = DependencyProperty.Register("Tags", typeof(List<string>), typeof(uTextWithTitle), new PropertyMetadata(null));
        #endregion

        /// <summary>
        /// Copies the box text into EssayContent before raising ContentTextChanged, so handlers
        /// read the updated value. IsTitleChanged is false only during that copy.
        /// </summary>
        private void content_TextChanged(object sender, TextChangedEventArgs e)
        {
            IsTitleChanged = false;
            this.EssayContent = this.content.Text;
            IsTitleChanged = true;
            RoutedEventArgs arg = new RoutedEventArgs(uTextWithTitle.ContentTextChangedEvent, this);
            this.RaiseEvent(arg);
        }
        /// <summary>
        /// Same sequence as content_TextChanged, for the title: copy into EssayTitle with
        /// IsTitleChanged lowered, then raise TitleTextChanged.
        /// </summary>
        private void title_TextChanged(object sender, TextChangedEventArgs e)
        {
            IsTitleChanged = false;
            this.EssayTitle = this.title.Text;
            IsTitleChanged = true;
            RoutedEventArgs arg = new RoutedEventArgs(uTextWithTitle.TitleTextChangedEvent, this);
            this.RaiseEvent(arg);
        }

        /// <summary>
        /// Hides the action buttons while the body is being edited, then reports the focus to the
        /// parent.
        /// </summary>
        private void content_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            btnChange.Visibility = Visibility.Collapsed;
            btnStick.Visibility = Visibility.Collapsed;
            btnDel.Visibility = Visibility.Collapsed;
            RoutedEventArgs arg = new RoutedEventArgs(uTextWithTitle.ContentGotFocusEvent, this);
            this.RaiseEvent(arg);
        }

        /// <summary>
        /// Reports loss of keyboard focus from the content box without changing any state.
        /// </summary>
        private void content_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            RoutedEventArgs arg = new RoutedEventArgs(uTextWithTitle.ContentLostFocusEvent, this);
            this.RaiseEvent(arg);
        }

        /// <summary>
        /// Forwards any LostFocus that reaches gEssay as GEssayLostFocus.
        /// </summary>
        private void gEssay_LostFocus(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs arg = new RoutedEventArgs(uTextWithTitle.GEssayLostFocusEvent, this);
            this.RaiseEvent(arg);
        }
        /// <summary>
        /// Change notification for GridBackground and EllipseVisibility, which are plain properties
        /// rather than dependency properties.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; otherwise it does nothing.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
