// Stand-in for Syncfusion.SfScheduler.WPF's SfScheduler (the scheduler control).
// A plain stand-in: it lays out the ItemsSource appointments of the displayed range by the
// AppointmentMapping names (each occurrence of a recurring one, through Ical.Net), heads each
// month-view day with the MonthViewSettings selector's template, and raises the events the app handles.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Ical.Net;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using Ical.Net.Evaluation;

namespace Syncfusion.UI.Xaml.Scheduler
{
    /// <summary>
    /// Draws either a six-week month grid or day columns with a time ruler and an all-day strip for
    /// the range around DisplayDate. Appointments come from ItemsSource items, read by reflection
    /// through the AppointmentMapping property names, and Ical.Net expands recurrence rules.
    /// Property, item and collection changes all queue a single redraw on the dispatcher. Mouse
    /// handlers on each drawn cell area raise the tap, context-menu, drag and resize events. The
    /// drag and resize state kept in fields holds off redraws until the gesture ends. Unlike
    /// Syncfusion's control, it shows no appointment editor and does not move or resize the data
    /// itself; it only raises the events.
    /// </summary>
    public class SfScheduler : Control
    {
        /// <summary>
        /// The dependency property fields are private in this stub, while Syncfusion's SfScheduler
        /// exposes them as public static fields.
        /// </summary>
        private static readonly DependencyProperty ViewTypeProperty =
            DependencyProperty.Register("ViewType", typeof(SchedulerViewType), typeof(SfScheduler),
                new PropertyMetadata(SchedulerViewType.Month, OnViewChanged));

        private static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(SfScheduler),
                new PropertyMetadata(null, OnItemsSourceChanged));

        private static readonly DependencyProperty DisplayDateProperty =
            DependencyProperty.Register("DisplayDate", typeof(DateTime), typeof(SfScheduler),
                new PropertyMetadata(DateTime.Today, OnViewChanged));

        private static readonly DependencyProperty FirstDayOfWeekProperty =
            DependencyProperty.Register("FirstDayOfWeek", typeof(DayOfWeek), typeof(SfScheduler),
                new PropertyMetadata(DayOfWeek.Sunday, OnViewChanged));

        private static readonly DependencyProperty AppointmentMappingProperty =
            DependencyProperty.Register("AppointmentMapping", typeof(AppointmentMapping), typeof(SfScheduler),
                new PropertyMetadata(null, OnItemsSourceChanged));

        private static readonly DependencyProperty CellContextMenuProperty =
            DependencyProperty.Register("CellContextMenu", typeof(ContextMenu), typeof(SfScheduler),
                new PropertyMetadata(null));

        private static readonly DependencyProperty AppointmentContextMenuProperty =
            DependencyProperty.Register("AppointmentContextMenu", typeof(ContextMenu), typeof(SfScheduler),
                new PropertyMetadata(null));

        private const double SlotHeight = 40;
        private const double RulerWidth = 56;

        private readonly Grid root = new Grid();
        private readonly SchedulerHeaderControl header = CellTemplate.Apply(new SchedulerHeaderControl());
        private readonly TextBlock headerText = new TextBlock();
        private readonly StackPanel viewButtons = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly Border body = new Border();
        // Where each drawn cell area sits and which time a point in it stands for (drops).
        private readonly List<KeyValuePair<FrameworkElement, Func<Point, DateTime>>> timeAreas = new List<KeyValuePair<FrameworkElement, Func<Point, DateTime>>>();
        private readonly List<INotifyPropertyChanged> watchedItems = new List<INotifyPropertyChanged>();
        private readonly Dictionary<string, PropertyInfo> propertyCache = new Dictionary<string, PropertyInfo>();
        private INotifyCollectionChanged watchedCollection;
        private bool rebuildQueued;
        private bool viewChangePending;
        private Brush textBrush;
        private Brush lineBrush;

        // Appointment drag state: the pressed appointment, where it was pressed, and whether it moves.
        private ScheduleAppointment pressedAppointment;
        private Point pressPoint;
        private bool dragging;
        // Appointment resize state: -1 while moving its start, 1 while moving its end.
        private int resizeEdge;
        private double slotMinutes = 60;
        // The timed day columns (resizes end on them).
        private readonly List<KeyValuePair<FrameworkElement, Func<Point, DateTime>>> slotAreas = new List<KeyValuePair<FrameworkElement, Func<Point, DateTime>>>();
        // The time of the cell the dragged appointment was pressed on, and the days views' all-day strip.
        private DateTime pressTime;
        private AllDayAppointmentViewControl allDayStrip;

        public SfScheduler()
        {
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            root.SetBinding(Panel.BackgroundProperty, new Binding { Path = new PropertyPath(BackgroundProperty), Source = this });
            BuildHeader();
            Grid.SetRow(body, 1);
            root.Children.Add(body);
            AddVisualChild(root);

            DaysViewSettings.Changed += () => Rebuild(false);
            Loaded += (s, e) => Rebuild(true);
            root.PreviewMouseMove += Root_PreviewMouseMove;
            root.PreviewMouseLeftButtonUp += Root_PreviewMouseLeftButtonUp;
            root.LostMouseCapture += (s, e) => EndGesture();
        }

