/*
 * Builds the schedule board widget: a date-grouped list of timed items shown for today and the
 * days around it. InitOrRefreshData reads the board settings and tag filter from CState. It
 * gathers list items, repeat-plan items, third-party programmes and third-party events into
 * listBingSchedule, converting each into one or more ModelScheduleItem rows. It then groups the
 * rows by calendar day, puts today first and binds the result to listSchedule. The done, detail
 * and delete handlers look up the source ModelList by schedule_id, change its state and ask
 * CState.windowControl to refresh the other views. When the lookup or state check fails, they
 * rebuild the widget instead.
 */
using Ical.Net;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Syncfusion.SfSkinManager;
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using ScrollViewer = System.Windows.Controls.ScrollViewer;
using Screen = System.Windows.Forms.Screen;
using LorroRix.Base;

using System.Dynamic;
using System.Text.Json;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.ViewCtrl;
using LorroRix.Utils;
using LorroRix.Helper;

namespace LorroRix.View.Plugin
{
    /// <summary>
    /// ScheduleWidget.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduleWidget : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Plugin configuration that supplies the font size, font colour, layout and pluginId. The
        /// pluginId is used to find the owning WinPlugin window when the detail popup is
        /// positioned.
        /// </summary>
        private ModelPlugin modelPlugin;
        /// <summary>
        /// Tags the schedule board filters on. An empty list means no filtering, because
        /// FilterListData accepts every item when the list is empty.
        /// </summary>
        List<string> filterTagList = new List<string>();
        /// <summary>
        /// Schedule board settings, reloaded at the start of every InitOrRefreshData call. The
        /// sorting, hide-countdown, memo-time and holiday options all come from here.
        /// </summary>
        ModelBoardSetting boardSetting;

