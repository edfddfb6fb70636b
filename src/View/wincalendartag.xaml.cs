/*
 * Lets the user choose which tags filter the calendar board, plus three fixed switches for
 * unfinished items, finished items, and finished items within 24 hours. InitData builds one row
 * per tag from listBingObsTag, then appends the three switch rows. The switch rows take their
 * state from the board setting, while tag rows take theirs from the board's filter rule. The click
 * handlers toggle rows and keep the "all" checkbox in step with the tag rows. On confirm, the
 * switches are written back to mSet and a new tag filter rule is built. The board and setting are
 * then saved, the month and week views refreshed, and the window closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using LorroRix.Base;
using LorroRix.Model;
using ModelScheduleTag = LorroRix.Model.ModelFilterTag;
using LorroRix.ViewCtrl;
using LorroRix.Common;
using static LorroRix.CLanguage;

namespace LorroRix.View
{
    /// <summary>
    /// WinCalendarTag.xaml 的交互逻辑
    /// </summary>
    public partial class WinCalendarTag : Window
    {
        /// <summary>
        /// Calendar board taken from listFixBoard under CString.calender; its tag filter rule is
        /// read in InitData and replaced on confirm.
        /// </summary>
        private ModelBoard modelBoard;
        /// <summary>
        /// Holds the three switch values; InitData fills it from dicBoardSetting only while it is
        /// still null.
        /// </summary>
        private ModelBoardSetting mSet;
        private SortableObservableCollection<ModelScheduleTag> scheduleTags = new SortableObservableCollection<ModelScheduleTag>();

        private LorroRix.Operation.AppBoardData operateDBLoc = CState.appData.appBoardData;
        public WinCalendarTag()
        {
         
            InitializeComponent();
            this.Activated += (o, e1) =>
            {
                Topmost = true;
            };
            allCheck.Text = CState.clan.GetLanFromEnum(EMulLanguage.strAllCheck);
            // The "all" row has no count of its own.
            allCheck.Count = "";
            allCheck.IsChecked = false;
            // Resizing is switched off while the left button is held and restored on release.
            this.PreviewMouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                    this.ResizeMode = ResizeMode.NoResize;
            };

            this.PreviewMouseLeftButtonUp += delegate (object sender, MouseButtonEventArgs e)
            {
                if (this.ResizeMode == ResizeMode.NoResize)
                    this.ResizeMode = ResizeMode.CanResize;
            };
            // Runs after InitializeComponent because it sets allCheck and the list's ItemsSource.
            InitData();
        }

        private void uHeader_CloseEx(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void uHeader_Confirm(object sender, RoutedEventArgs e)
        {
            // With both name and id blank nothing is saved and the window stays open.
            if (String.IsNullOrWhiteSpace(modelBoard.board_name) && String.IsNullOrWhiteSpace(modelBoard.board_id))
            {
                return;
            }
            modelBoard.modify_timeEx = CMethod.GetDateTimeNow(); ;
            List<string> st = new List<string>();
            // When "all" is checked, only the allTag marker is stored instead of individual ids;
            // InitData reads that marker back and checks every tag row.
            if (allCheck.IsChecked)
            {
                st.Clear();
                foreach (var item in scheduleTags)
                {
                    // The three fixed rows are switches, not tags: they go to mSet and never into
                    // st.
                    if(item.Tag_Id == "TodoTag")
                        mSet.TodoSorption = item.Tag_Checked;
                    else if(item.Tag_Id == "DoneTag")
                        mSet.DoneSorption = item.Tag_Checked;
                    else if (item.Tag_Id == "Done24Tag")
                        mSet.Sorption = item.Tag_Checked;
                }
                st.Add(CState.allTag);
            }
            else
            {
                st.Clear();
                foreach (var item in scheduleTags)
                {
                    if (item.Tag_Id == "TodoTag")
                        mSet.TodoSorption = item.Tag_Checked;
                    else if (item.Tag_Id == "DoneTag")
                        mSet.DoneSorption = item.Tag_Checked;
                    else if (item.Tag_Id == "Done24Tag")
                        mSet.Sorption = item.Tag_Checked;
                    else if (item.Tag_Checked)
                    {
                        st.Add($"{item.Tag_Id}");
                    }
                        
                }
            }

            // Only the tag part of the rule is replaced; the existing contain_list is carried into
            // the new rule.
            List<string> ss = modelBoard.board_filter_rule_TagList.contain_list;
            modelBoard.board_filter_rule_TagList = new Cboard_filter_rule(st, ss);

            // The board and setting are saved before the month and week views are rebuilt.
            operateDBLoc.ModifyFixBoard(modelBoard);
            CState.appData.appFixBoard.UpdateBoardSetting(CString.calender, mSet);
            CState.fStart.SetCalendarBoardMonthView();
            CState.fStart.setCalendarBoardWeekView();
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left button is not down; the exception is swallowed so the
            // window simply does not move.
            try
            {
                this.DragMove();
            }
            catch (Exception)
            {

            }
        }

        public void InitData()
        {
            Dictionary<String, ModelTag> listObsTag = CState.fStart.listBingObsTag;
            // Maps tag id to the set of keys of state-0 entries carrying it; a set counts each
            // entry once even if its tag_list repeats the tag. Example: two state-0 entries and
            // one state-1 entry, all tagged "a", give a count of "2".
            Dictionary<string, HashSet<string>> tagsFromList = new Dictionary<string, HashSet<string>>();
            foreach(var kv in CState.fStart.dicModelListAll)
            {
                if (kv.Value.state == 0)
                {
                    foreach (var tag in kv.Value.tag_list)
                    {
                        if (!tagsFromList.ContainsKey(tag))
                        {
                            tagsFromList.Add(tag, new HashSet<string>());
                        }
                        tagsFromList[tag].Add(kv.Key);
                    }
                }
                   
            }
            

            foreach (var kv in listObsTag)
            {
                ModelScheduleTag mst = new ModelScheduleTag();
                mst.Tag_Id = kv.Value.tag_id;
                mst.Tag_Name = kv.Value.tag_name;
                // Shows "0" when no state-0 entry carries the tag.
                mst.Tag_Count = $"{(tagsFromList.ContainsKey(kv.Value.tag_id)? tagsFromList[kv.Value.tag_id].Count:0)}";
                mst.Tag_Checked = false;
                scheduleTags.Add(mst);
            }

            var _ESCBoard = CState.appData.listFixBoard;
            modelBoard = _ESCBoard[CString.calender];

            if(mSet == null)
            {
                mSet = CState.fStart.dicBoardSetting[modelBoard.board_id];
            }
            

            ModelScheduleTag moTodo = new ModelScheduleTag();
            moTodo.Tag_Id = "TodoTag";
            moTodo.Tag_Name = "未完成的日程";
            moTodo.Tag_Checked = mSet.TodoSorption;
            scheduleTags.Add(moTodo);

            ModelScheduleTag moDone = new ModelScheduleTag();
            moDone.Tag_Id = "DoneTag";
            moDone.Tag_Name = "已完成的日程";
            moDone.Tag_Checked = mSet.DoneSorption;
            scheduleTags.Add(moDone);

            ModelScheduleTag moDone24 = new ModelScheduleTag();
            moDone24.Tag_Id = "Done24Tag";
            moDone24.Tag_Name = "只显示在24小时内完成的日程";
            moDone24.Tag_Checked = mSet.Sorption;
            // The 24-hour row is shown only while finished items are shown; TagCheck_Click changes
            // this later.
            if (mSet.DoneSorption)
            {
                moDone24.Tag_Vb = Visibility.Visible;
            }
            else
            {
                moDone24.Tag_Vb = Visibility.Collapsed;
            }
            scheduleTags.Add(moDone24);

            List<string> st = modelBoard.board_filter_rule_TagList.contain_tag;
            // The marker means every tag row starts checked, whatever ids are also listed.
            if (st.Contains(CState.allTag))
            {
                allCheck.IsChecked = true;
                foreach (ModelScheduleTag item in scheduleTags)
                {
                    if(item.Tag_Id != "TodoTag" && item.Tag_Id != "DoneTag" && item.Tag_Id != "Done24Tag")
                        item.Tag_Checked = true;
                }
                
            }
            else
            {
                allCheck.IsChecked = false;
                foreach (ModelScheduleTag item in scheduleTags)
                {
                    // A fixed switch row is set true if its id appears in st, but is never cleared
                    // here, so its mSet state stays otherwise.
                    if (st.Contains(item.Tag_Id))
                    {
                        item.Tag_Checked = true;
                    }
                    else
                    {
                        if(item.Tag_Id != "TodoTag" && item.Tag_Id != "DoneTag" && item.Tag_Id != "Done24Tag")
                            item.Tag_Checked = false;
                        
                    }
                }
                    
            }

            // Clearing ItemsSource before assigning the same collection again makes the list
            // regenerate its items, so changed row values show.
            this.scheduleTagList.ItemsSource = null;
            this.scheduleTagList.ItemsSource = scheduleTags;
        }

        private void AllCheck_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox state is toggled here by hand, and only tag rows follow it; the three
            // switch rows keep their state.
            allCheck.IsChecked = !allCheck.IsChecked;
            if (scheduleTags != null && scheduleTags.Count > 0)
            {
                foreach (ModelScheduleTag mt in scheduleTags)
                {
                    if (mt.Tag_Id != "TodoTag" && mt.Tag_Id != "DoneTag" && mt.Tag_Id != "Done24Tag")
                        mt.Tag_Checked = allCheck.IsChecked;
                }
            }
            this.scheduleTagList.ItemsSource = null;
            this.scheduleTagList.ItemsSource = scheduleTags;
        }

        private void TagCheck_Click(object sender, RoutedEventArgs e)
        {
            // The sender is expected to be a uTextBoxWithCheckBox; its state is toggled by hand.
            uTextBoxWithCheckBox m = sender as uTextBoxWithCheckBox;
            m.IsChecked = !m.IsChecked;
            // Toggling DoneTag shows or hides the last row, Done24Tag; hiding does not uncheck it,
            // and Confirm still saves its Tag_Checked into mSet.Sorption.
            if(m.Id == "DoneTag" && m.IsChecked)
            {
                scheduleTags[scheduleTags.Count-1].Tag_Vb = Visibility.Visible;
                this.scheduleTagList.ItemsSource = null;
                this.scheduleTagList.ItemsSource = scheduleTags;
            }
            else if (m.Id == "DoneTag" && !m.IsChecked)
            {
                scheduleTags[scheduleTags.Count - 1].Tag_Vb = Visibility.Collapsed;
                this.scheduleTagList.ItemsSource = null;
                this.scheduleTagList.ItemsSource = scheduleTags;
            }
            // Copies the new state into the matching row and updates the "all" checkbox.
            ChangeAllCheckState(m);
        }

        /// <summary>
        /// Copies m's state into the row with the same id. Switch rows never affect "all".
        /// Unchecking a tag clears "all" at once, while checking a tag rescans the tag rows and
        /// sets "all" only if every one is checked. Example: with three tag rows, two already
        /// checked, checking the third leaves allTag true, so "all" becomes checked.
        /// </summary>
        private void ChangeAllCheckState(uTextBoxWithCheckBox m)
        {
            foreach (ModelScheduleTag mrr in this.scheduleTags)
            {
                if (m.Id == mrr.Tag_Id)
                {
                    mrr.Tag_Checked = m.IsChecked;
                }
            }
            if (m.Id == "TodoTag" || m.Id == "DoneTag" || m.Id == "Done24Tag")
            {
                return;
            }
            else if (!m.IsChecked)
            {
                allCheck.IsChecked = false;
            }
            else
            {
                bool allTag = true;
                if (scheduleTags != null && scheduleTags.Count > 0)
                {
                    foreach (ModelScheduleTag mt in scheduleTags)
                    {
                        if (mt.Tag_Id == "TodoTag" || mt.Tag_Id == "DoneTag" || mt.Tag_Id == "Done24Tag")
                            continue;
                        if (mt.Tag_Checked == false)
                            allTag = false;
                    }
                }
                allCheck.IsChecked = allTag;
            }
        }
    }
}