        public SchedulerViewType ViewType
        {
            get { return (SchedulerViewType)GetValue(ViewTypeProperty); }
            set { SetValue(ViewTypeProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DateTime DisplayDate
        {
            get { return (DateTime)GetValue(DisplayDateProperty); }
            set { SetValue(DisplayDateProperty, value); }
        }

        public DayOfWeek FirstDayOfWeek
        {
            get { return (DayOfWeek)GetValue(FirstDayOfWeekProperty); }
            set { SetValue(FirstDayOfWeekProperty, value); }
        }

        public AppointmentMapping AppointmentMapping
        {
            get { return (AppointmentMapping)GetValue(AppointmentMappingProperty); }
            set { SetValue(AppointmentMappingProperty, value); }
        }

        public ContextMenu CellContextMenu
        {
            get { return (ContextMenu)GetValue(CellContextMenuProperty); }
            set { SetValue(CellContextMenuProperty, value); }
        }

        public ContextMenu AppointmentContextMenu
        {
            get { return (ContextMenu)GetValue(AppointmentContextMenuProperty); }
            set { SetValue(AppointmentContextMenuProperty, value); }
        }

        public DaysViewSettings DaysViewSettings { get; } = new DaysViewSettings();

        // The view parts the app reads by reflection (the all-day area's extent, when it handles a drop).
        private ScrollPanel ScrollPanel { get; } = new ScrollPanel();

        /// <summary>
        /// Never read by this stub, which draws every timeline view as plain day columns;
        /// Syncfusion's control lays its timeline views out by these settings.
        /// </summary>
        public TimelineViewSettings TimelineViewSettings { get; } = new TimelineViewSettings();

        /// <summary>
        /// Never read by this stub: dragging and resizing here behave the same whatever these
        /// settings hold.
        /// </summary>
        public DragDropSettings DragDropSettings { get; } = new DragDropSettings();

        public MonthViewSettings MonthViewSettings { get; set; } = new MonthViewSettings();

        public event EventHandler<SchedulerContextMenuOpeningEventArgs> SchedulerContextMenuOpening;
        public event EventHandler<AppointmentResizingEventArgs> AppointmentResizing;
        public event EventHandler<AppointmentDragOverEventArgs> AppointmentDragOver;
        public event EventHandler<AppointmentDragStartingEventArgs> AppointmentDragStarting;
        public event EventHandler<AppointmentDroppingEventArgs> AppointmentDropping;
        /// <summary>
        /// Raised here with empty arguments (see the tap handler), whereas Syncfusion's
        /// AppointmentTappedArgs carries the tapped appointment.
        /// </summary>
        public event EventHandler<AppointmentTappedArgs> AppointmentTapped;
        public event EventHandler<HeaderTappedEventArgs> HeaderTapped;
        public event EventHandler<CellTappedEventArgs> CellTapped;
        public event EventHandler<CellDoubleTappedEventArgs> CellDoubleTapped;
        public event EventHandler<ViewChangedEventArgs> ViewChanged;
        /// <summary>
        /// Never raised by this stub, which has no appointment editor; a double tap only raises
        /// CellDoubleTapped, while Syncfusion's control opens its built-in editor on a double tap
        /// by default.
        /// </summary>
        public event EventHandler<AppointmentEditorClosingEventArgs> AppointmentEditorClosing;

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return root;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            root.Measure(constraint);
            return root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        private static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SfScheduler)d).Rebuild(true);
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SfScheduler)d).Rebuild(false);
        }

        /// <summary>
        /// Redraws once the current changes are done; several changes in a row draw once.
        /// </summary>
        private void Rebuild(bool viewChanged)
        {
            viewChangePending |= viewChanged;
            if (rebuildQueued)
            {
                return;
            }
            rebuildQueued = true;
            Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(DoRebuild));
        }

        private void DoRebuild()
        {
            rebuildQueued = false;
            if (dragging || resizeEdge != 0)
            {
                // Drawn again when the drag or resize ends.
                return;
            }
            WatchItems();
            bool dark = (Syncfusion.SfSkinManager.SfSkinManager.GetTheme(this)?.ThemeName ?? "").IndexOf("Dark", StringComparison.OrdinalIgnoreCase) >= 0;
            textBrush = dark ? new SolidColorBrush(Color.FromRgb(0xE6, 0xE6, 0xE6)) : Foreground;
            lineBrush = dark ? new SolidColorBrush(Color.FromArgb(0x40, 0xFF, 0xFF, 0xFF)) : new SolidColorBrush(Color.FromRgb(0xD0, 0xD0, 0xD0));
            headerText.Foreground = textBrush;

            List<DateTime> dates = GetVisibleDates();
            DateTime rangeStart = dates[0];
            DateTime rangeEnd = dates[dates.Count - 1].AddDays(1);
            List<ScheduleAppointment> appointments = ReadAppointments(rangeStart, rangeEnd)
                .Where(a => a.StartTime < rangeEnd && DayEnd(a) > rangeStart)
                .OrderByDescending(a => a.IsAllDay)
                .ThenBy(a => a.StartTime)
                .ToList();

            timeAreas.Clear();
            slotAreas.Clear();
            headerText.Text = GetHeaderText(dates);
            foreach (Button button in viewButtons.Children)
            {
                button.FontWeight = (SchedulerViewType)button.Tag == ViewType ? FontWeights.Bold : FontWeights.Normal;
            }
            if (ViewType == SchedulerViewType.Month)
            {
                body.Child = BuildMonthView(dates, appointments);
            }
            else
            {
                body.Child = BuildDaysView(dates, appointments);
            }

            if (viewChangePending)
            {
                viewChangePending = false;
                ViewChanged?.Invoke(this, new ViewChangedEventArgs());
            }
        }

        /// <summary>
        /// The days the current view shows: the month's weeks (six rows), one week, the work
        /// days of that week, or one day.
        /// </summary>
        private List<DateTime> GetVisibleDates()
        {
            DateTime date = DisplayDate.Date;
            DateTime weekStart = date.AddDays(-(((int)date.DayOfWeek - (int)FirstDayOfWeek + 7) % 7));
            var dates = new List<DateTime>();
            switch (ViewType)
            {
                case SchedulerViewType.Month:
                    DateTime first = new DateTime(date.Year, date.Month, 1);
                    DateTime start = first.AddDays(-(((int)first.DayOfWeek - (int)FirstDayOfWeek + 7) % 7));
                    for (int i = 0; i < 42; i++)
                    {
                        dates.Add(start.AddDays(i));
                    }
                    break;
                case SchedulerViewType.Week:
                // Timeline views get the same dates as the week views and are drawn by
                // BuildDaysView with time running down the columns, unlike Syncfusion's timeline
                // views, which run time across horizontally.
                case SchedulerViewType.TimelineWeek:
                    for (int i = 0; i < 7; i++)
                    {
                        dates.Add(weekStart.AddDays(i));
                    }
                    break;
                case SchedulerViewType.TimelineWorkWeek:
                    for (int i = 0; i < 7; i++)
                    {
                        DateTime d = weekStart.AddDays(i);
                        if (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday)
                        {
                            dates.Add(d);
                        }
                    }
                    break;
                default:
                    dates.Add(date);
                    break;
            }
            return dates;
        }

        private string GetHeaderText(List<DateTime> dates)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            if (ViewType == SchedulerViewType.Month)
            {
                return DisplayDate.ToString(culture.DateTimeFormat.YearMonthPattern, culture);
            }
            if (dates.Count == 1)
            {
                return dates[0].ToString(culture.DateTimeFormat.LongDatePattern, culture);
            }
            return dates[0].ToString(culture.DateTimeFormat.MonthDayPattern, culture) + " - " + dates[dates.Count - 1].ToString(culture.DateTimeFormat.ShortDatePattern, culture);
        }

        /// <summary>
        /// Moves the displayed range one view back or forward.
        /// </summary>
        private void Navigate(int direction)
        {
            switch (ViewType)
            {
                case SchedulerViewType.Month:
                    DisplayDate = DisplayDate.AddMonths(direction);
                    break;
                case SchedulerViewType.Day:
                case SchedulerViewType.TimelineDay:
                    DisplayDate = DisplayDate.AddDays(direction);
                    break;
                default:
                    DisplayDate = DisplayDate.AddDays(7 * direction);
                    break;
            }
        }

        private void BuildHeader()
        {
            var panel = new DockPanel { Margin = new Thickness(4, 2, 4, 2), LastChildFill = true };
            var previous = MakeHeaderButton("\u2039", (s, e) => Navigate(-1));
            var next = MakeHeaderButton("\u203A", (s, e) => Navigate(1));
            foreach (var pair in new[] { new KeyValuePair<string, SchedulerViewType>("Day", SchedulerViewType.Day), new KeyValuePair<string, SchedulerViewType>("Week", SchedulerViewType.Week), new KeyValuePair<string, SchedulerViewType>("Month", SchedulerViewType.Month) })
            {
                SchedulerViewType viewType = pair.Value;
                Button button = MakeHeaderButton(pair.Key, (s, e) => ViewType = viewType);
                button.Tag = viewType;
                viewButtons.Children.Add(button);
            }
            DockPanel.SetDock(previous, Dock.Left);
            DockPanel.SetDock(next, Dock.Left);
            DockPanel.SetDock(viewButtons, Dock.Right);
            panel.Children.Add(previous);
            panel.Children.Add(next);
            panel.Children.Add(viewButtons);
            headerText.VerticalAlignment = VerticalAlignment.Center;
            headerText.FontSize = 15;
            headerText.Margin = new Thickness(8, 0, 8, 0);
            headerText.MouseLeftButtonUp += (s, e) => HeaderTapped?.Invoke(this, new HeaderTappedEventArgs());
            panel.Children.Add(headerText);
            header.Content = panel;
            root.Children.Add(header);
        }

        private Button MakeHeaderButton(string text, RoutedEventHandler click)
        {
            var button = new Button
            {
                Content = text,
                Padding = new Thickness(6, 0, 6, 0),
                Margin = new Thickness(1, 0, 1, 0),
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Cursor = Cursors.Hand,
                Focusable = false
            };
            button.SetBinding(Control.ForegroundProperty, new Binding("Foreground") { Source = headerText });
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Six weeks of day cells, each listing the appointments that touch that day.
        /// </summary>
        private FrameworkElement BuildMonthView(List<DateTime> dates, List<ScheduleAppointment> appointments)
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int i = 0; i < 6; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }
            for (int i = 0; i < 7; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.Children.Add(MakeDayName(dates[i], 0, i));
            }
            for (int i = 0; i < dates.Count; i++)
            {
                DateTime date = dates[i];
                var cell = CellTemplate.Apply(new MonthCell
                {
                    DateTime = date,
                    DateText = date.Day.ToString(CultureInfo.CurrentCulture),
                    BorderBrush = lineBrush,
                    BorderThickness = new Thickness(0, 1, i % 7 == 6 ? 0 : 1, 0),
                    ClipToBounds = true
                });
                var stack = new StackPanel();
                FrameworkElement dayHeader = new TextBlock { Text = cell.DateText, Margin = new Thickness(4, 2, 4, 2) };
                // A selector's template replaces the day number; it binds to what the selector wrote into the cell.
                DataTemplate dayTemplate = MonthViewSettings?.MonthCellTemplateSelector?.SelectTemplate(date, cell);
                if (dayTemplate?.LoadContent() is FrameworkElement templated)
                {
                    templated.DataContext = cell;
                    dayHeader = templated;
                }
                TextElement.SetForeground(dayHeader, textBrush);
                TextElement.SetFontWeight(dayHeader, date == DateTime.Today ? FontWeights.Bold : FontWeights.Normal);
                dayHeader.Opacity = date.Month == DisplayDate.Month ? 1 : 0.45;
                stack.Children.Add(dayHeader);
                foreach (ScheduleAppointment appointment in appointments.Where(a => a.StartTime < date.AddDays(1) && DayEnd(a) > date))
                {
                    stack.Children.Add(MakeChip(appointment, true));
                }
                cell.Content = stack;
                Grid.SetRow(cell, i / 7 + 1);
                Grid.SetColumn(cell, i % 7);
                HookCell(cell, p => date);
                grid.Children.Add(cell);
            }
            return grid;
        }

        /// <summary>
        /// Day columns with a time ruler from StartHour to EndHour in TimeInterval steps, and an
        /// all-day strip above them for all-day and multi-day appointments.
        /// </summary>
        private FrameworkElement BuildDaysView(List<DateTime> dates, List<ScheduleAppointment> appointments)
        {
            double startHour = DaysViewSettings.StartHour;
            double endHour = DaysViewSettings.EndHour;
            if (startHour < 0 || endHour > 24 || endHour <= startHour)
            {
                startHour = 0;
                endHour = 24;
            }
            double intervalMinutes = DaysViewSettings.TimeInterval.TotalMinutes > 0 ? DaysViewSettings.TimeInterval.TotalMinutes : 60;
            int slotCount = (int)Math.Ceiling((endHour - startHour) * 60 / intervalMinutes);
            slotMinutes = intervalMinutes;

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(RulerWidth) });
            var slotsGrid = new Grid();
            slotsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(RulerWidth) });
            var ruler = new StackPanel();
            slotsGrid.Children.Add(ruler);
            for (int i = 0; i < slotCount; i++)
            {
                DateTime time = DateTime.Today.AddHours(startHour).AddMinutes(i * intervalMinutes);
                ruler.Children.Add(CellTemplate.Apply(new TimeRulerCell
                {
                    Height = SlotHeight,
                    BorderBrush = lineBrush,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Content = new TextBlock { Text = time.ToString(DaysViewSettings.TimeRulerFormat ?? "HH:mm", CultureInfo.CurrentCulture), Foreground = textBrush, Margin = new Thickness(4, 2, 4, 0), FontSize = 11 }
                }));
            }

            var allDay = CellTemplate.Apply(new AllDayAppointmentViewControl { BorderBrush = lineBrush, BorderThickness = new Thickness(0, 1, 0, 1), MinHeight = 25 });
            allDayStrip = allDay;
            var allDayGrid = new Grid();
            allDayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(RulerWidth) });
            allDay.Content = allDayGrid;
            Grid.SetRow(allDay, 1);
            Grid.SetColumnSpan(allDay, dates.Count + 1);
            grid.Children.Add(allDay);

            for (int c = 0; c < dates.Count; c++)
            {
                DateTime date = dates[c];
                DateTime visibleStart = date.AddHours(startHour);
                DateTime visibleEnd = date.AddHours(endHour);
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                slotsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                allDayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.Children.Add(MakeDayName(date, 0, c + 1));

                // All-day and multi-day appointments of this day.
                var dayStrip = new Border { Background = Brushes.Transparent, BorderBrush = lineBrush, BorderThickness = new Thickness(1, 0, 0, 0) };
                var stripStack = new StackPanel();
                foreach (ScheduleAppointment appointment in appointments.Where(a => IsInAllDayStrip(a) && a.StartTime < date.AddDays(1) && DayEnd(a) > date))
                {
                    stripStack.Children.Add(MakeChip(appointment, false));
                }
                dayStrip.Child = stripStack;
                Grid.SetColumn(dayStrip, c + 1);
                allDayGrid.Children.Add(dayStrip);
                HookCell(dayStrip, p => date);

                // Time slots, with the timed appointments laid over them in side-by-side lanes.
                var column = new Grid { Background = Brushes.Transparent };
                var slots = new StackPanel();
                for (int i = 0; i < slotCount; i++)
                {
                    slots.Children.Add(CellTemplate.Apply(new TimeSlotCell { Height = SlotHeight, BorderBrush = lineBrush, BorderThickness = new Thickness(1, 0, 0, 1) }));
                }
                column.Children.Add(slots);
                List<ScheduleAppointment> timed = appointments.Where(a => !IsInAllDayStrip(a) && a.StartTime < visibleEnd && DayEnd(a) > visibleStart).ToList();
                var laneEnds = new List<DateTime>();
                var lanes = new List<int>();
                foreach (ScheduleAppointment appointment in timed)
                {
                    // A short appointment is drawn half a slot high, so it holds its lane that long.
                    DateTime laneEnd = appointment.StartTime.AddMinutes(Math.Max((appointment.EndTime - appointment.StartTime).TotalMinutes, intervalMinutes / 2));
                    int lane = laneEnds.FindIndex(end => end <= appointment.StartTime);
                    if (lane < 0)
                    {
                        lane = laneEnds.Count;
                        laneEnds.Add(laneEnd);
                    }
                    else
                    {
                        laneEnds[lane] = laneEnd;
                    }
                    lanes.Add(lane);
                }
                var laneGrid = new Grid();
                for (int l = 0; l < Math.Max(1, laneEnds.Count); l++)
                {
                    laneGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }
                for (int i = 0; i < timed.Count; i++)
                {
                    ScheduleAppointment appointment = timed[i];
                    DateTime from = appointment.StartTime < visibleStart ? visibleStart : appointment.StartTime;
                    DateTime to = appointment.EndTime > visibleEnd ? visibleEnd : appointment.EndTime;
                    FrameworkElement chip = MakeResizableChip(appointment);
                    chip.VerticalAlignment = VerticalAlignment.Top;
                    chip.Margin = new Thickness(2, (from - visibleStart).TotalMinutes / intervalMinutes * SlotHeight, 2, 0);
                    chip.Height = Math.Max(SlotHeight / 2, (to - from).TotalMinutes / intervalMinutes * SlotHeight);
                    Grid.SetColumn(chip, lanes[i]);
                    laneGrid.Children.Add(chip);
                }
                column.Children.Add(laneGrid);
                Grid.SetColumn(column, c + 1);
                slotsGrid.Children.Add(column);
                Func<Point, DateTime> slotTime = p => visibleStart.AddMinutes(Math.Floor(p.Y / SlotHeight) * intervalMinutes);
                HookCell(column, slotTime);
                slotAreas.Add(new KeyValuePair<FrameworkElement, Func<Point, DateTime>>(column, slotTime));
            }

            var scroll = new ScrollViewer { Content = slotsGrid, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            Grid.SetRow(scroll, 2);
            Grid.SetColumnSpan(scroll, dates.Count + 1);
            grid.Children.Add(scroll);
            return grid;
        }

        private TextBlock MakeDayName(DateTime date, int row, int column)
        {
            var text = new TextBlock
            {
                Text = ViewType == SchedulerViewType.Month
                    ? CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(date.DayOfWeek)
                    : CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(date.DayOfWeek) + " " + date.Day.ToString(CultureInfo.CurrentCulture),
                Foreground = textBrush,
                Margin = new Thickness(4, 4, 4, 4),
                HorizontalAlignment = HorizontalAlignment.Center,
                FontWeight = date == DateTime.Today ? FontWeights.Bold : FontWeights.Normal
            };
            Grid.SetRow(text, row);
            Grid.SetColumn(text, column);
            return text;
        }

        /// <summary>
        /// One appointment: its subject (after its start time when it has one) on its background.
        /// </summary>
        private FrameworkElement MakeChip(ScheduleAppointment appointment, bool showTime)
        {
            string text = appointment.Subject ?? "";
            if (showTime && !appointment.IsAllDay && appointment.StartTime.TimeOfDay != TimeSpan.Zero)
            {
                text = appointment.StartTime.ToString("HH:mm", CultureInfo.CurrentCulture) + " " + text;
            }
            return new Border
            {
                Tag = appointment,
                Background = appointment.AppointmentBackground ?? new SolidColorBrush(Color.FromRgb(0x2F, 0x7C, 0xF6)),
                CornerRadius = new CornerRadius(2),
                Margin = new Thickness(2, 1, 2, 1),
                Padding = new Thickness(4, 1, 4, 1),
                Cursor = Cursors.Hand,
                Child = new TextBlock
                {
                    Text = text,
                    Foreground = appointment.Foreground ?? Brushes.White,
                    FontSize = 12,
                    TextTrimming = TextTrimming.CharacterEllipsis
                }
            };
        }

        /// <summary>
        /// A timed appointment with grips at its top and bottom edges that move its start and end.
        /// </summary>
        private FrameworkElement MakeResizableChip(ScheduleAppointment appointment)
        {
            var holder = new Grid { Tag = appointment };
            holder.Children.Add(MakeChip(appointment, false));
            holder.Children.Add(new Border { Name = "ResizeStart", Tag = appointment, Height = 4, VerticalAlignment = VerticalAlignment.Top, Background = Brushes.Transparent, Cursor = Cursors.SizeNS });
            holder.Children.Add(new Border { Name = "ResizeEnd", Tag = appointment, Height = 4, VerticalAlignment = VerticalAlignment.Bottom, Background = Brushes.Transparent, Cursor = Cursors.SizeNS });
            return holder;
        }

        /// <summary>
        /// Taps, double taps, context menus and appointment drags on a cell area; timeAt gives the
        /// time at a point of the area.
        /// </summary>
        private void HookCell(FrameworkElement area, Func<Point, DateTime> timeAt)
        {
            timeAreas.Add(new KeyValuePair<FrameworkElement, Func<Point, DateTime>>(area, timeAt));
            area.MouseLeftButtonDown += (s, e) =>
            {
                ScheduleAppointment appointment = FindAppointment(e.OriginalSource as DependencyObject, area);
                DateTime time = timeAt(e.GetPosition(area));
                if (e.ClickCount == 2)
                {
                    pressedAppointment = null;
                    CellDoubleTapped?.Invoke(this, new CellDoubleTappedEventArgs { Appointment = appointment, DateTime = time });
                    e.Handled = true;
                    return;
                }
                int edge = e.OriginalSource is FrameworkElement grip ? (grip.Name == "ResizeStart" ? -1 : grip.Name == "ResizeEnd" ? 1 : 0) : 0;
                if (appointment != null && edge != 0)
                {
                    var starting = new AppointmentResizingEventArgs { Action = ResizeAction.Start, Appointment = appointment, StartTime = appointment.StartTime, EndTime = appointment.EndTime };
                    AppointmentResizing?.Invoke(this, starting);
                    if (starting.CanContinueResize)
                    {
                        pressedAppointment = appointment;
                        resizeEdge = edge;
                        Mouse.OverrideCursor = Cursors.SizeNS;
                        root.CaptureMouse();
                    }
                    e.Handled = true;
                }
                else if (appointment != null)
                {
                    pressedAppointment = appointment;
                    pressPoint = e.GetPosition(root);
                    pressTime = time;
                    // The arguments are left empty here, so handlers cannot read the tapped
                    // appointment from them as they can in Syncfusion's control.
                    AppointmentTapped?.Invoke(this, new AppointmentTappedArgs());
                    e.Handled = true;
                }
                else
                {
                    // Also raised with empty arguments, while Syncfusion's CellTappedEventArgs
                    // carries the tapped cell's date.
                    CellTapped?.Invoke(this, new CellTappedEventArgs());
                }
            };
            area.MouseRightButtonUp += (s, e) =>
            {
                ScheduleAppointment appointment = FindAppointment(e.OriginalSource as DependencyObject, area);
                if (OpenContextMenu(appointment, timeAt(e.GetPosition(area))))
                {
                    e.Handled = true;
                }
            };
        }

        private static ScheduleAppointment FindAppointment(DependencyObject source, FrameworkElement area)
        {
            while (source != null && source != area)
            {
                if (source is FrameworkElement element && element.Tag is ScheduleAppointment appointment)
                {
                    return appointment;
                }
                source = source is Visual || source is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            }
            return null;
        }

        /// <summary>
        /// Raises SchedulerContextMenuOpening with the menu for an appointment or an empty cell and,
        /// unless cancelled, opens that menu with the menu info as its DataContext.
        /// </summary>
        private bool OpenContextMenu(ScheduleAppointment appointment, DateTime time)
        {
            ContextMenu menu = appointment != null ? AppointmentContextMenu : CellContextMenu;
            if (menu == null)
            {
                return false;
            }
            var info = new SchedulerContextMenuInfo { Appointment = appointment, DateTime = time };
            var args = new SchedulerContextMenuOpeningEventArgs { MenuInfo = info, ContextMenu = menu };
            SchedulerContextMenuOpening?.Invoke(this, args);
            if (args.Cancel || args.ContextMenu == null)
            {
                return true;
            }
            args.ContextMenu.DataContext = info;
            args.ContextMenu.PlacementTarget = this;
            args.ContextMenu.Placement = PlacementMode.MousePoint;
            args.ContextMenu.IsOpen = true;
            return true;
        }

        private void Root_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (resizeEdge != 0)
            {
                return;
            }
            if (pressedAppointment == null || e.LeftButton != MouseButtonState.Pressed)
            {
                pressedAppointment = dragging ? pressedAppointment : null;
                return;
            }
            Point point = e.GetPosition(root);
            if (!dragging)
            {
                if (Math.Abs(point.X - pressPoint.X) < SystemParameters.MinimumHorizontalDragDistance
                    && Math.Abs(point.Y - pressPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }
                var starting = new AppointmentDragStartingEventArgs { Appointment = pressedAppointment };
                AppointmentDragStarting?.Invoke(this, starting);
                if (starting.Cancel)
                {
                    pressedAppointment = null;
                    return;
                }
                dragging = true;
                Mouse.OverrideCursor = Cursors.SizeAll;
                root.CaptureMouse();
            }
            // A drop at a point no lower than this is on the all-day area. The month view has no strip of its
            // own: its day cells take an all-day appointment whole and a timed one at its time of day.
            ScrollPanel.MainView.ViewControl.AllDayPanelHeight = ViewType != SchedulerViewType.Month
                ? allDayStrip.TranslatePoint(new Point(0, allDayStrip.ActualHeight), this).Y
                : (pressedAppointment.IsAllDay ? ActualHeight : 0);
            AppointmentDragOver?.Invoke(this, new AppointmentDragOverEventArgs { DraggingPoint = e.GetPosition(this) });
        }

        private void Root_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!dragging && resizeEdge == 0)
            {
                pressedAppointment = null;
                return;
            }
            ScheduleAppointment appointment = pressedAppointment;
            int edge = resizeEdge;
            DateTime? time = TimeAt(edge != 0 ? slotAreas : timeAreas, e);
            EndGesture();
            e.Handled = true;
            if (time.HasValue && edge != 0)
            {
                // The moved edge snaps to the slot under the pointer and stays a slot from the other.
                TimeSpan slot = TimeSpan.FromMinutes(slotMinutes);
                DateTime start = appointment.StartTime;
                DateTime end = appointment.EndTime;
                if (edge < 0)
                {
                    start = time.Value < end ? time.Value : end - slot;
                }
                else
                {
                    end = time.Value + slot > start ? time.Value + slot : start + slot;
                }
                AppointmentResizing?.Invoke(this, new AppointmentResizingEventArgs { Action = ResizeAction.Complete, Appointment = appointment, StartTime = start, EndTime = end });
            }
            else if (time.HasValue)
            {
                // The handlers move the item; its change notifications redraw it. A month cell is a day: the
                // appointment moves by the days dragged and keeps its time of day.
                DateTime dropTime = ViewType == SchedulerViewType.Month ? appointment.StartTime + (time.Value.Date - pressTime.Date) : time.Value;
                // This stub only raises the event and leaves moving the item to the handlers;
                // Syncfusion's control moves the appointment itself when the drop is not
                // cancelled.
                AppointmentDropping?.Invoke(this, new AppointmentDroppingEventArgs { Appointment = appointment, DropTime = dropTime });
            }
            Rebuild(false);
        }

        /// <summary>
        /// The time at the pointer in the first of the areas it is over, or null.
        /// </summary>
        private static DateTime? TimeAt(List<KeyValuePair<FrameworkElement, Func<Point, DateTime>>> areas, MouseEventArgs e)
        {
            foreach (KeyValuePair<FrameworkElement, Func<Point, DateTime>> area in areas)
            {
                Point point = e.GetPosition(area.Key);
                if (area.Key.IsVisible && point.X >= 0 && point.Y >= 0 && point.X < area.Key.ActualWidth && point.Y < area.Key.ActualHeight)
                {
                    return area.Value(point);
                }
            }
            return null;
        }

        private void EndGesture()
        {
            if (!dragging && resizeEdge == 0)
            {
                return;
            }
            dragging = false;
            resizeEdge = 0;
            pressedAppointment = null;
            Mouse.OverrideCursor = null;
            if (root.IsMouseCaptured)
            {
                root.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Shown in the all-day strip: all-day appointments and those lasting a day or more.
        /// </summary>
        private static bool IsInAllDayStrip(ScheduleAppointment appointment)
        {
            return appointment.IsAllDay || appointment.EndTime - appointment.StartTime >= TimeSpan.FromDays(1);
        }

        /// <summary>
        /// The end used to find an appointment's days: an all-day appointment covers its whole
        /// last day, and a zero-length one still shows at its start.
        /// </summary>
        private static DateTime DayEnd(ScheduleAppointment appointment)
        {
            if (appointment.IsAllDay)
            {
                return (appointment.EndTime > appointment.StartTime ? appointment.EndTime.AddTicks(-1) : appointment.StartTime).Date.AddDays(1);
            }
            return appointment.EndTime > appointment.StartTime ? appointment.EndTime : appointment.StartTime.AddTicks(1);
        }

        /// <summary>
        /// The ItemsSource items as appointments, read through the AppointmentMapping names; a recurring
        /// item gives one for each occurrence from rangeStart until before rangeEnd.
        /// </summary>
        private List<ScheduleAppointment> ReadAppointments(DateTime rangeStart, DateTime rangeEnd)
        {
            var list = new List<ScheduleAppointment>();
            if (ItemsSource == null)
            {
                return list;
            }
            AppointmentMapping mapping = AppointmentMapping ?? new AppointmentMapping();
            foreach (object item in ItemsSource)
            {
                if (item == null)
                {
                    continue;
                }
                object start = Read(item, mapping.StartTime);
                object end = Read(item, mapping.EndTime);
                if (!(start is DateTime startTime))
                {
                    continue;
                }
                TimeSpan length = (end is DateTime endTime ? endTime : startTime) - startTime;
                string rule = Read(item, mapping.RecurrenceRule) as string;
                List<DateTime> starts = string.IsNullOrEmpty(rule) ? new List<DateTime> { startTime } : GetOccurrences(rule, startTime, rangeStart - length, rangeEnd);
                // An occurrence on an exception date is not drawn.
                List<DateTime> exceptions = (Read(item, mapping.RecurrenceExceptions) as IEnumerable)?.OfType<DateTime>().Select(d => d.Date).ToList() ?? new List<DateTime>();
                foreach (DateTime occurrence in starts.Where(s => string.IsNullOrEmpty(rule) || !exceptions.Contains(s.Date)))
                {
                    list.Add(new ScheduleAppointment
                    {
                        Data = item,
                        Subject = Read(item, mapping.Subject)?.ToString(),
                        StartTime = occurrence,
                        EndTime = occurrence + length,
                        IsAllDay = Read(item, mapping.IsAllDay) is bool allDay && allDay,
                        AppointmentBackground = ToBrush(Read(item, mapping.AppointmentBackground)),
                        Foreground = ToBrush(Read(item, mapping.Foreground))
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// The starts of a rule's occurrences from from until before to, by Ical.Net, with start as the
        /// first one in the machine's time zone (so a UTC UNTIL is compared in local time); a rule that
        /// can never occur has none.
        /// </summary>
        private static List<DateTime> GetOccurrences(string rule, DateTime start, DateTime from, DateTime to)
        {
            string zone = TimeZoneInfo.Local.Id;
            var calendarEvent = new CalendarEvent { Start = new CalDateTime(DateTime.SpecifyKind(start, DateTimeKind.Unspecified), zone), RecurrenceRule = new RecurrencePattern(rule) };
            try
            {
                return calendarEvent.GetOccurrences(new CalDateTime(DateTime.SpecifyKind(from, DateTimeKind.Unspecified), zone))
                    .TakeWhileBefore(new CalDateTime(DateTime.SpecifyKind(to, DateTimeKind.Unspecified), zone))
                    .Select(o => o.Period.StartTime.Value)
                    .ToList();
            }
            catch (EvaluationOutOfRangeException)
            {
                return new List<DateTime>();
            }
        }

        private object Read(object item, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return null;
            }
            Type type = item.GetType();
            string key = type.FullName + "." + propertyName;
            if (!propertyCache.TryGetValue(key, out PropertyInfo property))
            {
                property = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
                propertyCache[key] = property;
            }
            return property?.GetValue(item);
        }

        private static Brush ToBrush(object value)
        {
            if (value is Brush brush)
            {
                return brush;
            }
            if (value is Color color)
            {
                return new SolidColorBrush(color);
            }
            return null;
        }

        /// <summary>
        /// Follows the items' and the collection's changes, so a changed item is drawn again.
        /// </summary>
        private void WatchItems()
        {
            foreach (INotifyPropertyChanged item in watchedItems)
            {
                item.PropertyChanged -= Item_PropertyChanged;
            }
            watchedItems.Clear();
            if (watchedCollection != null)
            {
                watchedCollection.CollectionChanged -= Collection_CollectionChanged;
                watchedCollection = null;
            }
            if (ItemsSource == null)
            {
                return;
            }
            watchedCollection = ItemsSource as INotifyCollectionChanged;
            if (watchedCollection != null)
            {
                watchedCollection.CollectionChanged += Collection_CollectionChanged;
            }
            foreach (object item in ItemsSource)
            {
                if (item is INotifyPropertyChanged notifying)
                {
                    notifying.PropertyChanged += Item_PropertyChanged;
                    watchedItems.Add(notifying);
                }
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Rebuild(false);
        }

        private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild(false);
        }
    }
}
