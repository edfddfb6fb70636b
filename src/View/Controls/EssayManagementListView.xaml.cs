/*
 * Shows the note boards in a ListView, each with a count of active memos that match its tag rules.
 * InitBoardData builds a collection from CState.appData.listBingObsNote sorted by creation time,
 * computes each board's count and ListIndex, then binds it on the dispatcher thread. Loading also
 * starts a background tag and note sync when the server sync worker is idle. Adding and editing
 * both open CState.windowControl.ShowEaasySetting, with an empty id for a new board. Deleting
 * marks a board unused and passes it to appNoteData, and it is refused while only one board
 * remains.
 */
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Base;

namespace LorroRix.View.Controls
{
    /// <summary>
    /// EssayManagementListView.xaml 的交互逻辑
    /// </summary>
    public partial class EssayManagementListView : BaseControl
    {
        #region 定义成员 
        private LocalDb localDB = new LocalDb();

        /// <summary>
        /// Bound collection for listViewNote; InitBoardData replaces it and ReleaseResources sets
        /// it to null.
        /// </summary>
        private SortableObservableCollection<ModelNote> listBingObsNote = new SortableObservableCollection<ModelNote>();
        #endregion


        //生成器构造方法
        public EssayManagementListView()
        {
            InitializeComponent();

            //动态资源绑定
            Utils.ResourceUtils. SetDynamicResourceKey(TbNoteMgr, TextBlock.TextProperty, "EssaySetting");

            AddGrid.Background = GlobalGdiResources.GetBrush("NAddWhite");

            // The help button and its brush are shown only when CState.sysArea is true.
            if (CState.sysArea)
            { 
                GridHelp.Visibility = Visibility.Visible;
                GridHelp.Background = GlobalGdiResources.GetBrush("help");
            }
            else
            {
                GridHelp.Visibility = Visibility.Hidden;
            }
        }

        //加载时处理
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //更新数据
            InitBoardData();

