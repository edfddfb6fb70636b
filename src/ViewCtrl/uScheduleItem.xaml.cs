/*
 * Renders one schedule entry as a WPF user control. When the control loads, it takes its
 * ModelScheduleItem from DataContext, and InitData shows or hides panels based on the item's
 * flags, filling in the weekday, date, holiday mark, weather icon, all-day label and done styling.
 * The Loaded handler caches the item in scheduleItemData, and InitData returns early until that
 * has happened; the mFontColor callback, which re-runs InitData, therefore only restyles a loaded
 * control. Hovering reveals the done, detail and delete buttons unless the page is locked or the
 * item is virtual, third or done. Pressing one of them raises a bubbling routed event with this
 * control as its source.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uScheduleItem.xaml 的交互逻辑
    /// </summary>
    public partial class uScheduleItem : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Button backgrounds come from GlobalGdiResources by name. Tooltips and fixed texts are
        /// attached by resource key through ResourceUtils rather than as literal strings. None of
        /// this depends on the data item, so it is done once here, before any DataContext has been
        /// read.
        /// </summary>
        public uScheduleItem()
        {
            InitializeComponent();
            BtnChange.Background = GlobalGdiResources.GetBrush("Ndone");
            BtnDetail.Background = GlobalGdiResources.GetBrush("NTag");
            BtnDel.Background = GlobalGdiResources.GetBrush("Ndel2");

            ResourceUtils.SetDynamicResourceKey(BtnChange, ToolTipProperty, "ButtonDoneTip");
            ResourceUtils.SetDynamicResourceKey(BtnDetail, ToolTipProperty, "ButtonDetailTip");
            ResourceUtils.SetDynamicResourceKey(BtnDel, ToolTipProperty, "ButtonDeleteTaskTip");
            ResourceUtils.SetDynamicResourceKey(TbTipContent, TextBlock.TextProperty, "UnProgrammeText");
            ResourceUtils.SetDynamicResourceKey(TbAllDay, TextBlock.TextProperty, "AllDayText");
        }

        /// <summary>
        /// Item cached by the Loaded handler; it stays null until then. InitData and the mouse
        /// handlers read this field rather than DataContext.
        /// </summary>
        ModelScheduleItem scheduleItemData;

        /// <summary>
        /// DataContext is read only at load time, so a DataContext replaced later is not picked up
        /// by InitData. The null check skips rendering when the context is not a ModelScheduleItem.
        /// </summary>
        private void uScheduleItem_Loaded(object sender, RoutedEventArgs e)
        {
            scheduleItemData = DataContext as ModelScheduleItem;
            if (scheduleItemData != null)
            {
                InitData();
            }
        }

        /// <summary>
        /// Applies the cached item to the visual tree. It can run more than once: at load and again
        /// on every non-null mFontColor change. Each branch therefore sets both the visible and the
        /// collapsed states explicitly, so a repeated call leaves no stale visibility from an
        /// earlier pass.
        /// </summary>
        private void InitData()
        {
            if (scheduleItemData == null)
            {
                return;
            }
            // An item without a schedule shows only the tip text. The date row and schedule grid
            // are collapsed, and none of the styling further down is applied.
            if (!scheduleItemData.has_schedule)
            {
                TbTipContent.Visibility = Visibility.Visible;
                SpScheduleDate.Visibility = Visibility.Collapsed;
                GdSchedule.Visibility = Visibility.Collapsed;
            }
            else
            {
                TbTipContent.Visibility = Visibility.Collapsed;
                SpScheduleDate.Visibility = Visibility.Visible;
                GdSchedule.Visibility = Visibility.Visible;
                // display_time governs only the date row. The all-day and done styling further
                // down still runs when it is false.
                if (scheduleItemData.display_time)
                {
                    SpScheduleDate.Visibility = Visibility.Visible;
                    // Expired items get red weekday and date text. Otherwise both follow
                    // mFontColor, which is a null brush until that property is set.
                    if (scheduleItemData.is_expire)
                    {
                        TbWeek.Foreground = Brushes.Red;
                        TbDate.Foreground = Brushes.Red;
                    }
                    else
                    {
                        TbWeek.Foreground = mFontColor;
                        TbDate.Foreground = mFontColor;
                    }
                    if (scheduleItemData.ScheduleDate.HasValue)
                    {
                        if (scheduleItemData.ScheduleDate.HasValue)
                        {
                            // DayOfWeek formatted with "d" yields its numeric value as text, with
                            // Sunday as 0. For example, a Wednesday gives "3", so case 3 selects
                            // WednesdayText. The cases 0 to 6 cover every DayOfWeek value.
                            var weekoftime = Convert.ToInt32(scheduleItemData.ScheduleDate.Value.DayOfWeek.ToString("d"));
                            switch (weekoftime)
                            {
                                case 0:
                                    {
                                        ResourceUtils.SetDynamicResourceKey(TbWeek, TextBlock.TextProperty, "SundayText");
                                        break;
                                    }
                                case 1:
                                    {
                                        ResourceUtils.SetDynamicResourceKey(TbWeek, TextBlock.TextProperty, "MondayText");
                                        break;
                                    }
                                case 2:
                                    {
                                        ResourceUtils.SetDynamicResourceKey(TbWeek, TextBlock.TextProperty, "TuesdayText");
                                        break;
                                    }
                                case 3:
                                    {
                                        ResourceUtils.SetDynamicResourceKey(TbWeek, TextBlock.TextProperty, "WednesdayText");
                                        break;
                                    }
                                case 4:
                                    {
                                        ResourceUtils.SetDynamicResourceKey(TbWeek, TextBlock.TextProperty, "ThursdayText");
                                        break;
                                    }
                                case 5:
                                    {
                                        ResourceUtils.SetDynamicResourceKey(TbWeek, TextBlock.TextProperty, "FridayText");
                                        break;
                                    }
                                case 6:
                                    {
                                        ResourceUtils.SetDynamicResourceKey(TbWeek, TextBlock.TextProperty, "SaturdayText");
                                        break;
                                    }
                                default:
                                    break;
                            }

                            // Month and day with leading zeros; for example, 5 March becomes
                            // "03-05". The year is not shown.
                            TbDate.Text = scheduleItemData.ScheduleDate.Value.ToString("MM-dd");

                            // The holiday mark only appears when CState.sysArea is set. An
                            // IsHoliday res of -1 hides it, 0 shows "休" in #45D900, and any other
                            // value shows "班" in #FF8800.
                            if (CState.sysArea)
                            {
                                TbHoliday.Visibility = Visibility.Visible;

                                var result = new CMethod().IsHoliday(scheduleItemData.ScheduleDate.Value);
                                if (result.res == -1)
                                {
                                    TbHoliday.Visibility = Visibility.Collapsed;
                                }
                                else if (result.res == 0)
                                {
                                    TbHoliday.Text = "休";
                                    TbHoliday.Foreground = ColorHelper.GetBrush("#45D900");
                                }
                                else
                                {
                                    TbHoliday.Text = "班";
                                    TbHoliday.Foreground = ColorHelper.GetBrush("#FF8800");
                                }
                            }
                            else
                            {
                                TbHoliday.Visibility = Visibility.Collapsed;
                            }

                            // Weather is shown only when the schedule board's DisplayWeather
                            // setting is 1, IsWindows10OrBelow returns false, and the weather list
                            // holds at least one entry. In every other case the icon grid is
                            // collapsed.
                            if (CState.appData.appFixBoard.GetBoardSetting(CString.schedule).DisplayWeather == 1//日程启动天气模块功能
                                && CMethod.IsWindows10OrBelow() == false
                                && CState.appData.weatherList != null && CState.appData.weatherList.Count > 0)
                            {
                                bool isfind = false;
                                // Entries are matched by calendar day, comparing year, month and
                                // day, so the time of day is ignored. The loop does not stop at a
                                // match, so if several entries share the day, the last one decides
                                // the icon. Entries without a date are skipped.
                                foreach (var item in CState.appData.weatherList)
                                {
                                    if (item.weather_date.HasValue)
                                    {
                                        if (item.weather_date.Value.Year == scheduleItemData.ScheduleDate.Value.Year)
                                        {
                                            if (item.weather_date.Value.Month == scheduleItemData.ScheduleDate.Value.Month)
                                            {
                                                if (item.weather_date.Value.Day == scheduleItemData.ScheduleDate.Value.Day)
                                                {
                                                    SetWeatherIcon(item.skycon);
                                                    isfind = true;
                                                }
                                            }
                                        }
                                    }
                                }
                                // Visibility follows whether a date matched, not whether the
                                // skycon was recognised. An unknown code therefore leaves the grid
                                // visible with whatever icon and tooltip it already had.
                                if (!isfind)
                                {
                                    GdWeatherIcon.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    GdWeatherIcon.Visibility = Visibility.Visible;
                                }
                            }
                            else
                            {
                                GdWeatherIcon.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
                else
                {
                    // Overrides the earlier Visible so the date row hides when display_time is
                    // false, while the schedule grid stays shown.
                    SpScheduleDate.Visibility = Visibility.Collapsed;
                }


                // All-day items replace the start and end time text with the all-day label. Timed
                // items show both times and hide the label.
                if (scheduleItemData.is_allday)
                {
                    TbAllDay.Visibility = Visibility.Visible;
                    TbStartTime.Visibility = Visibility.Collapsed;
                    TbEndTime.Visibility = Visibility.Collapsed;
                }
                else
                {
                    TbAllDay.Visibility = Visibility.Collapsed;
                    TbStartTime.Visibility = Visibility.Visible;
                    TbEndTime.Visibility = Visibility.Visible;
                }

                // Done items are drawn in #999999 with strikethrough. Undone items revert to
                // mFontColor and clear the decoration, which matters because InitData can run more
                // than once on the same control.
                if (scheduleItemData.is_done)
                {
                    TbContent.Foreground = ColorHelper.GetBrush("#999999");
                    TbContent.TextDecorations = TextDecorations.Strikethrough;
                }
                else
                {
                    TbContent.Foreground = mFontColor;
                    TbContent.TextDecorations = null;
                }
            }

        }
        /// <summary>
        /// Maps a skycon weather code to a tooltip resource key and a background brush on
        /// GdWeatherIcon. The day and night variants of clear and partly cloudy share one icon.
        /// Codes not listed, including null, fall to the default case and change nothing.
        /// </summary>
        private void SetWeatherIcon(string skycon)
        {
            switch (skycon)
            {
                case "CLEAR_DAY"://晴（白天）/	CLEAR_DAY
                case "CLEAR_NIGHT"://晴（夜间）	/CLEAR_NIGHT
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "ClearDayText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_sunny");
                    break;
                case "PARTLY_CLOUDY_DAY"://多云（白天）/PARTLY_CLOUDY_DAY
                case "PARTLY_CLOUDY_NIGHT"://多云（夜间）/	PARTLY_CLOUDY_NIGHT
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "PartlyCloudyText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_cloudy");
                    break;
                case "CLOUDY"://	阴/CLOUDY
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "CloudyText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_yin");
                    break;
                case "LIGHT_HAZE"://轻度雾霾/LIGHT_HAZE
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "LightHazeText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_lighthaze");
                    break;
                case "MODERATE_HAZE"://中度雾霾/MODERATE_HAZE
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "ModerateHazeText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_midhaze");
                    break;
                case "HEAVY_HAZE"://重度雾霾/HEAVY_HAZE
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "HeavyHazeText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_heavyhaze");
                    break;
                case "LIGHT_RAIN"://小雨/LIGHT_RAIN
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "LightRainText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_lightrain");
                    break;
                case "MODERATE_RAIN"://中雨/MODERATE_RAIN
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "ModerateRainText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_midrain");
                    break;
                case "HEAVY_RAIN"://	大雨/HEAVY_RAIN
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "HeavyRainText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_heavyrain");
                    break;
                case "STORM_RAIN":	//暴雨/	STORM_RAIN
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "StormRainText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_stormrain");
                    break;
                case "FOG"://雾/	FOG
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "FogText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_fog");
                    break;
                case "LIGHT_SNOW"://小雪/LIGHT_SNOW
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "LightSnowText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_lightsnow");
                    break;
                case "MODERATE_SNOW"://中雪/MODERATE_SNOW
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "ModerateSnowText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_midsnow");
                    break;
                case "HEAVY_SNOW"://大雪/HEAVY_SNOW
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "HeavySnowText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_heavysnow");
                    break;
                case "STORM_SNOW"://	暴雪/	STORM_SNOW
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "StormSnowText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_stormsnow");
                    break;
                case "DUST"://浮尘/	DUST
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "DustText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_dust");
                    break;
                case "SAND"://沙尘	SAND
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "SandText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_sand");
                    break;
                case "WIND"://	大风	WIND
                    ResourceUtils.SetDynamicResourceKey(GdWeatherIcon, ToolTipProperty, "WindText");
                    GdWeatherIcon.Background = GlobalGdiResources.GetBrush("weather_wind");
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Action buttons appear only when PageLock is false and the item is neither virtual, third
        /// nor done. scheduleItemData is read directly here, so this depends on the Loaded handler
        /// having cached a non-null item first.
        /// </summary>
        private void uScheduleItem_MouseEnter(object sender, MouseEventArgs e)
        {
            if (this.PageLock || scheduleItemData.is_virtual || scheduleItemData.is_third || scheduleItemData.is_done)
            {
                return;
            }
            BtnChange.Visibility = Visibility.Visible;
            BtnDetail.Visibility = Visibility.Visible;
            BtnDel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the buttons' layout space, so the row does not reflow
        /// as the pointer enters and leaves. Hiding is unconditional, so it also applies to items
        /// that never showed the buttons.
        /// </summary>
        private void uScheduleItem_MouseLeave(object sender, MouseEventArgs e)
        {
            BtnChange.Visibility = Visibility.Hidden;
            BtnDetail.Visibility = Visibility.Hidden;
            BtnDel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Copies the new width into ContentWidth only when it is positive. A zero width during
        /// layout or collapse therefore keeps the last value.
        /// </summary>
        private void uScheduleItem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width > 0)
            {
                var itmewidth = e.NewSize.Width;
                ContentWidth = (itmewidth < 0 ? 0 : itmewidth);
            }
        }

        /// <summary>
        /// A plain CLR property rather than a dependency property. Its setter always raises
        /// PropertyChanged, even when the value has not changed.
        /// </summary>
        public double ContentWidth
        {
            get { return _ContentWidth; }
            set
            {
                _ContentWidth = value;
                this.RaisePropertyChanged("ContentWidth");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with this control as the sender; the null check skips the call
        /// when nobody has subscribed.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this,new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// PageLock defaults to false, so the hover buttons are enabled unless a host sets it.
        /// </summary>
        public static readonly DependencyProperty PageLockProperty =
                             DependencyProperty.Register("PageLock", typeof(bool), typeof(uScheduleItem), new PropertyMetadata(false));

        /// <summary>
        /// Registered with only a change callback, so the default is a null Brush. The callback
        /// re-runs InitData so the new colour reaches every text that uses it.
        /// </summary>
        public static readonly DependencyProperty mFontColorProperty =
                     DependencyProperty.Register("mFontColor", typeof(Brush), typeof(uScheduleItem), new PropertyMetadata(mFontColorropertyChangedCallback));

        /// <summary>
        /// The default is 0, which the callback ignores, so TbContent keeps its XAML font size
        /// until a positive value arrives.
        /// </summary>
        public static readonly DependencyProperty mFontSizeProperty =
                     DependencyProperty.Register("mFontSize", typeof(int), typeof(uScheduleItem), new PropertyMetadata(mFontSizePropertyChangedCallback));

        /// <summary>
        /// Defaults to a Thickness with all four sides zero.
        /// </summary>
        public static readonly DependencyProperty mBoardMarginMainProperty =
                     DependencyProperty.Register("mBoardMarginMain", typeof(Thickness), typeof(uScheduleItem), new PropertyMetadata(new Thickness()));

        /// <summary>
        /// StartTime and EndTime default to null. They are stored as text and are not parsed or
        /// validated in this class.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty =
                     DependencyProperty.Register("StartTime", typeof(string), typeof(uScheduleItem), new PropertyMetadata(null));

        public static readonly DependencyProperty EndTimeProperty =
                     DependencyProperty.Register("EndTime", typeof(string), typeof(uScheduleItem), new PropertyMetadata(null));

        /// <summary>
        /// ScheduleContent defaults to null; setting it refreshes TbContent's tooltip through its
        /// callback.
        /// </summary>
        public static readonly DependencyProperty ScheduleContentProperty =
                     DependencyProperty.Register("ScheduleContent", typeof(string), typeof(uScheduleItem), new PropertyMetadata(ScheduleContentPropertyChangedCallback));
        private double _ContentWidth;

        public bool PageLock
        {
            get { return (bool)GetValue(PageLockProperty); }
            set { SetValue(PageLockProperty, value); }
        }

        public Brush mFontColor
        {
            get { return (Brush)GetValue(mFontColorProperty); }
            set { SetValue(mFontColorProperty, value); }
        }
        /// <summary>
        /// Re-renders the whole item on a colour change so that every foreground using mFontColor
        /// picks up the new brush. A null new value is ignored and leaves the old colours in place.
        /// </summary>
        private static void mFontColorropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var use = sender as uScheduleItem;
            if (use != null)
            {
                var data = e.NewValue as Brush;
                if (data != null)
                {
                    use.InitData();
                }
            }
        }

        public int mFontSize
        {
            get { return (int)GetValue(mFontSizeProperty); }
            set { SetValue(mFontSizeProperty, value); }
        }
        /// <summary>
        /// Convert.ToInt32 unboxes the new value. Zero or negative sizes are ignored, so TbContent
        /// keeps its previous FontSize.
        /// </summary>
        private static void mFontSizePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var use = sender as uScheduleItem;
            if (use != null)
            {
                var data = Convert.ToInt32(e.NewValue);
                if (data > 0)
                {
                    use.TbContent.FontSize = data;
                }
            }
        }

        public Thickness mBoardMarginMain
        {
            get { return (Thickness)GetValue(mBoardMarginMainProperty); }
            set { SetValue(mBoardMarginMainProperty, value); }
        }

        public string StartTime
        {
            get { return (string)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        public string EndTime
        {
            get { return (string)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        public string ScheduleContent
        {
            get { return (string)GetValue(ScheduleContentProperty); }
            set { SetValue(ScheduleContentProperty, value); }
        }
        /// <summary>
        /// Reads DataContext directly rather than the cached field, so it works even before Loaded.
        /// The tooltip is built by CMethod.GetTipBySchedule from the item. It is only set when the
        /// item's modelList is non-null; otherwise the old tooltip stays.
        /// </summary>
        private static void ScheduleContentPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var use = sender as uScheduleItem;
            if (use != null)
            {
                var data = use.DataContext as ModelScheduleItem;
                if (data != null)
                {
                    if (data.modelList != null)
                    {
                        use.TbContent.ToolTip = CMethod.GetTipBySchedule(data);
                    }
                }
            }
        }

        #region From Button Click Event
        /// <summary>
        /// Bubbling routed event raised when the done button is pressed. A parent subscribes
        /// through BtnDoneEx and receives this control as the event source.
        /// </summary>
        public static readonly RoutedEvent BtnDoneEvent = EventManager.RegisterRoutedEvent("BtnDone", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uScheduleItem));
        public event RoutedEventHandler BtnDoneEx
        {
            add { AddHandler(BtnDoneEvent, value); }
            remove { RemoveHandler(BtnDoneEvent, value); }
        }

        /// <summary>
        /// Raised when the delete button is pressed. It bubbles up the element tree in the same way
        /// as the done event.
        /// </summary>
        public static readonly RoutedEvent BtnDeleteEvent = EventManager.RegisterRoutedEvent("BtnDelete", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uScheduleItem));
        public event RoutedEventHandler BtnDeleteEx
        {
            add { AddHandler(BtnDeleteEvent, value); }
            remove { RemoveHandler(BtnDeleteEvent, value); }
        }

        /// <summary>
        /// Raised when the detail button is pressed; handlers attach through BtnDetailEx.
        /// </summary>
        public static readonly RoutedEvent BtnDetailEvent = EventManager.RegisterRoutedEvent("BtnDetail", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uListTodoItem));
        public event RoutedEventHandler BtnDetailEx
        {
            add { AddHandler(BtnDetailEvent, value); }
            remove { RemoveHandler(BtnDetailEvent, value); }
        }

        /// <summary>
        /// One handler serves all three buttons and tells them apart by reference. Because it runs
        /// on PreviewMouseDown, the event fires as soon as any mouse button goes down on the
        /// button, before a normal Click would. e.Handled is never set, so the press continues to
        /// route after the event is raised.
        /// </summary>
        private void BtnOperateHandle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == BtnDel)//刪除事项
            {
                var arg = new RoutedEventArgs(uScheduleItem.BtnDeleteEvent, this);
                RaiseEvent(arg);
            }
            else if (sender == BtnChange)//完成事项
            {
                var arg = new RoutedEventArgs(uScheduleItem.BtnDoneEvent, this);
                RaiseEvent(arg);
            }
            else if (sender == BtnDetail)//查看详情
            {
                var arg = new RoutedEventArgs(uScheduleItem.BtnDetailEvent, this);
                RaiseEvent(arg);
            }
        }

        #endregion
    }
}
