/*
 * Lays out a six-week, Monday-first month grid of day cells and stacks task items into those
 * cells, up to a per-day cap that grows with the window height. CreateMonth rebuilds the 42
 * uDayGrid cells with their dates, lunar labels and click handling. CreateTask then fills each
 * cell's DayTaskList in three passes, so single-day items take their slots before multi-day
 * ranges; ClearTask empties the lists. A multi-day task is kept in the same row on every day it
 * covers by padding days with hidden placeholder items. Every lookup scans monthCalendar.Children
 * by calendar date, so all methods rely on the children being the cells CreateMonth built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LorroRix.Model;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uMonthCalendar.xaml 的交互逻辑
    /// </summary>
    public partial class uMonthCalendar : UserControl
    {
        /// <summary>
        /// Bubbling routed event raised when a day cell gets a left mouse press; handlers attach
        /// through DayClick and can read SelectedDate, which is set just before the event is
        /// raised.
        /// </summary>
        public static readonly RoutedEvent DayClickEvent = EventManager.RegisterRoutedEvent("DayClickEvent",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        /// <summary>
        /// Date of the last clicked cell; it stays null until the first click and CreateMonth does
        /// not reset it.
        /// </summary>
        public DateTime? SelectedDate;
        public bool _IsLock;
        /// <summary>
        /// Setting this pushes the value to the Lock of each cell present at that moment; cells
        /// created by a later CreateMonth are not touched by that earlier set.
        /// </summary>
        public bool IsLock 
        {
            get { return _IsLock; }
            set 
            { 
                _IsLock = value;
                LockDayGrid(_IsLock);
            }
        }
        private DateTime _startDt;
        private double _winHeight;
        /// <summary>
        /// Per-day cap on the number of items in a cell's DayTaskList; CreateTask recomputes it
        /// from winHeight before placing anything.
        /// </summary>
        private int maxTaskCount = 3;

        public uMonthCalendar()
        {
            InitializeComponent();
            CreateMonth(DateTime.Now);
        }

        /// <summary>
        /// Monday on or before the 1st of the shown month, written by CreateMonth; cell i holds
        /// startDt plus i days.
        /// </summary>
        public DateTime startDt
        {
            get{ return _startDt; }
            set{ _startDt = value; }
        }

        /// <summary>
        /// Window height read by CalcMaxTask to choose the per-day cap; it stays 0 until assigned,
        /// which gives the smallest cap of 2.
        /// </summary>
        public double winHeight
        {
            get { return _winHeight; }
            set { _winHeight = value; }
        }

        public void CreateMonth(DateTime dtRef)
        {
            // The old cells are dropped together with their tasks and click handlers, so tasks
            // must be placed again after each rebuild.
            monthCalendar.Children.Clear();
            DateTime first = new DateTime(dtRef.Year, dtRef.Month, 1);
            // DayOfWeek numbers Sunday as 0, so each case steps back to the Monday of the first
            // week: a 1st on Wednesday (3) starts 2 days earlier, and a 1st on Sunday (0) starts 6
            // days earlier.
            int dayOfWeek = (int)first.DayOfWeek;
            switch (dayOfWeek)
            {
                case 1:
                    startDt = first;
                    break;
                case 2:
                    startDt = first.AddDays(-1);
                    break;
                case 3:
                    startDt = first.AddDays(-2);
                    break;
                case 4:
                    startDt = first.AddDays(-3);
                    break;
                case 5:
                    startDt = first.AddDays(-4);
                    break;
                case 6:
                    startDt = first.AddDays(-5);
                    break;
                case 0:
                    startDt = first.AddDays(-6);
                    break;
                default:
                    break;
            }

            // 42 cells give six full Monday-to-Sunday rows, which holds any month wherever its
            // first day falls; the leading and trailing cells belong to the neighbouring months.
            for (int i = 0; i < 42; i++)
            {
                // IsBefore marks cells whose year and month come before today's year and month;
                // earlier days within the current month are not marked.
                uDayGrid uday = new uDayGrid()
                {
                    Date = this.startDt.AddDays(i),
                    Day = this.startDt.AddDays(i).Day.ToString(),
                    LunnarDay = SolarToLunar(this.startDt.AddDays(i)),
                    IsBefore = this.startDt.AddDays(i).Year < DateTime.Now.Year || (this.startDt.AddDays(i).Year == DateTime.Now.Year && this.startDt.AddDays(i).Month < DateTime.Now.Month),
                    DayTaskList = new List<ModelDayGrid>(),
                };
                // The lambda captures this cell, so each click records that cell's own date in
                // SelectedDate and then raises DayClickEvent with this control as the source.
                uday.MouseLeftButtonDown += (s, e) =>
                {
                    SelectedDate = uday.Date;
                    RoutedEventArgs dayClickEevntArgs = new RoutedEventArgs(DayClickEvent, this);
                    RaiseEvent(dayClickEevntArgs);
                };
                this.monthCalendar.Children.Add(uday);
            }
        }

        /// <summary>
        /// CLR wrapper that lets DayClick be attached in XAML or in code; the handlers are stored
        /// by the routed event system under DayClickEvent.
        /// </summary>
        public event RoutedEventHandler DayClick
        {
            add { base.AddHandler(DayClickEvent, value); }
            remove { base.RemoveHandler(DayClickEvent, value); }
        }

        /// <summary>
        /// Appends to the existing cell lists without clearing them; ClearTask empties them between
        /// loads. The order of the passes matters, because single-day items claim the low slots of
        /// each day before ranges are padded below them.
        /// </summary>
        public void CreateTask(List<ModelList> modelLists)
        {
            //计算最大任务数
            CalcMaxTask();
            // The cap is recalculated even when no tasks are passed, so a change to winHeight
            // takes effect on the next call either way.
            if (modelLists == null || modelLists.Count == 0)
            {
                return;
            }
            //添加全天任务
            foreach (ModelList modelList in modelLists)
            {
                DateTime targetDt;
                // Any item whose target_date parses becomes a single-day task on that date; its
                // begin and end times are ignored.
                if (DateTime.TryParse(modelList.target_date, out targetDt))
                {
                    AddAllDayTask(targetDt, modelList);
                }
            }
            //添加某天起始结束都为23:59\0:00的任务
            foreach (ModelList modelList in modelLists)
            {
                DateTime startDt, endDt, targetDt;
                // Items with no parsable target_date but with parsable begin and end times that
                // span one calendar day from 00:00 to 23:59 are also treated as single-day tasks
                // on that day.
                if (DateTime.TryParse(modelList.target_date, out targetDt) == false && DateTime.TryParse(modelList.list_begin_time, out startDt) && DateTime.TryParse(modelList.list_end_time, out endDt))
                {
                    if (startDt.Year == endDt.Year && startDt.Month == endDt.Month && startDt.Day == endDt.Day)
                    {
                        if (startDt.Hour == 0 && startDt.Minute == 0 && endDt.Hour == 23 && endDt.Minute == 59)
                        {
                            AddAllDayTask(startDt, modelList);
                        }
                    }
                }
            }
            //添加任务区间
            foreach (ModelList modelList in modelLists)
            {
                DateTime startDt, endDt, targetDt;
                if (DateTime.TryParse(modelList.target_date, out targetDt) == false && DateTime.TryParse(modelList.list_begin_time, out startDt) && DateTime.TryParse(modelList.list_end_time, out endDt))
                {
                    // This test is the exact complement of the second pass's test, so each item
                    // without a target_date goes to only one pass. For example, 09:00 to 18:00 on
                    // a single day is not a whole day, so it becomes a range with deltDay 0.
                    if (startDt.Year != endDt.Year || startDt.Month != endDt.Month || startDt.Day != endDt.Day || startDt.Hour != 0 || startDt.Minute != 0 || endDt.Hour != 23 || endDt.Minute != 59)
                    {
                        AddRangeTask(startDt, endDt, modelList);
                    }
                }
            }
        }

        public void LockDayGrid(bool isLock)
        {
            foreach (object obj in monthCalendar.Children)
            {
                (obj as uDayGrid).Lock = isLock;
            }
        }

        public void ClearTask()
        {
            foreach (object obj in monthCalendar.Children)
            {
                uDayGrid uDay = obj as uDayGrid;
                // The previous list instance is emptied as well as replaced, so any other holder
                // of that instance also sees it empty.
                uDay.DayTaskList.Clear();
                uDay.DayTaskList = new List<ModelDayGrid>();
            }
        }

        private string SolarToLunar(DateTime dt)
        {
            // Month and day come from the lunisolar calendar; the lunar year is not needed for the
            // label.
            ChineseLunisolarCalendar chineseLunisolarCalendar = new ChineseLunisolarCalendar();
            int month = chineseLunisolarCalendar.GetMonth(dt);
            int day = chineseLunisolarCalendar.GetDayOfMonth(dt);
            return GetChineseDateNumber(month, day);
        }

        private string GetChineseDateNumber(int month, int day)
        {
            // On day 1 of lunar months 1, 11 and 12 the label shows the month name instead of the
            // day; day 1 of any other month falls through to the day table.
            if (day == 1)
            {
                switch (month)
                {
                    case 1:
                        return "正月";
                    case 11:
                        return "冬月";
                    case 12:
                        return "腊月";
                }
            }
            string[] chineseDayNumbers = new string[]
            {
                "零",
                "初一", "初二", "初三", "初四", "初五", "初六", "初七", "初八", "初九", "初十",
                "十一", "十二", "十三", "十四", "十五", "十六", "十七", "十八", "十九", "二十",
                "廿一", "廿二", "廿三", "廿四", "廿五", "廿六", "廿七", "廿八", "廿九", "三十",
                "三十一"
            };
            // Index 0 is filler so that the array index equals the lunar day: day 1 gives 初一 and
            // day 20 gives 二十.
            return chineseDayNumbers[day];
        }

        //分析某天是否过节
        private List<ModelDayGrid> GetHoliday(DateTime dt)
        {
            // Builds one holiday item for each table entry that matches dt's month and day,
            // ignoring the year; the result is empty when no entry matches.
            List<ModelDayGrid> taskList = new List<ModelDayGrid>();
            foreach (SolarHolidayStruct solar in sHolidayInfo)
            {
                if (solar.Month == dt.Month && solar.Day == dt.Day)
                {
                    ModelDayGrid modelDayGrid = new ModelDayGrid()
                    {
                        IsHoliday = true,
                        BackBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00ADD4")),
                        Title = solar.HolidayName,
                        EllipseVb = Visibility.Collapsed,
                        HoliDayVb = Visibility.Visible
                    };
                    taskList.Add(modelDayGrid);
                }
            }
            return taskList;
        }

        //添加日任务
        private List<ModelDayGrid> AddAllDayTask(DateTime dt, ModelList modelList)
        {
            // Returns the matching cell's list whether or not an item was added, or null when dt
            // is not on the grid; AddRangeTask calls it only for dates it has already found with
            // IsContainStartDate.
            foreach (object obj in monthCalendar.Children)
            {
                uDayGrid uDay = obj as uDayGrid;
                if (uDay.Date.Year == dt.Year && uDay.Date.Month == dt.Month && uDay.Date.Day == dt.Day)
                {
                    ModelDayGrid modelDayGrid = new ModelDayGrid()
                    {
                        IsHoliday = false,
                        Title = modelList.content,
                        EllipseVb = Visibility.Visible,
                        HoliDayVb = Visibility.Collapsed,
                        Model = modelList
                    };
                    if (uDay.DayTaskList.Count == 0)
                    {
                        modelDayGrid.Index = 0;
                        modelDayGrid.BackBrush = GetTaskColorBrush(modelDayGrid.Index);
                    }
                    else
                    {
                        // A full cell is returned unchanged, so tasks beyond maxTaskCount on a day
                        // are dropped in pass order without notice.
                        if (uDay.DayTaskList.Count >= maxTaskCount)
                        {
                            return uDay.DayTaskList;
                        }
                        // The new index continues after the last non-holiday item: with items at 0
                        // and 1 the new one gets 2, which takes the same colour as index 0. If
                        // only holiday items exist, numbering restarts at 0.
                        int lastIndex = GetLastIndex(uDay.DayTaskList);
                        if(lastIndex == -1)
                        {
                            modelDayGrid.Index = 0;
                            modelDayGrid.BackBrush = GetTaskColorBrush(modelDayGrid.Index);
                        }
                        else
                        {
                            modelDayGrid.Index = lastIndex + 1;
                            modelDayGrid.BackBrush = GetTaskColorBrush(modelDayGrid.Index);
                        }
                    }
                    uDay.DayTaskList.Add(modelDayGrid);
                    return uDay.DayTaskList;
                }
            }
            return null;
        }

        //添加跨天的任务
        private void AddRangeTask(DateTime startDate, DateTime endDate, ModelList modelList)
        {
            // Counts calendar days between the dates and ignores the times: begin Mar 3 22:00 and
            // end Mar 5 01:00 give 2, so the three days i = 0..2 are covered.
            int deltDay = (endDate.Date - startDate.Date).Days;
            //判断区间内的任何一天是否数量超过3个
            bool isAdd = false;
            //开始时间之后的日期任务数最大，需要对该天之前的进行补齐
            int maxCount = 0;
            // If any covered day on the grid is already full, the whole range is skipped. maxCount
            // is the count of the fullest covered day, which is the slot the bar must sit below.
            // Days off the grid count as 0 and never block the range.
            for(int i = 0; i <= deltDay; i++)
            {
                isAdd = isAdd || IsAddTask(startDate.AddDays(i));
                int count = getDayTaskCount(startDate.AddDays(i));
                if (count > maxCount)
                {
                    maxCount = count;
                }
            }
            if (isAdd)
            {
                return;
            }
            //判断开始时间是否在当前月，不在则循环区间天数，直至找到天数内开始时间,不在区间返回
            if(IsContainStartDate(startDate))
            {
                // Padding the start day to maxCount puts the bar in the same slot on every covered
                // day. Since no day is full, maxCount is at most maxTaskCount - 1, so the start
                // day still has room for the real item.
                AddStartDateEmptyTask(startDate, maxCount);
                //向开始日期添加
                List<ModelDayGrid> modelDayGrids = AddAllDayTask(startDate, modelList);
                // startCount is the bar's 1-based slot on the start day, and the brush of the item
                // just added is reused so every day of the range shows the same colour.
                int startCount = modelDayGrids.Count;
                Brush startColorBrush = modelDayGrids[modelDayGrids.Count - 1].BackBrush;
                //向开始日期之后的区间添加，算出当前是第几个
                for (int i = 1; i <= deltDay; i++)
                {
                    AddExtendTask(startDate.AddDays(i), startCount, startColorBrush, modelList);
                }
            }
            else
            {
                //开始时间不在界面内，循环区间天数
                int validIndex = 0;
                // When the range begins before the first grid cell, the first covered day that is
                // on the grid takes the role of the start day; if no covered day is on the grid,
                // nothing is added.
                for(int i = 1; i <= deltDay; i++)
                {
                    //找到在该界面中的时间
                    if(IsContainStartDate(startDate.AddDays(i)))
                    {
                        validIndex = i;
                        break;
                    }
                }
                if (validIndex > 0)
                {
                    AddStartDateEmptyTask(startDate.AddDays(validIndex), maxCount);
                    List<ModelDayGrid> modelDayGrids = AddAllDayTask(startDate.AddDays(validIndex), modelList);
                    int startCount = modelDayGrids.Count;
                    Brush startColorBrush = modelDayGrids[modelDayGrids.Count - 1].BackBrush;
                    for (int i = validIndex + 1; i <= deltDay; i++)
                    {
                        AddExtendTask(startDate.AddDays(i), startCount, startColorBrush, modelList);
                    }
                }
            }
        }

        //当天数量大于等于3
        private bool IsAddTask(DateTime dt)
        {
            foreach (object obj in monthCalendar.Children)
            {
                uDayGrid uDay = obj as uDayGrid;
                if (uDay.Date.Year == dt.Year && uDay.Date.Month == dt.Month && uDay.Date.Day == dt.Day && uDay.DayTaskList.Count >= maxTaskCount)
                {
                    return true;
                }
            }
            return false;
        }

        //获取当天的任务数
        private int getDayTaskCount(DateTime dt)
        {
            foreach (object obj in monthCalendar.Children)
            {
                uDayGrid uDay = obj as uDayGrid;
                if (uDay.Date.Year == dt.Year && uDay.Date.Month == dt.Month && uDay.Date.Day == dt.Day)
                {
                    return uDay.DayTaskList.Count;
                }
            }
            return 0;
        }

        //是否包含开始时间
        private bool IsContainStartDate(DateTime dt)
        {
            foreach (object obj in monthCalendar.Children)
            {
                uDayGrid uDay = obj as uDayGrid;
                if (uDay.Date.Year == dt.Year && uDay.Date.Month == dt.Month && uDay.Date.Day == dt.Day)
                {
                    return true;
                }
            }
            return false;
        }

        //添加开始日期前的空任务
        private void AddStartDateEmptyTask(DateTime dt, int maxCount)
        {
            foreach (object obj in monthCalendar.Children)
            {
                uDayGrid uDay = obj as uDayGrid;
                if (uDay.Date.Year == dt.Year && uDay.Date.Month == dt.Month && uDay.Date.Day == dt.Day)
                {
                    if (uDay.DayTaskList.Count < maxCount)
                    {
                        for(int i = uDay.DayTaskList.Count; i < maxCount; i++)
                        {
                            AddEmptyTask(uDay);
                        }
                    }
                }
            }
        }

        //向后面补跨日任务
        private void AddExtendTask(DateTime dt, int startCount, Brush startBrush, ModelList modelList)
        {
            // Dates past the last grid cell match no child, so a range running off the grid is cut
            // at its edge.
            foreach (object obj in monthCalendar.Children)
            {
                uDayGrid uDay = obj as uDayGrid;
                if (uDay.Date.Year == dt.Year && uDay.Date.Month == dt.Month && uDay.Date.Day == dt.Day)
                {
                    // Pads with hidden items until the continuation lands at slot startCount. For
                    // example, with startCount 3, a day with 0 items gets 2 placeholders and then
                    // the bar in slot 3, while a day already holding 2 items just appends.
                    if(uDay.DayTaskList.Count + 1 < startCount)
                    {
                        //添加空任务
                        for(int i = uDay.DayTaskList.Count + 1; i < startCount; i++)
                        {
                            AddEmptyTask(uDay);
                        }
                        // Continuation pieces carry the task model but have an empty title and no
                        // dot, and set HoliDayVb visible as holiday items do, with the start day's
                        // brush.
                        ModelDayGrid modelDayGrid = new ModelDayGrid()
                        {
                            IsHoliday = false,
                            Title = "",
                            Model = modelList,
                            EllipseVb = Visibility.Collapsed,
                            HoliDayVb = Visibility.Visible,
                            BackBrush = startBrush
                        };
                        uDay.DayTaskList.Add(modelDayGrid);
                    }
                    else
                    {
                        ModelDayGrid modelDayGrid = new ModelDayGrid()
                        {
                            IsHoliday = false,
                            Title = "",
                            Model = modelList,
                            EllipseVb = Visibility.Collapsed,
                            HoliDayVb = Visibility.Visible,
                            BackBrush = startBrush
                        };
                        uDay.DayTaskList.Add(modelDayGrid);
                    }
                    return;
                }
            }
        }

        //添加空任务
        private void AddEmptyTask(uDayGrid uDay)
        {
            // In WPF, Hidden keeps the item's layout space while Collapsed does not, so the
            // placeholder fills a slot invisibly and pushes the later items down.
            ModelDayGrid modelDayGrid = new ModelDayGrid() { TaskVb = Visibility.Hidden };
            uDay.DayTaskList.Add(modelDayGrid);
        }

        private SolidColorBrush GetTaskColorBrush(int index)
        {
            // The colour alternates by index parity, with one brush for even indices and another
            // for odd ones; a new brush is created on every call.
            int resultIndex = index % 2;
            switch (resultIndex)
            {
                case 0:
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9900"));
                case 1:
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#45D900"));
                default:
                    return Brushes.Transparent;
            }
        }

        //添加前找到最后一个有效任务的index
        private int GetLastIndex(List<ModelDayGrid> taskList)
        {
            // Returns the Index of the last non-holiday item in list order, or -1 when the list is
            // empty or holds only holiday items.
            int lastIndex = -1;
            foreach (ModelDayGrid modelDayGrid in taskList)
            {
                if (modelDayGrid.IsHoliday == false)
                {
                    lastIndex = modelDayGrid.Index;
                }
            }
            return lastIndex;
        }

        /// <summary>
        /// The winHeight thresholds set the cap: below 805 gives 2, 900 gives 3, 1000 gives 4, 1200
        /// gives 5, and 1252 or more gives 6.
        /// </summary>
        public void CalcMaxTask()
        {
            if(winHeight < 805)
            {
                maxTaskCount = 2;
            }
            else if (winHeight >= 805 && winHeight < 954)
            {
                maxTaskCount = 3;
            }
            else if (winHeight >= 954 && winHeight < 1106)
            {
                maxTaskCount = 4;
            }
            else if (winHeight >= 1106 && winHeight < 1252)
            {
                maxTaskCount = 5;
            }
            else
            {
                maxTaskCount = 6;
            }
        }

        /// <summary>
        /// Fixed Gregorian month and day entries read by GetHoliday, which uses each name as the
        /// item title.
        /// </summary>
        private static SolarHolidayStruct[] sHolidayInfo = new SolarHolidayStruct[]
        {
            new SolarHolidayStruct(1, 1, 1, "元旦节"),
            new SolarHolidayStruct(2, 2, 0, "世界湿地日"),
            new SolarHolidayStruct(2, 10, 0, "国际气象节"),
            new SolarHolidayStruct(2, 14, 0, "情人节"),
            new SolarHolidayStruct(3, 1, 0, "国际海豹日"),
            new SolarHolidayStruct(3, 5, 0, "学雷锋纪念日"),
            new SolarHolidayStruct(3, 8, 0, "妇女节"),
            new SolarHolidayStruct(3, 12, 0, "植树节 孙中山逝世纪念日"),
            new SolarHolidayStruct(3, 14, 0, "国际警察日"),
            new SolarHolidayStruct(3, 15, 0, "消费者权益日"),
            new SolarHolidayStruct(3, 17, 0, "中国国医节 国际航海日"),
            new SolarHolidayStruct(3, 21, 0, "世界森林日 消除种族歧视国际日 世界儿歌日"),
            new SolarHolidayStruct(3, 22, 0, "世界水日"),
            new SolarHolidayStruct(3, 24, 0, "世界防治结核病日"),
            new SolarHolidayStruct(4, 1, 0, "愚人节"),
            new SolarHolidayStruct(4, 7, 0, "世界卫生日"),
            new SolarHolidayStruct(4, 22, 0, "世界地球日"),
            new SolarHolidayStruct(5, 1, 1, "劳动节"),
            new SolarHolidayStruct(5, 4, 0, "青年节"),
            new SolarHolidayStruct(5, 8, 0, "世界红十字日"),
            new SolarHolidayStruct(5, 12, 0, "国际护士节"),
            new SolarHolidayStruct(5, 31, 0, "世界无烟日"),
            new SolarHolidayStruct(6, 1, 0, "国际儿童节"),
            new SolarHolidayStruct(6, 5, 0, "世界环境保护日"),
            new SolarHolidayStruct(6, 26, 0, "国际禁毒日"),
            new SolarHolidayStruct(7, 1, 0, "建党节 香港回归纪念 世界建筑日"),
            new SolarHolidayStruct(7, 11, 0, "世界人口日"),
            new SolarHolidayStruct(8, 1, 0, "建军节"),
            new SolarHolidayStruct(8, 8, 0, "中国男子节 父亲节"),
            new SolarHolidayStruct(8, 15, 0, "抗日战争胜利纪念"),
            new SolarHolidayStruct(9, 9, 0, "  逝世纪念"),
            new SolarHolidayStruct(9, 10, 0, "教师节"),
            new SolarHolidayStruct(9, 18, 0, "九·一八事变纪念日"),
            new SolarHolidayStruct(9, 20, 0, "国际爱牙日"),
            new SolarHolidayStruct(9, 27, 0, "世界旅游日"),
            new SolarHolidayStruct(9, 28, 0, "孔子诞辰"),
            new SolarHolidayStruct(10, 1, 1, "国庆节 国际音乐日"),
            new SolarHolidayStruct(10, 6, 0, "老人节"),
            new SolarHolidayStruct(10, 24, 0, "联合国日"),
            new SolarHolidayStruct(11, 10, 0, "世界青年节"),
            new SolarHolidayStruct(11, 12, 0, "孙中山诞辰纪念"),
            new SolarHolidayStruct(12, 1, 0, "世界艾滋病日"),
            new SolarHolidayStruct(12, 3, 0, "世界残疾人日"),
            new SolarHolidayStruct(12, 20, 0, "澳门回归纪念"),
            new SolarHolidayStruct(12, 24, 0, "平安夜"),
            new SolarHolidayStruct(12, 25, 0, "圣诞节"),
            new SolarHolidayStruct(12, 26, 0, " 诞辰纪念")
        };

        /// <summary>
        /// GetHoliday reads only Month, Day and HolidayName; Recess is stored alongside them.
        /// </summary>
        private struct SolarHolidayStruct
        {
            public int Month;
            public int Day;
            public int Recess;
            public string HolidayName;

            public SolarHolidayStruct(int month, int day, int recess, string name)
            {
                Month = month;
                Day = day;
                Recess = recess;
                HolidayName = name;
            }
        }
    }
}