        /// <summary>
        /// Comes from boardSetting.HiddenCountdowns; it is true only when that value is 0. When it
        /// is false, every source loader drops items whose IsCountDown() returns true.
        /// </summary>
        bool isShowCountDown = true;
        /// <summary>
        /// Lock state set through UpdatePageLock and mirrored onto MainGrid.
        /// </summary>
        bool pageLock = false;
        /// <summary>
        /// Staging list that the four loaders append into. It is sorted by BeginTimeEx, grouped by
        /// day, and cleared again after the rows have been bound.
        /// </summary>
        SortableObservableCollection<ModelScheduleItem> listBingSchedule = new SortableObservableCollection<ModelScheduleItem>();
        /// <summary>
        /// The collection bound to listSchedule.ItemsSource. It holds today's rows first (or one
        /// placeholder row), followed by the other kept days in ascending date order.
        /// </summary>
        SortableObservableCollection<ModelScheduleItem> listDataSchedule = new SortableObservableCollection<ModelScheduleItem>();
        /// <summary>
        /// The single open detail popup, or null. ShowWinMainItem closes any existing one before
        /// opening another, and the Closed handler resets this field.
        /// </summary>
        WinMainItem winMainItem = null;
        /// <summary>
        /// Applies the plugin's appearance to MainGrid first, then performs the first data load.
        /// </summary>
        public ScheduleWidget(ModelPlugin param)
        {
            InitializeComponent();

            modelPlugin = param;
            InitOrRefreshPageSetting();
            InitOrRefreshData();
        }
        /// <summary>
        /// Stores the lock flag here and also passes it to MainGrid, so the grid sees the same
        /// value.
        /// </summary>
        public void UpdatePageLock(bool pageLock)
        {
            this.pageLock = pageLock;
            MainGrid.pageLock = pageLock;
        }
        /// <summary>
        /// Passing null keeps the current modelPlugin and only reapplies its font and margin
        /// settings to MainGrid.
        /// </summary>
        public void InitOrRefreshPageSetting(ModelPlugin param = null)
        {
            if (param != null)
            {
                this.modelPlugin = param;
            }

            //調整大小
            MainGrid.mFontSize = modelPlugin.FontSize;
            // Wraps the plugin's Color in a new brush on every refresh, so a colour change takes
            // effect on the next call.
            MainGrid.mFontColor = new System.Windows.Media.SolidColorBrush(modelPlugin.FontColor);

            //調整版面
            if (modelPlugin.Layout == 0)
            {
                // Layout 0 uses the wider margins. Any other layout value falls through to the
                // compact set in the else branch.
                MainGrid.mBoardMarginMain = new Thickness(24, 16, 24, 0);
                MainGrid.mBoardMarginSub = new Thickness(0, 0, 0, 18);
                MainGrid.mBoardMarginSubTwo = new Thickness(0, 0, 0, 24);
            }
            else
            {
                MainGrid.mBoardMarginMain = new Thickness(20, 4, 20, 0);
                MainGrid.mBoardMarginSub = new Thickness(0, 0, 0, 8);
                MainGrid.mBoardMarginSubTwo = new Thickness(0, 0, 0, 20);
            }
        }
        /// <summary>
        /// Rebuilds the whole list from scratch on every call. The steps are: clear both
        /// collections and unbind the list, load every source, sort and group the rows by day, then
        /// rebind. It can be called off the UI thread, which is why each ItemsSource change goes
        /// through the Dispatcher.
        /// </summary>
        public void InitOrRefreshData()
        {
            //記錄看板設置
            boardSetting = CState.appData.appFixBoard.GetBoardSetting(CString.schedule);

            //記錄看板的時間
            DateTime dateNow = CMethod.GetDateTimeNow();
            // Midnight of today's date. Grouping keys are also midnights, so this value is what
            // lets a group be recognised as today.
            DateTime dtPageBegin = new DateTime(dateNow.Year, dateNow.Month, dateNow.Day, 0, 0, 0);
            // The window starts 7 days before today. For example, if today is 10 March, it starts
            // at 3 March 00:00.
            DateTime dtPageTop = dtPageBegin.AddDays(-7);
            // The last second of the 31st day after today's midnight. For example, from 10 March
            // this gives 9 April 23:59:59. Repeat plans are loaded from dtPageBegin instead of
            // dtPageTop, so they never include past days.
            DateTime dtPageEnd = dtPageBegin.AddDays(31).AddSeconds(-1);

            // Both collections are cleared before loading, because every loader appends rather
            // than replaces.
            listBingSchedule.Clear();
            listDataSchedule.Clear();

            // CheckAccess is true only on the UI thread. From any other thread the unbind is
            // marshalled through Invoke, which blocks until it has run.
            if (this.Dispatcher.CheckAccess())
            {
                listSchedule.ItemsSource = null;
            }
            else
            {
                this.Dispatcher.Invoke(() => { listSchedule.ItemsSource = null; });
            }

            //記錄是否顯示倒數事項
            filterTagList.Clear();

            // Takes the schedule board's contain_tag list only when the board exists and has a tag
            // rule. Otherwise the list stays empty, which means no tag filtering.
            if (CState.appData.listFixBoard.ContainsKey(CString.schedule) && CState.appData.listFixBoard[CString.schedule].board_filter_rule_TagList != null)
            {
                filterTagList = CState.appData.listFixBoard[CString.schedule].board_filter_rule_TagList.contain_tag;//主看板
            }
            // A nonzero HiddenCountdowns value turns countdown items off for all four loaders
            // below.
            isShowCountDown = boardSetting.HiddenCountdowns == 0;

            //從所有清單撈數據
            InitOrRefreshListData(dtPageTop, dtPageEnd);

            //捞取循环计划数据
            InitOrRefreshPlanData(dtPageBegin, dtPageEnd);

            //捞取第三方日常
            InitOrRefreshThirdProgramme(dtPageTop, dtPageEnd);

            //捞取第三方事件
            if (filterTagList.Contains(CState.allTag) || filterTagList.Contains("microsoft"))
            {
                // Third-party events bypass FilterListData. They are loaded only when the filter
                // includes the all-tag marker or the literal "microsoft" tag. An empty filter list
                // therefore excludes them.
                InitOrRefreshThirdEvent(dtPageTop, dtPageEnd);
            }

            //開始整理歸納
            //先排序
            listBingSchedule.Sort(t => t.BeginTimeEx);

            SortableObservableCollection<ModelScheduleItem> dt = null;

            // Maps each date's midnight (StartTimeEx) to that date's rows. It is filled in
            // BeginTimeEx order, so the first row of each date is its earliest.
            Dictionary<DateTime, SortableObservableCollection<ModelScheduleItem>> startTimeList = new Dictionary<DateTime, SortableObservableCollection<ModelScheduleItem>>();

            List<string> dateOrder = new List<string>();//計算排列順序

            // The first row seen for a date becomes the date header: display_time is true and
            // ScheduleDate is set. Every later row on the same date has both cleared.
            foreach (ModelScheduleItem o in listBingSchedule)
            {
                if (startTimeList.ContainsKey(o.StartTimeEx))
                {
                    o.display_time = false;
                    o.ScheduleDate = null;
                    startTimeList[o.StartTimeEx].Add(o);
                }
                else
                {
                    o.display_time = true;
                    o.ScheduleDate = o.StartTimeEx;
                    // A header's key is the date's midnight, so today's header is also marked
                    // expired here. The today loop below then clears its header flags anyway.
                    if (o.StartTimeEx < dateNow)
                    {
                        o.is_expire = true;
                    }
                    else
                    {
                        o.is_expire = false;
                    }

                    dt = new SortableObservableCollection<ModelScheduleItem>();
                    dt.Add(o);
                    startTimeList.Add(o.StartTimeEx, dt);
                }
            }

            //再重新排序一遍
            var sortedDateTimes = startTimeList.Keys.OrderBy(key => key);
            // The dictionary is rebuilt by inserting the keys in ascending date order. This way
            // both later passes walk the days from earliest to latest.
            var sortedDict = new Dictionary<DateTime, SortableObservableCollection<ModelScheduleItem>>();

            foreach (DateTime dateTime in sortedDateTimes)
            {
                sortedDict.Add(dateTime, startTimeList[dateTime]);
            }

            //開始逐一壓入數據
            foreach (KeyValuePair<DateTime, SortableObservableCollection<ModelScheduleItem>> dic in sortedDict)
            {
                // First pass: only the group whose date equals today's date is added. Its rows
                // lose their header flags, and all-day rows are added before timed rows, which are
                // ordered by BeginTimeEx.
                if (dic.Key.Year == dateNow.Year && dic.Key.Month == dateNow.Month && dic.Key.Day == dateNow.Day)//今天優先
                {
                    foreach (ModelScheduleItem itemData in dic.Value)
                    {
                        itemData.display_time = false;
                        itemData.ScheduleDate = null;
                    }
                    //先全天的
                    List<ModelScheduleItem> t1 = dic.Value.Where(itemData => itemData.is_allday).ToList();
                    listDataSchedule.AddRange(t1);

                    //再時間計劃的
                    List<ModelScheduleItem> t2 = dic.Value.Where(itemData => itemData.is_allday == false).OrderBy(itemData => itemData.BeginTimeEx).ToList();
                    listDataSchedule.AddRange(t2);
                }
            }
            // Nothing was added for today, so a single row with has_schedule false is added as
            // today's entry. This happens before any other day is appended.
            if (listDataSchedule.Count == 0)
            {
                ModelScheduleItem dtNull = new ModelScheduleItem();
                dtNull.has_schedule = false;
                listDataSchedule.Add(dtNull);
            }
            //再全天的
            bool isHiddenNote = boardSetting.HiddenMemoTime == 0;
            // isHiddenNote is true when HiddenMemoTime is 0, and isDisplayHoliday comes straight
            // from the settings. Both only gate which non-today days are kept in the next pass.
            bool isDisplayHoliday = boardSetting.DisplayHoliday;

            foreach (KeyValuePair<DateTime, SortableObservableCollection<ModelScheduleItem>> dic in sortedDict)
            {
                // Today was already added in the first pass, so it is skipped here to avoid
                // listing its rows twice.
                if (dic.Key.Year == dateNow.Year && dic.Key.Month == dateNow.Month && dic.Key.Day == dateNow.Day)
                {
                    continue;
                }
                // When HiddenMemoTime is nonzero, every day before now is dropped. Keys are
                // midnights, so for example 9 March 00:00 is earlier than a now of 10 March 08:00
                // and is skipped.
                if (isHiddenNote == false)
                {
                    if (dic.Key.CompareTo(dateNow) < 0)
                    {
                        continue;
                    }
                }
                // When DisplayHoliday is false, every day after now is dropped. Combined with the
                // previous check, a nonzero HiddenMemoTime together with DisplayHoliday false
                // leaves only today's rows.
                if (isDisplayHoliday == false)
                {
                    if (dic.Key.CompareTo(dateNow) > 0)
                    {
                        continue;
                    }
                }

                // Each kept day follows the same order as today: all-day rows first, then timed
                // rows by BeginTimeEx.
                List<ModelScheduleItem> t1 = dic.Value.Where(itemData => itemData.is_allday).ToList();
                listDataSchedule.AddRange(t1);

                //再時間計劃的
                List<ModelScheduleItem> t2 = dic.Value.Where(itemData => itemData.is_allday == false).OrderBy(itemData => itemData.BeginTimeEx).ToList();
                listDataSchedule.AddRange(t2);
            }

            // Binding, clearing the staging collections and refreshing must all run on the UI
            // thread. listDataSchedule itself is not cleared here, because it is now the live
            // ItemsSource.
            if (this.Dispatcher.CheckAccess())
            {
                listSchedule.ItemsSource = listDataSchedule;
                listBingSchedule.Clear();
                startTimeList.Clear();
                sortedDict.Clear();
                listSchedule.Items.Refresh();

            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    listSchedule.ItemsSource = listDataSchedule;
                    listBingSchedule.Clear();
                    startTimeList.Clear();
                    sortedDict.Clear();
                    listSchedule.Items.Refresh();
                });
            }
        }

        private void InitOrRefreshListData(DateTime start, DateTime end)
        {
            // Sorption only matters when done items are shown. When it is true, a done item must
            // have been finished within the last day, measured after ConversionTimeZone, to
            // appear.
            bool SortSetting = boardSetting.Sorption;//true為開啟按時間排序

            bool todoSorptionSetting = boardSetting.TodoSorption;
            bool doneSorptionSetting = boardSetting.DoneSorption;

            //2023-10-12 調整顯示邏輯
            List<ModelList> listData = new List<ModelList>();

            Dictionary<string, ModelList> dicModelListAll = new Dictionary<string, ModelList>();

            // With countdowns hidden, a new dictionary is built without them. Otherwise the shared
            // CState dictionary is used directly, and it is only read here.
            if (!isShowCountDown)//不顯示
            {
                foreach (KeyValuePair<string, ModelList> model in CState.appData.dicModelListAll)
                {
                    if (!model.Value.IsCountDown())
                    {
                        dicModelListAll.Add(model.Key, model.Value);
                    }
                }
            }
            else
            {
                dicModelListAll = CState.appData.dicModelListAll;
            }

            if (dicModelListAll.Count != 0)
            {
                if (todoSorptionSetting == true && doneSorptionSetting == false)
                {
                    listData =
                    dicModelListAll.Where(itemData =>
                    itemData.Value.state == 0 && itemData.Value.list_begin_time != null
                    && itemData.Value.begin_time != null && itemData.Value.begin_time >= start && itemData.Value.begin_time <= end)
                    .OrderBy(itemData => itemData.Value.list_begin_time).Select(itemData => itemData.Value).ToList();
                }
                else if (todoSorptionSetting == true && doneSorptionSetting == true)
                {
                    if (SortSetting == true)
                    {
                        listData =
                        dicModelListAll.Where(itemData => itemData.Value.list_begin_time != null
                        && itemData.Value.begin_time != null && itemData.Value.begin_time >= start && itemData.Value.begin_time <= end
                        && ((itemData.Value.state == 0) || (itemData.Value.state == 1 && itemData.Value.done_timeEx != null && TimeZoneUtils.ConversionTimeZone(itemData.Value.done_timeEx) >= DateTime.Now.AddDays(-1)))
                        ).OrderBy(itemData => itemData.Value.list_begin_time).ThenBy(itemData => itemData.Value.state).Select(itemData => itemData.Value).ToList();
                    }
                    else
                    {
                        // Same as the branch above, but done items are kept no matter how long ago
                        // they were finished.
                        listData =
                        dicModelListAll.Where(itemData => itemData.Value.list_begin_time != null
                        && itemData.Value.begin_time != null && itemData.Value.begin_time >= start && itemData.Value.begin_time <= end
                        && ((itemData.Value.state == 0) || (itemData.Value.state == 1 && itemData.Value.done_timeEx != null))
                        ).OrderBy(itemData => itemData.Value.list_begin_time).ThenBy(itemData => itemData.Value.state).Select(itemData => itemData.Value).ToList();
                    }
                }
                else if (todoSorptionSetting == false && doneSorptionSetting == true)
                {
                    // Done only. With Sorption on, a done item is kept only if its converted done
                    // time is within the last day. For example, if it is now 10 March 09:00, an
                    // item finished on 9 March at 10:00 is kept, and one finished at 08:00 is not.
                    if (SortSetting == true)
                    {
                        listData =
                        dicModelListAll.Where(itemData => itemData.Value.list_begin_time != null
                        && itemData.Value.begin_time != null && itemData.Value.begin_time >= start && itemData.Value.begin_time <= end
                        && ((itemData.Value.state == 1 && itemData.Value.done_timeEx != null && TimeZoneUtils.ConversionTimeZone(itemData.Value.done_timeEx) >= DateTime.Now.AddDays(-1)))
                        ).OrderBy(itemData => itemData.Value.list_begin_time).ThenBy(itemData => itemData.Value.state).Select(itemData => itemData.Value).ToList();
                    }
                    else
                    {
                        listData =
                        dicModelListAll.Where(itemData => itemData.Value.state == 1 && itemData.Value.list_begin_time != null
                        && itemData.Value.begin_time != null && itemData.Value.begin_time >= start && itemData.Value.begin_time <= end)
                        .OrderBy(itemData => itemData.Value.list_begin_time).Select(itemData => itemData.Value).ToList();
                    }
                }
            }

            // The null check is repeated before filtering because the done-only branch without
            // Sorption does not test begin_time. Items that fail FilterListData are dropped
            // silently.
            foreach (ModelList item in listData)
            {
                if (item.begin_time == null) continue;
                if (item.begin_time != null && FilterListData(item) == true)//撈出有設置時間 & 過濾標籤後的結果符合
                {
                    // A cross-day item becomes one row per date in GetCrossScheduleDateArray. If
                    // that array is empty, it falls back to a single normal row.
                    if (item.IsCrossDaySchedule() == true) //開啟完整日期跨曰交付
                    {
                        //獲取每一個屬於這個計劃的日期
                        List<DateTime> listDate = item.GetCrossScheduleDateArray();

                        if (listDate.Count == 0)
                        {
                            listBingSchedule.Add(ChangeListToSchedule(item));
                        }
                        else
                        {
                            // i counts positions from 1. With 3 dates, the first gets the
                            // start-time/"24:00" form, the second the middle all-day form, and the
                            // third the "00:00"/end-time form. With 1 date, that date takes the
                            // first form. i is not incremented after the last position, since the
                            // loop ends there.
                            int i = 1;
                            foreach (DateTime dt in listDate)
                            {
                                if (i == 1) //首個
                                {
                                    listBingSchedule.Add(ChangeCrossToSchedule(item, dt, false));
                                    i++;
                                }
                                else if (i == listDate.Count)//最後一個
                                {
                                    listBingSchedule.Add(ChangeCrossToSchedule(item, dt, true));
                                }
                                else
                                {
                                    listBingSchedule.Add(ChangeCrossToScheduleByMiddle(item, dt));
                                    i++;
                                }
                            }

                        }
                    }
                    else//不開啟完整日期跨曰交付
                    {
                        listBingSchedule.Add(ChangeListToSchedule(item));

                    }
                }
            }
        }

        /// <summary>
        /// Repeat-plan occurrences from today to end go through the same countdown, tag and
        /// cross-day expansion as list items. Their window starts at baseDate, not at the week
        /// before.
        /// </summary>
        private void InitOrRefreshPlanData(DateTime baseDate, DateTime end)
        {
            RepeatPlanSupport helper = new RepeatPlanSupport();

            // RepeatPlanSupport produces the occurrences. The countdown and begin_time checks
            // below are applied to each returned item.
            List<ModelList> listData = helper.GetRpeatPlanList(baseDate, end);

            foreach (ModelList item in listData)
            {
                if (isShowCountDown == false)//不顯示
                {
                    if (item.IsCountDown() == true) continue;
                }

                if (item.begin_time == null) continue;
                if (item.begin_time != null && FilterListData(item) == true)
                {
                    if (item.IsCrossDaySchedule() == true) //開啟完整日期跨曰交付
                    {
                        //獲取每一個屬於這個計劃的日期
                        List<DateTime> listDate = item.GetCrossScheduleDateArray();

                        if (listDate.Count == 0)
                        {
                            listBingSchedule.Add(ChangeListToSchedule(item));
                        }
                        else
                        {
                            int i = 1;
                            foreach (DateTime dt in listDate)
                            {
                                if (i == 1) //首個
                                {
                                    listBingSchedule.Add(ChangeCrossToSchedule(item, dt, false));
                                    i++;
                                }
                                else if (i == listDate.Count)//最後一個
                                {
                                    listBingSchedule.Add(ChangeCrossToSchedule(item, dt, true));
                                }
                                else
                                {
                                    listBingSchedule.Add(ChangeCrossToScheduleByMiddle(item, dt));
                                    i++;
                                }
                            }

                        }
                    }
                    else//不開啟完整日期跨曰交付
                    {
                        listBingSchedule.Add(ChangeListToSchedule(item));

                    }
                }
            }
        }

        /// <summary>
        /// Tag rule in order of precedence. An empty filter or the all-tag marker accepts
        /// everything. A null tag list matches only the no-tag marker. An empty tag list matches
        /// the no-tag marker. Otherwise any one shared tag is enough.
        /// </summary>
        private bool FilterListData(ModelList data)
        {
            bool isMatched = false;
            //2023-08-28 變更邏輯 有開啟過濾器時
            //所有標籤 具備合集屬性 就算內部沒標籤也能生效 具備最優先級
            //無標籤先到先贏
            //有標籤不考慮標籤是否被隱藏 但符合篩選標籤時 比有些有符合標籤展現
            if (filterTagList == null || filterTagList.Count == 0)
            {
                isMatched = true;
            }
            else if (filterTagList.Contains(CState.allTag))
            {
                isMatched = true;
            }
            else if (data.tag_list == null)
            {
                // A null tag list is treated like having no tags, but only the no-tag marker can
                // match it.
                if (filterTagList.Contains(CState.noTag))
                {
                    isMatched = true;
                }
                else
                {
                    isMatched = false;
                }
            }
            else if (data.tag_list.Count == 0 && filterTagList.Contains(CState.noTag))
            {
                // With an empty tag list and no no-tag marker, control falls to the foreach below.
                // That loop has nothing to iterate, so the result stays false.
                isMatched = true;
            }
            else
            {
                // Stops at the first tag found in the filter. For example, tags ["work","home"]
                // against a filter of ["home"] match on the second tag.
                foreach (string tag in data.tag_list)
                {
                    if (filterTagList.Contains(tag))
                    {
                        isMatched = true;
                        break;
                    }
                }
            }
            return isMatched;
        }

        #region 捞取第三方日程数据部分
        /// <summary>
        /// Third-party programme items get the filter tags passed to GetThirdProgrammeList, so no
        /// FilterListData call is made here. Only the countdown and begin_time checks and the
        /// cross-day expansion are applied.
        /// </summary>
        private void InitOrRefreshThirdProgramme(DateTime baseDate, DateTime end)
        {
            ThirdProgramme Helper = new ThirdProgramme();
            List<ModelList> listData = Helper.GetThirdProgrammeList(baseDate, end, filterTagList);
            foreach (ModelList item in listData)
            {
                if (isShowCountDown == false)//不顯示
                {
                    if (item.IsCountDown() == true) continue;
                }

                // Items with no begin_time are skipped, because every converter builds the day key
                // from begin_time.Value.
                if (item.begin_time != null)
                {
                    if (item.begin_time != null)
                    {
                        if (item.IsCrossDaySchedule() == true) //開啟完整日期跨曰交付
                        {
                            //獲取每一個屬於這個計劃的日期
                            List<DateTime> listDate = item.GetCrossScheduleDateArray();

                            if (listDate.Count == 0)
                            {
                                listBingSchedule.Add(ChangeListToSchedule(item));
                            }
                            else
                            {
                                int i = 1;
                                foreach (DateTime dt in listDate)
                                {
                                    if (i == 1) //首個
                                    {
                                        listBingSchedule.Add(ChangeCrossToSchedule(item, dt, false));
                                        i++;
                                    }
                                    else if (i == listDate.Count)//最後一個
                                    {
                                        listBingSchedule.Add(ChangeCrossToSchedule(item, dt, true));
                                    }
                                    else
                                    {
                                        listBingSchedule.Add(ChangeCrossToScheduleByMiddle(item, dt));
                                        i++;
                                    }
                                }

                            }
                        }
                        else//不開啟完整日期跨曰交付
                        {
                            listBingSchedule.Add(ChangeListToSchedule(item));

                        }
                    }
                }
            }
        }
        #endregion

        #region 捞取第三方(outlook,google)事件数据部分
        /// <summary>
        /// Loads third-party events for the window and expands them in the same way as programme
        /// items. Tag filtering was decided by the caller's all-tag or "microsoft" check.
        /// </summary>
        private void InitOrRefreshThirdEvent(DateTime baseDate, DateTime end)
        {
            ThirdEvents Helper = new ThirdEvents();
            List<ModelList> listData = Helper.GetThirdEventList(baseDate, end);
            foreach (ModelList item in listData)
            {
                if (isShowCountDown == false)//不顯示
                {
                    if (item.IsCountDown() == true) continue;
                }

                if (item.begin_time != null)
                {
                    if (item.begin_time != null)
                    {
                        if (item.IsCrossDaySchedule() == true) //開啟完整日期跨曰交付
                        {
                            //獲取每一個屬於這個計劃的日期
                            List<DateTime> listDate = item.GetCrossScheduleDateArray();

                            if (listDate.Count == 0)
                            {
                                listBingSchedule.Add(ChangeListToSchedule(item));
                            }
                            else
                            {
                                int i = 1;
                                foreach (DateTime dt in listDate)
                                {
                                    if (i == 1) //首個
                                    {
                                        listBingSchedule.Add(ChangeCrossToSchedule(item, dt, false));
                                        i++;
                                    }
                                    else if (i == listDate.Count)//最後一個
                                    {
                                        listBingSchedule.Add(ChangeCrossToSchedule(item, dt, true));
                                    }
                                    else
                                    {
                                        listBingSchedule.Add(ChangeCrossToScheduleByMiddle(item, dt));
                                        i++;
                                    }
                                }

                            }
                        }
                        else//不開啟完整日期跨曰交付
                        {
                            listBingSchedule.Add(ChangeListToSchedule(item));

                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Converts a ModelList into a single row. schedule_id and uniqueId are both the list_id,
        /// so the action handlers can find the source item again by schedule_id.
        /// </summary>
        private ModelScheduleItem ChangeListToSchedule(ModelList item)
        {
            ModelScheduleItem schedule = new ModelScheduleItem();
            schedule.schedule_id = item.list_id;
            schedule.uniqueId = item.list_id;
            schedule.has_schedule = true;
            schedule.is_virtual = item.isVirtual;
            schedule.is_third = item.IsThird;
            schedule.ScheduleContent = item.content;

            schedule.is_done = false;
            if (item.state == 1)
            {
                schedule.is_done = true;
            }

            // A missing begin or end time is treated as DateTime.MinValue, which is 00:00. A
            // missing end time therefore never meets the 23:59 all-day test.
            DateTime dt1 = item.begin_time == null ? DateTime.MinValue : item.begin_time.Value;
            DateTime dt2 = item.end_time == null ? DateTime.MinValue : item.end_time.Value;

            schedule.is_allday = false;
            // An item counts as all-day when its flag is the string "1", or when it runs from
            // 00:00 to 23:59 on the clock. Seconds are ignored, so 00:00:30 to 23:59:10 qualifies.
            if (item.list_all_day == "1")
            {
                schedule.is_allday = true;
            }
            else
            {
                if (dt1.Hour == 0 && dt1.Minute == 0 &&
                    dt2.Hour == 23 && dt2.Minute == 59
                    ) schedule.is_allday = true;
            }

            // StartTimeEx is the date's midnight and serves as the grouping key. This line needs a
            // non-null begin_time, which every caller checks before converting.
            schedule.StartTimeEx = new DateTime(item.begin_time.Value.Year, item.begin_time.Value.Month, item.begin_time.Value.Day, 0, 0, 0);
            // BeginTimeEx keeps the hour and minute but drops seconds, and is used for sorting.
            // For example, 14:30:45 gives 14:30:00 and StartTime "14:30".
            schedule.BeginTimeEx = new DateTime(item.begin_time.Value.Year, item.begin_time.Value.Month, item.begin_time.Value.Day, dt1.Hour, dt1.Minute, 0);
            schedule.StartTime = dt1.ToString("HH:mm");
            schedule.EndTime = dt2.ToString("HH:mm");
            schedule.modelList = item;

            return schedule;
        }

        /// <summary>
        /// Builds one day's row of a cross-day item: the first day when isLast is false, the last
        /// day when it is true. The all-day test is the same as in ChangeListToSchedule.
        /// </summary>
        private ModelScheduleItem ChangeCrossToSchedule(ModelList item, DateTime dt, bool isLast = false)
        {
            ModelScheduleItem schedule = new ModelScheduleItem();
            schedule.schedule_id = item.list_id;
            // The date suffix keeps each day's row unique, for example "id_20240310", while
            // schedule_id stays the plain list_id that the handlers look up.
            schedule.uniqueId = item.list_id + "_" + dt.ToString("yyyyMMdd");
            schedule.has_schedule = true;
            schedule.is_virtual = item.isVirtual;
            schedule.is_third = item.IsThird;
            schedule.ScheduleContent = item.content;

            schedule.is_done = false;
            if (item.state == 1)
            {
                schedule.is_done = true;
            }

            DateTime dt1 = item.begin_time == null ? DateTime.MinValue : item.begin_time.Value;
            DateTime dt2 = item.end_time == null ? DateTime.MinValue : item.end_time.Value;

            schedule.is_allday = false;
            if (item.list_all_day == "1")
            {
                schedule.is_allday = true;
            }
            else
            {
                if (dt1.Hour == 0 && dt1.Minute == 0 &&
                    dt2.Hour == 23 && dt2.Minute == 59
                    ) schedule.is_allday = true;
            }

            // The grouping key comes from dt, the date in the cross-day array, not from the item's
            // begin_time.
            schedule.StartTimeEx = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);

            // The last day starts at "00:00" with a midnight BeginTimeEx. Other days show the
            // item's own start time, but their BeginTimeEx takes its hour and minute from dt.
            if (isLast == true)
            {
                schedule.StartTime = "00:00";
                schedule.BeginTimeEx = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
            }
            else
            {
                schedule.StartTime = dt1.ToString("HH:mm");
                schedule.BeginTimeEx = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0);
            }

            // The last day shows the item's real end time. Every earlier day shows "24:00",
            // meaning it runs to the end of that day.
            if (isLast == true)
            {
                schedule.EndTime = dt2.ToString("HH:mm");
            }
            else
            {
                schedule.EndTime = "24:00";
            }
            schedule.modelList = item;

            return schedule;
        }

        /// <summary>
        /// Any day strictly between the first and last of a cross-day item is a full day. It is
        /// marked all-day and shown from 00:00 to 24:00 whatever the item's flags are.
        /// </summary>
        private ModelScheduleItem ChangeCrossToScheduleByMiddle(ModelList item, DateTime dt)
        {
            ModelScheduleItem schedule = new ModelScheduleItem();
            schedule.schedule_id = item.list_id;
            schedule.uniqueId = item.list_id + "_" + dt.ToString("yyyyMMdd");
            schedule.has_schedule = true;
            schedule.is_virtual = item.isVirtual;
            schedule.is_third = item.IsThird;
            schedule.ScheduleContent = item.content;

            schedule.is_done = false;
            if (item.state == 1)
            {
                schedule.is_done = true;
            }

            schedule.is_allday = true;

            schedule.StartTimeEx = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
            // The hour and minute come from dt. If the array holds midnights, this equals
            // StartTimeEx.
            schedule.BeginTimeEx = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0);
            schedule.StartTime = "00:00";
            schedule.EndTime = "24:00";
            schedule.modelList = item;

            return schedule;
        }

        private void ScheduleItem_BtnDone(object sender, RoutedEventArgs e)
        {
            uScheduleItem item = sender as uScheduleItem;
            if (item != null)
            {
                ModelScheduleItem schedule = item.DataContext as ModelScheduleItem;
                if (schedule != null && string.IsNullOrEmpty(schedule.schedule_id) == false)
                {
                    // Rows are matched back to data by schedule_id. For cross-day rows this is the
                    // shared list_id, so the whole item is completed, not just one day.
                    if (CState.appData.dicModelListAll.ContainsKey(schedule.schedule_id))
                    {
                        ModelList model = CState.appData.dicModelListAll[schedule.schedule_id];

                        // modify_timeEx and done_timeEx are set to the same moment, and that done
                        // time is what the done-item filters check later. DoneList is called after
                        // the state change.
                        if (model.state == 0)
                        {
                            model.state = 1;
                            model.modify_timeEx = model.done_timeEx = CMethod.GetDateTimeNow();

                            CState.appData.appListData.DoneList(model);

                            CState.windowControl.RefreshPluginListData();
                            CState.windowControl.RefreshPluginArchiveData();
                            CState.windowControl.UpdateWinCalendarTodoList();
                            CState.windowControl.UpdateWinCalenderFilter(false);//刷新等待清單
                        }
                        else
                        {
                            InitOrRefreshData();
                        }
                    }
                    else
                    {
                        //移除清單中
                        InitOrRefreshData();
                    }
                }
                else
                {
                    InitOrRefreshData();
                }
            }
            else
            {
                InitOrRefreshData();
            }
        }

        private void ScheduleItem_BtnDetail(object sender, RoutedEventArgs e)
        {
            uScheduleItem item = sender as uScheduleItem;
            if (item != null)
            {
                ModelScheduleItem schedule = item.DataContext as ModelScheduleItem;
                if (schedule != null && string.IsNullOrEmpty(schedule.schedule_id) == false)
                {
                    if (CState.appData.dicModelListAll.ContainsKey(schedule.schedule_id))
                    {
                        ModelList modelList = CState.appData.dicModelListAll[schedule.schedule_id];
                        if (modelList.state == 0)
                        {
                            ShowWinMainItem(modelList, item);
                        }
                        else
                        {
                            InitOrRefreshData();
                        }
                    }
                    else
                    {
                        //移除清單中
                        InitOrRefreshData();
                    }
                }
                else
                {
                    InitOrRefreshData();
                }
            }
            else
            {
                InitOrRefreshData();
            }
        }

        /// <summary>
        /// Shows a single topmost detail window just below the clicked row, horizontally centred on
        /// the owning plugin window. Any exception is logged and the widget is rebuilt.
        /// </summary>
        private void ShowWinMainItem(ModelList item, uScheduleItem uSchedule)
        {
            try
            {
                // 如果已經有主窗口實例在运行，关闭它
                if (winMainItem != null)
                {
                    // Closing the previous popup first keeps at most one detail window open from
                    // this widget.
                    winMainItem.Close();
                    winMainItem = null;
                }

                winMainItem = new WinMainItem();
                winMainItem.Topmost = true;
                // 订阅主窗口关闭事件，当主窗口关闭时设置_mainWindow为null
                winMainItem.Closed += (o1, e1) =>
                {
                    // Resets the field whenever the popup closes by any route, and clears keyboard
                    // focus.
                    winMainItem = null;
                    System.Windows.Input.Keyboard.ClearFocus();
                };

                // If the plugin window is not registered, the method returns before positioning or
                // showing the new popup.
                if (!CState.windowControl.dicPlugin.ContainsKey(this.modelPlugin.pluginId))
                {
                    return;
                }

                WinPlugin winOwner = CState.windowControl.dicPlugin[this.modelPlugin.pluginId] as WinPlugin;

                // 獲取組件在畫面上的實際位置
                double windowLeft = winOwner.Left;
                double windowTop = winOwner.Top;
                double left = 0;
                // The popup is 375 wide. It is centred on the owner only when the owner's Left is
                // positive; otherwise left stays 0. For example, Left 100 and Width 415 give (415
                // − 375) / 2 + 100 = 120.
                if (windowLeft > 0)
                {
                    left = ((winOwner.Width - 375) / 2) + windowLeft;
                }

                Point mousePosition = Mouse.GetPosition(winOwner);
                Point listItemMousePosition = Mouse.GetPosition(uSchedule);
                // The owner-relative mouse Y plus the owner's Top, minus the mouse Y inside the
                // row, gives the row's top edge on screen; at most 24 of the row height is then
                // added. For example, Top 200, mouse 150, offset 10 and height 40 give 364, which
                // becomes 365 below.
                double top = (int)(mousePosition.Y + windowTop - listItemMousePosition.Y + Math.Min(uSchedule.ActualHeight, 24)); //下拉菜單組件高度

                // 檢查並調整位置確保窗口在屏幕內正確多螢幕範圍內
                double adjustedLeft = left;
                double adjustedTop = top + 1;
                // Adjusts the position so the popup stays within the screen range, for a width of
                // 375 and a height passed as 0.
                MonitorHelper.ClampToScreen(winOwner, ref adjustedLeft, ref adjustedTop, 375, 0);


                winMainItem.Left = adjustedLeft;
                winMainItem.Top = adjustedTop;


                // The data is set before Show, so the window opens already filled. Activate then
                // brings it to the front.
                winMainItem.InitData(item, true);
                winMainItem.Show();
                winMainItem.Activate();
            }
            catch (Exception e)
            {
                // If creation, positioning or display fails, the error is logged and the list is
                // rebuilt.
                WriteLog.Write("ScheduleWidget.ShowWinMainItem", e);
                InitOrRefreshData();
            }

        }

        private void ScheduleItem_BtnDelete(object sender, RoutedEventArgs e)
        {
            uScheduleItem item = sender as uScheduleItem;
            if (item != null)
            {
                ModelScheduleItem schedule = item.DataContext as ModelScheduleItem;
                if (schedule != null && string.IsNullOrEmpty(schedule.schedule_id) == false)
                {
                    if (CState.appData.appSystemData.IsDeleteConfirm() == true)
                    {
                        WinMessage msgView = new WinMessage();
                        msgView.ShowMessage(ResourceUtils.GetResource("DeleteTodoTitleTip"), ResourceUtils.GetResource("DeleteCommonMsg"), ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonDeleteText"));

                        // ShowDialog blocks until the message window closes. Only an explicit true
                        // result continues to the delete; cancelling or closing the window does
                        // nothing.
                        bool? result = msgView.ShowDialog();
                        if (result != null && result == true)
                        {
                            if (CState.appData.dicModelListAll.ContainsKey(schedule.schedule_id))
                            {
                                ModelList model = CState.appData.dicModelListAll[schedule.schedule_id];
                                if (model.state == 0)
                                {
                                    // Deleting sets the state to 2 and records the modify time,
                                    // then DeleteList is called. Afterwards only the plugin list
                                    // data and the calendar filter are refreshed.
                                    model.state = 2;
                                    model.modify_timeEx = CMethod.GetDateTimeNow();


                                    CState.appData.appListData.DeleteList(model);
                                    CState.windowControl.RefreshPluginListData();
                                    CState.windowControl.UpdateWinCalenderFilter(false);//刷新等待清單
                                }
                                else
                                {
                                    InitOrRefreshData();
                                }
                            }
                            else
                            {
                                //移除清單中
                                InitOrRefreshData();
                            }
                        }
                    }
                    else
                    {
                        // Without confirmation, the same lookup, state check and delete steps run
                        // immediately.
                        if (CState.appData.dicModelListAll.ContainsKey(schedule.schedule_id))
                        {
                            ModelList model = CState.appData.dicModelListAll[schedule.schedule_id];
                            if (model.state == 0)
                            {
                                model.state = 2;
                                model.modify_timeEx = CMethod.GetDateTimeNow();


                                CState.appData.appListData.DeleteList(model);
                                CState.windowControl.RefreshPluginListData();
                                CState.windowControl.UpdateWinCalenderFilter(false);//刷新等待清單
                            }
                            else
                            {
                                InitOrRefreshData();
                            }
                        }
                        else
                        {
                            //移除清單中
                            InitOrRefreshData();
                        }
                    }
                }
                else
                {
                    InitOrRefreshData();
                }
            }
            else
            {
                InitOrRefreshData();
            }
        }
    }
}