            try
            {
                // The sync starts only when the server sync worker is idle; inside one task tags
                // sync before notes, and the task is not awaited, so loading continues at once.
                if (!CState.syncServerData.backWork.IsBusy)
                {
                    //不等待，后台执行
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        CState.asyncApp.asyncTag.SyncTagData();
                        CState.asyncApp.asyncNote.SyncNoteData();
                    });
                }
            }
            catch { }


        }

        //关闭时处理
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            BindingOperations.ClearAllBindings(this);
            ReleaseResources();

            // Both handlers are detached so a reused instance does not run them again after
            // unloading.
            this.Loaded -= Window_Loaded;
            this.Unloaded -= Window_Unloaded;
            GC.SuppressFinalize(this);

            return;

        }

        //释放资源,UI绑定了资源
        private void ReleaseResources()
        {
            this.AddGrid.Background = null;
            this.GridHelp.Background = null;
            listViewNote.ItemsSource = null;
            listBingObsNote = null;
        }


        #region 公共方法
        //初始化数据
        public void InitBoardData()
        {
            // Boards are copied from the app dictionary's values in ascending create_timeEx order,
            // so later changes elsewhere reach this view only on the next call.
            listBingObsNote = new SortableObservableCollection<ModelNote>(CState.appData.listBingObsNote.OrderBy(item => item.Value.create_timeEx).Select(item => item.Value));

            //统计
            StatisticsNoteCount();

            //ListItem添加项绑定数据集合
            if (listViewNote.Dispatcher.CheckAccess())
            {
                this.listViewNote.ItemsSource = null;
                this.listViewNote.ItemsSource = listBingObsNote;//给控件子项设置数据源 
            }
            else
            {
                // When called off the UI thread, the rebinding is marshalled synchronously through
                // the list's dispatcher.
                this.listViewNote.Dispatcher.Invoke((Action)(() =>
                {
                    this.listViewNote.ItemsSource = null;
                    this.listViewNote.ItemsSource = listBingObsNote;//给控件子项设置数据源   
                }));
            }





        }

        //统计笔记数量
        private void StatisticsNoteCount()
        {
            foreach (var item in this.listBingObsNote)
            {
                StatisticsNoteCount(item);
            }

            // The per-board overload sets every ListIndex to 2, then the first board alone is set
            // to 1; an empty list is skipped.
            if (listBingObsNote.Count > 0)
            {
                listBingObsNote[0].ListIndex = 1;
            }
        }

        public void StatisticsNoteCount(ModelNote board)
        {
            var listBingObs = new SortableObservableCollection<ModelMemo>();
            // A board missing from the app dictionary keeps an empty collection and shows a count
            // of 0.
            if (CState.appData.listBingObsNote.ContainsKey(board.board_id))
            {
                listBingObs.Clear();
                var tags = board.board_filter_rule_TagList.contain_tag;
                // Only memos in FILE_STATE_USED are considered, taken from all memos in appData.
                var data = CState.appData.listBingObsMemo.Where(itemData => itemData.Value.state == (int)CommonEnum.FileState.FILE_STATE_USED).Select(itemData => itemData.Value).ToList();//当前集合只包含有效的数据

                this.FilterAndBingEaasyData(tags, data, listBingObs);

            }
            //集合数量
            board.boardItemCount = listBingObs.Count.ToString();  //过滤后的数量

            board.ListIndex = 2;
        }


        /// <summary>
        /// 根据标签过滤数据
        /// </summary>
        private void FilterAndBingEaasyData(List<string> tags, List<ModelMemo> data, SortableObservableCollection<ModelMemo> listBingObs)
        {
            //根据标签数据过滤

            foreach (var item in data)
            {
                bool isAddItem = false;
                // A memo is added when the board's tags contain allTag, when the memo has no tag
                // list, when its list is empty and the board has noTag, or when any of its tags is
                // in the board's tags. E.g. board [work] with memo [home, work] is added; an empty
                // list without noTag in the board is not.
                if (tags.Contains(CState.allTag)) //包含<所有>标签，全部显示
                {
                    // 显示所有数据
                    isAddItem = true;
                }
                else if (item.tag_list == null)
                {
                    // 显示所有数据
                    isAddItem = true;
                }
                else if (item.tag_list.Count == 0 && tags.Contains(CState.noTag))
                {
                    //这个包含无标签                  
                    isAddItem = true;
                }
                else
                {
                    //这个里面包含次Memo的任意一个标签 
                    foreach (var tagName in item.tag_list)
                    {
                        if (tags.Contains(tagName))
                        {
                            isAddItem = true;
                            // The first matching tag is enough, so the scan stops there.
                            break;
                        }
                    }
                }


                if (isAddItem)
                {
                    listBingObs.Add(item);
                }

            }


        }
        #endregion

        //使用帮助
        private void Help_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Shell execution hands the address to the system's default handler.
            var psi = new ProcessStartInfo("https://www.notes-help.example/essay-list-guide/") { UseShellExecute = true };
            Process.Start(psi);
        }

        private void AddNote_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            AddNewItem();
        }

        private void GridNoteList_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            AddNewItem();
        }

        private void listViewNote_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a press whose original source is the ScrollViewer itself, meaning empty space
            // rather than an item, creates a board; marking it handled stops further processing.
            if (e.OriginalSource.GetType() == typeof(ScrollViewer))
            {
                AddNewItem();
                e.Handled = true;
            }
        }

        //编辑
        private void TxtNote_EditEvent(object sender, RoutedEventArgs e)
        {
            ListBoxItem myItem = null;

            try
            {

                // Walks from the sender up through every visual ancestor; each ListBoxItem holding
                // a ModelNote opens the setting window with that board's id.
                for (DependencyObject obj = sender as DependencyObject; obj != null; obj = VisualTreeHelper.GetParent(obj))
                {
                    myItem = obj as ListBoxItem;
                    if (myItem != null)
                    {
                        //获取选中文字，拿到数据解雇  
                        var note = myItem.Content as ModelNote;
                        if (note != null)
                        {
                            //笔记编辑
                            CState.windowControl.ShowEaasySetting(note.board_id);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("btnOperateHandle", ex);
            }
        }

        //删除
        private void TxtNote_DelEventEx(object sender, RoutedEventArgs e)
        {
            // Deletion needs more than one board; with one left, the else branch only shows an
            // information dialog.
            if (this.listBingObsNote.Count > 1)
            {
                // IsDeleteConfirm decides whether a confirmation dialog comes first; the confirmed
                // and unconfirmed branches then run the same removal.
                if (CState.appData.appSystemData.IsDeleteConfirm())
                {
                    var msgWin = new WinMessage();
                    msgWin.ShowMessage(ResourceUtils.GetResource("DeleteNoteBoradTip"), ResourceUtils.GetResource("DeleteNoteBoardMsg"), ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonDeleteText"));

                    // Removal runs only when the dialog returns true.
                    if (msgWin.ShowDialog() == true)
                    {

                        ListBoxItem myItem = null;
                        try
                        {

                            for (DependencyObject obj = sender as DependencyObject; obj != null; obj = VisualTreeHelper.GetParent(obj))
                            {
                                myItem = obj as ListBoxItem;
                                if (myItem != null)
                                {
                                    //获取选中文字，拿到数据解雇  
                                    var board = myItem.Content as ModelNote;
                                    if (board != null)
                                    {
                                        // The board is soft-deleted: its state becomes
                                        // FILE_STATE_UNUSED and modify_timeEx is stamped before it
                                        // leaves the bound list and DeleteBoard receives it.
                                        board.state = (int)CommonEnum.FileState.FILE_STATE_UNUSED;
                                        board.modify_timeEx = CMethod.GetDateTimeNow();

                                        this.listBingObsNote.Remove(board);
                                        CState.appData.appNoteData.DeleteBoard(board);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            WriteLog.Write("btnOperateHandle", ex);
                        }
                    }
                }
                else
                {
                    ListBoxItem myItem = null;
                    try
                    {

                        for (DependencyObject obj = sender as DependencyObject; obj != null; obj = VisualTreeHelper.GetParent(obj))
                        {
                            myItem = obj as ListBoxItem;
                            if (myItem != null)
                            {
                                //获取选中文字，拿到数据解雇  
                                var board = myItem.Content as ModelNote;
                                if (board != null)
                                {
                                    // Same soft delete as the confirmed branch, applied without
                                    // asking.
                                    board.state = (int)CommonEnum.FileState.FILE_STATE_UNUSED;
                                    board.modify_timeEx = CMethod.GetDateTimeNow();

                                    this.listBingObsNote.Remove(board);
                                    CState.appData.appNoteData.DeleteBoard(board);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteLog.Write("btnOperateHandle", ex);
                    }
                }
            }
            else
            {
                var msgWin = new WinMessage();
                // The cancel text is empty here, so only the acknowledge button text is supplied.
                msgWin.ShowMessage(ResourceUtils.GetResource("DeleteBoardTip"), ResourceUtils.GetResource("DeleteBoardMsg"), "", ResourceUtils.GetResource("ButtonKnowText"));
                msgWin.ShowDialog();
            }

        }


        private void AddNewItem()
        {
            //笔记新建，id为空
            CState.windowControl.ShowEaasySetting("");
        }




    }
}
