/*
 * Hosts a settings and management window with a left tree menu of eleven entries and one content
 * area, ActiveItem, whose page is replaced on each navigation. Clicking a menu entry resets the
 * public navigation fields and calls InitTreeItem with a 1-based page index. InitTreeItem
 * recolours the menu and then calls UpdateActivePage. UpdateActivePage reads fields such as
 * boardId, planId, isAddBoard and calendarPage to choose between a list page and a detail or form
 * page, and some pages start a background server sync. Other code reaches the window through the
 * Instance property, sets those fields, then navigates; it can also ask the open page to reload
 * through RefreshData. On load, notices are fetched off the UI thread, and closing the window
 * clears the singleton so a fresh window is built next time.
 */
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Module;
using LorroRix.Utils;
using Panuon.WPF.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;
using LorroRix.Model;
using System.Threading.Tasks;
using LorroRix.View.Controls;
using Syncfusion.Windows.Tools.Controls;

namespace LorroRix.View
{
    public partial class WinView : Base.BaseWindow
    {
        /// <summary>
        /// Board id read by pages 4 and 5. A non-empty value opens the board or essay detail view
        /// instead of the list, unless isAddPlan is set. Menu clicks reset it to an empty string.
        /// </summary>
        public string boardId;
        /// <summary>
        /// Plan id passed to RepeatTodoView on page 8. It is reset to an empty string on every menu
        /// click.
        /// </summary>
        public string planId;
        /// <summary>
        /// When true, page 4 opens BoardManagementView for boardId even if boardId is empty.
        /// </summary>
        public bool isAddBoard = false;
        /// <summary>
        /// When true, page 5 opens EssaySettingView for boardId.
        /// </summary>
        public bool isAddNote = false;
        /// <summary>
        /// On page 8 it opens RepeatTodoView with planId. On pages 4 and 5 it forces the list view
        /// even when boardId is set.
        /// </summary>
        public bool isAddPlan = false;
        /// <summary>
        /// Takes priority over the other page-8 flags and opens RepeatTodoView built from
        /// conversation.
        /// </summary>
        public bool isOcrPlan = false;
        /// <summary>
        /// Conversation handed to RepeatTodoView when isOcrPlan is set.
        /// </summary>
        public ModelConversation conversation;
        /// <summary>
        /// Makes page 2 show MemberScanView with payUrl instead of the benefits page.
        /// </summary>
        public bool isScanPage = false;
        /// <summary>
        /// Page index last passed to InitTreeItem, which RefreshData uses to decide which page to
        /// reload. It stays -1 until the first navigation.
        /// </summary>
        public int pageIndex = -1;
        /// <summary>
        /// Address given to MemberScanView when isScanPage is set. It is cleared on each menu
        /// click.
        /// </summary>
        public string payUrl = string.Empty;
        /// <summary>
        /// Calendar kind passed to both calendar form views on page 9.
        /// </summary>
        public int calendarType = 1;
        /// <summary>
        /// True while the account page is open. TreeViewItem_MouseLeftButtonDown ignores menu
        /// clicks in this state if the user is not logged in.
        /// </summary>
        private bool IsAccount = false;
        /// <summary>
        /// Chooses the sub-view of page 9. Values 1 to 4 each pick a view and are reset to 0 after
        /// use. Any other value falls through to the default selection based on VIP status.
        /// </summary>
        public int calendarPage = 0;
        /// <summary>
        /// Extra value passed to CalendarAddFormView when calendarPage is 4.
        /// </summary>
        public int calendarDiv = 0;
        /// <summary>
        /// Calendar record passed to CalendarFormView when calendarPage is 3.
        /// </summary>
        public ModelCalendar calendarInfo;
        /// <summary>
        /// Client used only to load the notice list.
        /// </summary>
        private ApiV5 apiV5 = new ApiV5();
        /// <summary>
        /// One highlight brush shared by every instance, used for the selected menu text and for
        /// the logged-in user name.
        /// </summary>
        private static readonly Brush ChooseColorBrush = ColorHelper.GetBrush("#FF9900");
        /// <summary>
        /// Backing field of Instance. Window_Closed sets it to null.
        /// </summary>
        private static WinView _instance;
        /// <summary>
        /// Private so that windows are only created through Instance.
        /// </summary>
        private WinView()
        {
            this.InitializeComponent();
            // Must run before InitLoginStatus, because ChangeTreeMenu returns early while the tree
            // has no items.
            InitTreeMenu();
            InitLoginStatus();
        }
        /// <summary>
        /// Returns the current window, or builds a new one when there is none or the existing one
        /// is not loaded. A window that has been created but not yet shown also reports not loaded,
        /// so a second call before Show builds another window. Callers should keep the reference
        /// they were given.
        /// </summary>
        public static WinView Instance
        {
            get
            {
                if (_instance == null || !_instance.IsLoaded)
                {
                    _instance = new WinView();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Applies the normal form style, then runs the notice fetch on a thread-pool thread and
        /// awaits it so the network call does not block the UI. Exceptions from either step are
        /// logged rather than thrown.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                CMethodWin.SetFormStyle(this, ETypeLayer.normal);
                await Task.Run(() =>
                {
                    // Despite its name, this method is synchronous. It runs inside Task.Run, which
                    // is why its UI updates go through the dispatcher.
                    GetAppNoticeAsync(); 
                });
            }
            catch (Exception ex)
            {
                WriteLog.Write("AppSetting Load", ex);
            }
        }
        /// <summary>
        /// Loads the notice list into shared app state. If any notice is unread, it sets the shared
        /// flag and adds a red dot to the notice menu entry.
        /// </summary>
        private void GetAppNoticeAsync()
        {
            try
            {
                // Runs on a background thread. If this call throws, the catch stores a null list.
                List<ModelNotice> list = apiV5.ApiOther.GetNoticeList();
                CState.appData.noticeList = list;
                // The unread check runs against the list that was just fetched, so the flag and
                // the badge match what the title bar will show.
                if (CState.appData.appNoticeData.IsExistUnReadNotice(list))
                {
                    CState.hasUnReadNotice = true;
                    // The badge changes tree controls, so it has to run on the UI thread. Invoke
                    // blocks this worker until the badge is drawn.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // 10 is a 0-based position in treeTable.Items. It points to the eleventh
                        // entry added in InitTreeMenu, "appNotice", not to InitTreeItem page 10.
                        UpdateTreeViewItemByAlert(10);
                    });
                }
            }
            catch
            {
                // A failed fetch leaves a null list rather than an old one, so later readers must
                // allow for null.
                CState.appData.noticeList = null;
            }
            // The title bar shows the notices fetched here, set on the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() => titleBar.InitNotice());
        }
        /// <summary>
        /// Runs however the window closes, including titleBar_Close, and releases the window's
        /// references so it can be collected.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Clearing the static and shared references makes the next page open build a new
                // window instead of showing this closed one, however it was closed.
                _instance = null;
                // titleBar_Close also clears this, but a close from elsewhere reaches only this
                // handler.
                CState.windowControl.winView = null;
                BindingOperations.ClearAllBindings(this);
                // After this runs, treeTable and ActiveItem are null. Later calls such as
                // UpdateActivePage and ShowTreeViewItem then return early at their null checks.
                ReleaseResources();
                // Removes both handlers from this closed instance.
                this.Loaded -= Window_Loaded;
                this.Closed -= Window_Closed;
                GC.SuppressFinalize(this);
            }
            catch (Exception ex)
            {
                WriteLog.Write("AppSetting Closed", ex);
            }
        }
        /// <summary>
        /// Drops the brushes, the menu and the hosted page view so the closed window holds no
        /// references to them.
        /// </summary>
        private void ReleaseResources()
        {
            this.UserGrid.Background = null;
            this.VipIcon.Background = null;
            this.treeTable = null;
            this.ActiveItem.Content = null;
            // The content is cleared first so the old page view is detached before the ActiveItem
            // reference is dropped.
            this.ActiveItem = null;
        }
        #region 用户登录状态初始化
        /// <summary>
        /// Can be called from any thread. From another thread, Invoke runs the update synchronously
        /// on the UI thread and waits for it to finish.
        /// </summary>
        public void InitLoginStatus()
        {
            if (this.Dispatcher.CheckAccess())
            {
                InitLoginStatusEvent();
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    InitLoginStatusEvent();
                });
            }
        }
        /// <summary>
        /// Sets the avatar, user text, VIP icon and menu hover style from the shared login state.
        /// Any exception is logged and leaves the controls as they were.
        /// </summary>
        private void InitLoginStatusEvent()
        {
            try
            {
                if (CState.loginShare.IsValid())
                {
                    // Uses the stored head image if there is one, otherwise the default "Nuser"
                    // brush.
                    this.UserGrid.Background = CState.loginShare.headImg != null ? CState.loginShare.headImg : GlobalGdiResources.GetBrush("Nuser");
                    // The logged-in user area shows the numeric uid as text.
                    this.UserTb.Text = CState.loginShare.myUid.ToString();
                    // The icon brush is set here, and only when the user has VIP days left.
                    // UpdateVipIcon later changes only visibility.
                    if (CState.loginShare.mVipDays > 0)
                    {
                        this.VipIcon.Background = GlobalGdiResources.GetBrush("NVip");
                        this.VipIcon.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.VipIcon.Visibility = Visibility.Collapsed;
                    }
                    ChangeTreeMenu(true);
                }
                else
                {
                    this.UserGrid.Background = GlobalGdiResources.GetBrush("Nuser");
                    // The text is tied to the "NoLoginText" resource key rather than set to a
                    // fixed string.
                    this.UserTb.SetDynamicResourceKey(TextBlock.TextProperty, "NoLoginText");
                    this.VipIcon.Visibility = Visibility.Collapsed;
                    // Logged-out menu items get transparent hover and selected backgrounds.
                    ChangeTreeMenu(false); 
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("AppSetting Login Init", ex);
            }
        }
        /// <summary>
        /// Shows the VIP icon only while mVipDays is above 0. It does not set the icon brush, so it
        /// relies on InitLoginStatusEvent having set it. Calls from other threads are marshalled to
        /// the UI thread.
        /// </summary>
        public void UpdateVipIcon()
        {
            if (this.Dispatcher.CheckAccess())
            {
                if (CState.loginShare.mVipDays > 0)
                {
                    this.VipIcon.Visibility = Visibility.Visible;
                }
                else
                {
                    this.VipIcon.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (CState.loginShare.mVipDays > 0)
                    {
                        this.VipIcon.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.VipIcon.Visibility = Visibility.Collapsed;
                    }
                });
            }
        }
        /// <summary>
        /// Gives every menu item black hover and selected backgrounds when logged in, and
        /// transparent ones otherwise. It does nothing while the tree is missing or empty.
        /// </summary>
        private void ChangeTreeMenu(bool isLogin)
        {
            if (this.treeTable == null || this.treeTable.Items.Count == 0)
                return;
            foreach (TreeViewItem item in this.treeTable.Items)
            {
                if (isLogin)
                {
                    TreeViewItemHelper.SetHoverBackground(item, Brushes.Black);
                    TreeViewItemHelper.SetSelectedBackground(item, Brushes.Black);
                }
                else
                {
                    TreeViewItemHelper.SetHoverBackground(item, Brushes.Transparent);
                    TreeViewItemHelper.SetSelectedBackground(item, Brushes.Transparent);
                }
            }
        }
        #endregion
        #region 树菜单初始化
        /// <summary>
        /// Rebuilds the menu from scratch. The order of the calls fixes each item's position: item
        /// n here is InitTreeItem page n+1 and treeTable.Items index n-1.
        /// </summary>
        private void InitTreeMenu()
        {
            try
            {
                this.treeTable.Items.Clear();
                AddTreeViewItem("appSetting", "AppSettings", GlobalGdiResources.GetBrush("app_setting"));
                AddTreeViewItem("memberBenefits", "MemberBenefits", GlobalGdiResources.GetBrush("benefits"));
                AddTreeViewItem("tagManagement", "TagManagement", GlobalGdiResources.GetBrush("tag_mgr"));
                AddTreeViewItem("todoBoard", "TodoBoard", GlobalGdiResources.GetBrush("TodoList"));
                AddTreeViewItem("essaySetting", "EssaySetting", GlobalGdiResources.GetBrush("NoteList"));
                AddTreeViewItem("calendarSetting", "CalendarSetting", GlobalGdiResources.GetBrush("calendar_setting"));
                AddTreeViewItem("programmeSetting", "ProgrammeSetting", GlobalGdiResources.GetBrush("programme_setting"));
                AddTreeViewItem("repeatTodo", "RepeatTodo", GlobalGdiResources.GetBrush("repeat_todo"));
                AddTreeViewItem("calendarManagement", "CalendarManagement", GlobalGdiResources.GetBrush("calendar"));
                // This entry's resource key does not follow the pattern of its name, so the text
                // shown comes from "TrayUseTutorialText".
                AddTreeViewItem("useTutorial", "TrayUseTutorialText", GlobalGdiResources.GetBrush("quick_setting"));
                // The eleventh entry, at Items index 10, receives the unread-notice badge.
                AddTreeViewItem("appNotice", "SystemNotice", GlobalGdiResources.GetBrush("NNotice"));
                this.treeTable.Items.Refresh();
            }
            catch (Exception ex)
            {
                WriteLog.Write("AppSetting Tree Init", ex);
            }
        }
        /// <summary>
        /// Main navigation entry point. It stores the page, un-highlights every item, highlights
        /// the chosen one with its "_choose" icon, and loads the page. Index 0 and index 12
        /// highlight nothing, because no case matches them. Index 0 shows the login page, and 12
        /// shows the customer-service page.
        /// </summary>
        public void InitTreeItem(int index = 0, bool isAccount = false)
        {
            this.pageIndex = index;
            // Stays true until the next call with isAccount false, which changes how menu clicks
            // behave.
            this.IsAccount = isAccount;
            CMethodWin.SetFormStyle(this, ETypeLayer.normal);
            // Resets every item to its normal icon and white text first, so only the item chosen
            // below ends up highlighted.
            ClearTreeViewItem();
            switch (index)
            {
                case 1:
                    ShowTreeViewItem(index, GlobalGdiResources.GetBrush("app_setting_choose"));
                    break;
                case 2:
                    ShowTreeViewItem(index, GlobalGdiResources.GetBrush("benefits_choose"));
                    break;
                case 3:
                    ShowTreeViewItem(index, GlobalGdiResources.GetBrush("tag_mgr_choose"));
                    break;
                case 4:
                    ShowTreeViewItem(index, GlobalGdiResources.GetBrush("TodoListChoose"));
                    break;
                case 5:
                    ShowTreeViewItem(index, GlobalGdiResources.GetBrush("NoteList_choose"));
                    break;
                case 6:
                    ShowTreeViewItem(index, GlobalGdiResources.GetBrush("calendar_setting_choose"));
                    break;
                case 7:
                    ShowTreeViewItem(index, GlobalGdiResources.GetBrush("programme_setting_choose"));
                    break;
                case 8:
                    ShowTreeViewItem(index, GlobalGdiResources.GetBrush("repeat_todo_choose"));
                    break;
                case 9:
                    ShowTreeViewItem(index, GlobalGdiResources.GetBrush("calendar_choose"));
                    break;
                case 10:
                    ShowTreeViewItem(index, GlobalGdiResources.GetBrush("quick_setting_choose"));
                    break;
                case 11:
                    ShowTreeViewItem(index, GlobalGdiResources.GetBrush("NNotice_select"));
                    break;
                default:
                    break;
            }
            if (this.IsAccount)
            {
                // The account page refreshes the login display before showing LoginView, so the
                // avatar and VIP icon reflect the current session.
                this.InitLoginStatus();
                UpdateActivePage(0);
            }
            else
            {
                // Un-highlights the user name, which UpdateActivePage(0) may have coloured when
                // the account page was shown.
                this.UserTb.Foreground = Brushes.White;
                UpdateActivePage(index);
            }
        }
        /// <summary>
        /// Builds one menu entry. The header is a horizontal StackPanel holding an icon Grid at
        /// child 0 and a TextBlock at child 1, and ShowTreeViewItem and the badge methods depend on
        /// that order. The header string is used both as the initial text and as the resource key.
        /// The Name is what the click handler maps to a page.
        /// </summary>
        private void AddTreeViewItem(string name, string header, Brush icon)
        {
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            Grid widget = new Grid()
            {
                Background = icon,
                Height = 16,
                Width = 16
            };
            panel.Children.Add(widget);
            TextBlock textBlock = new TextBlock()
            {
                Foreground = Brushes.White,
                FontSize = 14,
                Margin = new Thickness(8, 0, 0, 0),
                Text = header
            };
            // Replaces the literal text with a lookup of the header key, so the shown text comes
            // from resources.
            textBlock.SetDynamicResourceKey(TextBlock.TextProperty, header);
            panel.Children.Add(textBlock);
            TreeViewItem treeViewItem = new TreeViewItem
            {
                Name = name,
                Header = panel,
                Height = 40,
                Cursor = Cursors.Hand
            };
            // The preview (tunnelling) event fires before the TreeView handles the click itself.
            treeViewItem.PreviewMouseLeftButtonDown += TreeViewItem_MouseLeftButtonDown;
            this.treeTable.Items.Add(treeViewItem);
        }
        /// <summary>
        /// Adds a red dot as the last child of the item header at the 0-based Items position given.
        /// The dot sits in a Canvas, which takes no layout space, so it is drawn beside the text
        /// without moving it. Errors such as an index out of range are swallowed.
        /// </summary>
        private void UpdateTreeViewItemByAlert(int index)
        {
            try
            {
                if (this.treeTable.Items.Count > 0)
                {
                    StackPanel panel = (StackPanel)((TreeViewItem)(this.treeTable.Items[index])).Header;
                    System.Windows.Shapes.Ellipse ellipse = new System.Windows.Shapes.Ellipse()
                    {
                        Fill = Brushes.Red,
                        Width = 8,
                        Height = 8,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    Canvas.SetLeft(ellipse, 4);
                    Canvas.SetTop(ellipse, 0);
                    Canvas canvas = new Canvas();
                    canvas.Children.Add(ellipse);
                    panel.Children.Add(canvas);
                    this.treeTable.Items.Refresh();
                }
            }
            catch { }
        }
        /// <summary>
        /// Removes the last child of the header panel at the 0-based Items position given. It
        /// expects UpdateTreeViewItemByAlert to have added a badge there first, because whatever
        /// element is last gets removed. Errors are swallowed.
        /// </summary>
        public void RemoveTreeViewItemByAlert(int index)
        {
            try
            {
                if (this.treeTable.Items.Count > 0)
                {
                    StackPanel panel = (StackPanel)((TreeViewItem)(this.treeTable.Items[index])).Header;
                    int childCount = panel.Children.Count;
                    panel.Children.RemoveAt(childCount - 1);
                    this.treeTable.Items.Refresh();
                }
            }
            catch { }
        }
        /// <summary>
        /// Visits pages 1 to Items.Count, which is 1 to 11 with the menu from InitTreeMenu, and
        /// un-selects each with its normal icon.
        /// </summary>
        private void ClearTreeViewItem()
        {
            if (this.treeTable == null)
            {
                return;
            }
            for (int index = 1; index <= this.treeTable.Items.Count; index++)
            {
                this.ShowTreeViewItem(index, GetIcon(index), false);
            }
        }
        /// <summary>
        /// Maps a 1-based page index to its normal, unselected icon. Any other index gives null.
        /// </summary>
        private Brush GetIcon(int index)
        {
            switch (index)
            {
                case 1:
                    return GlobalGdiResources.GetBrush("app_setting");
                case 2:
                    return GlobalGdiResources.GetBrush("benefits");
                case 3:
                    return GlobalGdiResources.GetBrush("tag_mgr");
                case 4:
                    return GlobalGdiResources.GetBrush("TodoList");
                case 5:
                    return GlobalGdiResources.GetBrush("NoteList");
                case 6:
                    return GlobalGdiResources.GetBrush("calendar_setting");
                case 7:
                    return GlobalGdiResources.GetBrush("programme_setting");
                case 8:
                    return GlobalGdiResources.GetBrush("repeat_todo");
                case 9:
                    return GlobalGdiResources.GetBrush("calendar");
                case 10:
                    return GlobalGdiResources.GetBrush("quick_setting");
                case 11:
                    return GlobalGdiResources.GetBrush("NNotice");
                default:
                    return null;
            }
        }
        /// <summary>
        /// Converts the 1-based page index to Items[index - 1]. It sets the icon brush, colours the
        /// text with the highlight brush or white, and sets the selection. Indexes out of range, or
        /// items whose header does not have the icon-then-text layout, are ignored.
        /// </summary>
        private void ShowTreeViewItem(int index, Brush icon, bool isChoose = true)
        {
            if (this.treeTable == null || index < 1 || index > this.treeTable.Items.Count)
            {
                return;
            }
            if (this.treeTable.Items[index - 1] is not TreeViewItem item)
            {
                return;
            }
            // Requires at least the icon and text children. A badge added as a third child does
            // not affect this.
            if (item.Header is not StackPanel panel || panel.Children.Count < 2)
            {
                return;
            }
            if (panel.Children[0] is Grid widget)
            {
                widget.Background = icon;
            }
            if (panel.Children[1] is TextBlock header)
            {
                header.Foreground = isChoose ? GetChooseColor() : Brushes.White;
            }
            item.IsSelected = isChoose ? true : false;
        }
        /// <summary>
        /// Clears the shared reference before closing. Window_Closed then releases the rest.
        /// </summary>
        private void titleBar_Close(object sender, RoutedEventArgs e)
        {
            CState.windowControl.winView = null;
            DoubleClickUtils.InitClickTime();
            this.Close();
        }
        /// <summary>
        /// DragMove throws when the left button is no longer pressed, so the exception is ignored
        /// and the click simply does not move the window.
        /// </summary>
        private void titleBar_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try { this.DragMove(); }
            catch (Exception) { }
        }
        /// <summary>
        /// Hover feedback for the user area. It sets a black background on enter.
        /// </summary>
        private void User_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Canvas svg)
            {
                svg.IsHitTestVisible = true;
                svg.Background = Brushes.Black;
            }
        }
        /// <summary>
        /// Restores a transparent background when the pointer leaves the user area.
        /// </summary>
        private void User_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Canvas svg)
            {
                svg.IsHitTestVisible = true;
                svg.Background = Brushes.Transparent;
            }
        }
        /// <summary>
        /// Clicking the user area opens the account page, page 0, with no menu item highlighted.
        /// </summary>
        private void User_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitTreeItem(0, true);
        }
        /// <summary>
        /// Maps a clicked menu item to its page. While the account page is open and nobody is
        /// logged in, the click is ignored. Otherwise it first clears every one-shot navigation
        /// field, so the menu always opens a page in its default list or overview state.
        /// </summary>
        private void TreeViewItem_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            if (IsAccount && !CState.loginShare.IsValid())
            {
                return;
            }
            // Cleared before navigating. For example, a boardId left over from an earlier "open
            // board" call would otherwise make page 4 open that board instead of the list.
            this.planId = "";
            this.boardId = "";
            this.isOcrPlan = false;
            this.isAddPlan = false;
            this.isAddBoard = false;
            this.isAddNote = false;
            this.isScanPage = false;
            this.payUrl = string.Empty;
            if (item != null)
            {
                if (item.Name == "appSetting")
                {
                    InitTreeItem(1, false);
                }
                else if (item.Name == "memberBenefits")
                {
                    InitTreeItem(2, false);
                }
                else if (item.Name == "tagManagement")
                {
                    InitTreeItem(3, false);
                }
                else if (item.Name == "todoBoard")
                {
                    InitTreeItem(4, false);
                }
                else if (item.Name == "essaySetting")
                {
                    InitTreeItem(5, false);
                }
                else if (item.Name == "calendarSetting")
                {
                    InitTreeItem(6, false);
                }
                else if (item.Name == "programmeSetting")
                {
                    InitTreeItem(7, false);
                }
                else if (item.Name == "repeatTodo")
                {
                    InitTreeItem(8, false);
                }
                else if (item.Name == "calendarManagement")
                {
                    // Only this entry resets calendarPage. A value that calendarPage still holds
                    // here would otherwise select a calendar sub-view instead of the default one.
                    this.calendarPage = 0;
                    InitTreeItem(9, false);
                }
                else if (item.Name == "useTutorial")
                {
                    InitTreeItem(10, false);
                }
                else if (item.Name == "appNotice")
                {
                    InitTreeItem(11, false);
                }
            }
        }
        #endregion
        /// <summary>
        /// Replaces the content area with a new page view for the given index. Before each
        /// assignment the old content, DataContext and Tag are cleared, so nothing from the
        /// previous page carries over. Some list pages then start a server sync on a thread-pool
        /// task that is not awaited. An index with no case, or a null ActiveItem after close,
        /// leaves the content unchanged.
        /// </summary>
        public void UpdateActivePage(int index)
        {
            if (this.ActiveItem == null)
            {
                return;
            }
            switch (index)
            {
                case 0:
                    this.ActiveItem.Content = null;
                    this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                    this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                    // The user name takes the highlight colour only when a session is valid. The
                    // login view is shown either way.
                    if (CState.loginShare.IsValid())
                    {
                        this.UserTb.Foreground = GetChooseColor();
                    }
                    LoginView loginView = new LoginView();
                    this.ActiveItem.Content = loginView;
                    break;
                case 1:
                    this.ActiveItem.Content = null;
                    this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                    this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                    AppSettingView appSettingView = new AppSettingView();
                    this.ActiveItem.Content = appSettingView;
                    break;
                case 2:
                    // Scan mode replaces the benefits page with MemberScanView built from payUrl.
                    if (this.isScanPage)
                    {
                        this.ActiveItem.Content = null;
                        this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                        this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                        MemberScanView memberScanView = new MemberScanView(this.payUrl);
                        this.ActiveItem.Content = memberScanView;
                    }
                    else
                    {
                        this.ActiveItem.Content = null;
                        this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                        this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                        MemberBenefitsView memberBenefitsView = new MemberBenefitsView();
                        this.ActiveItem.Content = memberBenefitsView;
                    }
                    break;
                case 3:
                    this.ActiveItem.Content = null;
                    this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                    this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                    TagManagementView tagManagementView = new TagManagementView();
                    this.ActiveItem.Content = tagManagementView;
                    // The tag page is shown at once and the list sync runs in the background
                    // afterwards.
                    Task.Run(() =>
                    {
                        SyncServerDataForPage.GetInstance().SyncDataByList();
                    });
                    break;
                case 4:
                    // isAddBoard is checked first. The second branch opens the same view for an
                    // existing board only when isAddPlan is off and boardId is not empty. For
                    // example, boardId "b" with isAddPlan true falls through to the list page.
                    if (this.isAddBoard)
                    {
                        this.ActiveItem.Content = null;
                        this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                        this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                        BoardManagementView boardManagementView = new BoardManagementView(this.boardId);
                        this.ActiveItem.Content = boardManagementView;
                    }
                    else if (!this.isAddPlan && !string.IsNullOrEmpty(boardId))
                    {
                        this.ActiveItem.Content = null;
                        this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                        this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                        BoardManagementView boardManagementView = new BoardManagementView(this.boardId);
                        this.ActiveItem.Content = boardManagementView;
                    }
                    else
                    {
                        this.ActiveItem.Content = null;
                        this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                        this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                        BoardManagementListView boardManagementListView = new BoardManagementListView();
                        this.ActiveItem.Content = boardManagementListView;
                        // Only the list branch syncs. The board detail branches do not start a
                        // sync.
                        Task.Run(() =>
                        {
                            SyncServerDataForPage.GetInstance().SyncDataByList();
                        });
                    }
                    break;
                case 5:
                    // Same selection order as page 4, but it opens EssaySettingView, and its list
                    // branch runs the note sync.
                    if (this.isAddNote)
                    {
                        this.ActiveItem.Content = null;
                        this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                        this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                        EssaySettingView essaySettingVieww = new EssaySettingView(this.boardId);
                        this.ActiveItem.Content = essaySettingVieww;
                    }
                    else if (!this.isAddPlan && !string.IsNullOrEmpty(boardId))
                    {
                        this.ActiveItem.Content = null;
                        this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                        this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                        EssaySettingView essaySettingVieww = new EssaySettingView(this.boardId);
                        this.ActiveItem.Content = essaySettingVieww;
                    }
                    else
                    {
                        this.ActiveItem.Content = null;
                        this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                        this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                        EssayManagementListView essayManagementView = new EssayManagementListView();
                        this.ActiveItem.Content = essayManagementView;
                        Task.Run(() =>
                        {
                            SyncServerDataForPage.GetInstance().SyncDataByNote();
                        });
                    }
                    break;
                case 6:
                    this.ActiveItem.Content = null;
                    this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                    this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                    CalendarSettingView calendarSettingView = new CalendarSettingView();
                    this.ActiveItem.Content = calendarSettingView;
                    Task.Run(() =>
                    {
                        SyncServerDataForPage.GetInstance().SyncDataByCalendar();
                    });
                    break;
                case 7:
                    this.ActiveItem.Content = null;
                    this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                    this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                    ProgrammeSettingView programmeSettingView = new ProgrammeSettingView();
                    this.ActiveItem.Content = programmeSettingView;
                    Task.Run(() =>
                    {
                        SyncServerDataForPage.GetInstance().SyncDataBySchedule();
                    });
                    break;
                case 8:
                    // Checked in order: isOcrPlan, then isAddPlan, then a non-empty planId, and
                    // otherwise the list. With isAddPlan set, RepeatTodoView receives planId even
                    // when it is empty.
                    if (this.isOcrPlan)
                    {
                        this.ActiveItem.Content = null;
                        this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                        this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                        RepeatTodoView repeatTodoView = new RepeatTodoView(this.conversation);
                        this.ActiveItem.Content = repeatTodoView;
                    }
                    else if (this.isAddPlan)
                    {
                        this.ActiveItem.Content = null;
                        this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                        this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                        RepeatTodoView repeatTodoView = new RepeatTodoView(this.planId);
                        this.ActiveItem.Content = repeatTodoView;
                    }
                    else if (!this.isAddPlan && !string.IsNullOrEmpty(this.planId))
                    {
                        this.ActiveItem.Content = null;
                        this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                        this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                        RepeatTodoView repeatTodoView = new RepeatTodoView(this.planId);
                        this.ActiveItem.Content = repeatTodoView;
                    }
                    else
                    {
                        this.ActiveItem.Content = null;
                        this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                        this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                        RepeatTodoListView repeatTodoListView = new RepeatTodoListView();
                        this.ActiveItem.Content = repeatTodoListView;
                        Task.Run(() =>
                        {
                            SyncServerDataForPage.GetInstance().SyncDataBySchedule();
                        });
                    }
                    break;
                case 9:
                    // Values 1 to 4 pick a view once and then reset calendarPage to 0, so the next
                    // open of page 9 uses the default selection below.
                    if (this.calendarPage == 1)
                    {
                        this.calendarPage = 0;
                        this.ActiveItem.Content = null;
                        this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                        this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                        CalendarManagementListView calendarMgrList = new CalendarManagementListView();
                        this.ActiveItem.Content = calendarMgrList;
                    }
                    else if (this.calendarPage == 2)
                    {
                        this.calendarPage = 0;
                        this.ActiveItem.Content = null;
                        this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                        this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                        CalendarManagementView calendarMgrView = new CalendarManagementView();
                        this.ActiveItem.Content = calendarMgrView;
                    }
                    else if (this.calendarPage == 3)
                    {
                        this.calendarPage = 0;
                        this.ActiveItem.Content = null;
                        this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                        this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                        CalendarFormView calendarFormView = new CalendarFormView(this.calendarType, this.calendarInfo);
                        this.ActiveItem.Content = calendarFormView;
                    }
                    else if (this.calendarPage == 4)
                    {
                        this.calendarPage = 0;
                        this.ActiveItem.Content = null;
                        this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                        this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                        CalendarAddFormView calendarFormView = new CalendarAddFormView(this.calendarType, this.calendarDiv);
                        this.ActiveItem.Content = calendarFormView;
                    }
                    else
                    {
                        // Default selection: users without VIP days, and VIP users whose calendar
                        // list is empty, get CalendarManagementView. VIP users with at least one
                        // calendar get the list view.
                        if (CState.loginShare.mVipDays <= 0)
                        {
                            this.ActiveItem.Content = null;
                            this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                            this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                            CalendarManagementView calendarMgrView = new CalendarManagementView();
                            this.ActiveItem.Content = calendarMgrView;
                        }
                        else if (CState.loginShare.mVipDays > 0 && CState.appData.listBingObsCalendar.Count == 0)
                        {
                            this.ActiveItem.Content = null;
                            this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                            this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                            CalendarManagementView calendarMgrView = new CalendarManagementView();
                            this.ActiveItem.Content = calendarMgrView;
                        }
                        else if (CState.loginShare.mVipDays > 0 && CState.appData.listBingObsCalendar.Count > 0)
                        {
                            this.ActiveItem.Content = null;
                            this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                            this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                            CalendarManagementListView calendarMgrList = new CalendarManagementListView();
                            this.ActiveItem.Content = calendarMgrList;
                        }
                    }
                    break;
                case 10:
                    this.ActiveItem.Content = null;
                    this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                    this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                    UseTutorialView useTutorialView = new UseTutorialView();
                    this.ActiveItem.Content = useTutorialView;
                    break;
                case 11:
                    this.ActiveItem.Content = null;
                    this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                    this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                    AppNoticeView appNoticeView = new AppNoticeView();
                    this.ActiveItem.Content = appNoticeView;
                    break;
                // Page 12 has no menu entry, so it is reached only by calling InitTreeItem or this
                // method with 12 directly.
                case 12:
                    this.ActiveItem.Content = null;
                    this.ActiveItem.ClearValue(FrameworkElement.DataContextProperty);
                    this.ActiveItem.ClearValue(FrameworkElement.TagProperty);
                    CustomerServiceView customerServiceView = new CustomerServiceView();
                    this.ActiveItem.Content = customerServiceView;
                    break;
            }
        }
        /// <summary>
        /// Returns the shared static brush instead of creating a new one on each call.
        /// </summary>
        private Brush GetChooseColor()
        {
            return ChooseColorBrush;
        }
        /// <summary>
        /// Passes the new-version refresh on to the TaskBar control.
        /// </summary>
        public void RefreshNewVersion()
        {
            this.TaskBar.RefreshNewVersion();
        }
        /// <summary>
        /// Asks the open page to reload, based on pageIndex and an EFormRefresh value given as an
        /// int. Pages 4, 5, 8 and 9 also check which view is currently hosted. Page 10 forwards
        /// every refreshType to UseTutorialView. Any other combination does nothing.
        /// </summary>
        public void RefreshData(int refreshType)
        {
            if (this.pageIndex == 3 && refreshType == (int)EFormRefresh.tag)
            {
                (this.ActiveItem.Content as TagManagementView).InitTag();
            }
            else if (this.pageIndex == 4)
            {
                // Only the board list reloads, and only for board or board-for-plan refreshes. An
                // open board detail view is left alone.
                if (this.ActiveItem.Content is BoardManagementListView && (refreshType == (int)EFormRefresh.board || refreshType == (int)EFormRefresh.boardForPlan))
                {
                    (this.ActiveItem.Content as BoardManagementListView).InitBoardData();
                }
            }
            else if (this.pageIndex == 8)
            {
                if (this.ActiveItem.Content is RepeatTodoListView && refreshType == (int)EFormRefresh.plan)
                {
                    (this.ActiveItem.Content as RepeatTodoListView).InitRepeatTodo();
                }
            }
            else if (this.pageIndex == 6 && refreshType == (int)EFormRefresh.tag)
            {
                (this.ActiveItem.Content as CalendarSettingView).InitFilter();
            }
            else if (this.pageIndex == 5)
            {
                // On page 5 a note refresh reloads the essay list, while a tag refresh reloads
                // tags in an open EssaySettingView.
                if (this.ActiveItem.Content is EssayManagementListView && refreshType == (int)EFormRefresh.note)
                {
                    (this.ActiveItem.Content as EssayManagementListView).InitBoardData();
                }
                else if(this.ActiveItem.Content is EssaySettingView && refreshType == (int)EFormRefresh.tag)
                {
                    (this.ActiveItem.Content as EssaySettingView).InitTag();
                }
            }
            else if (this.pageIndex == 7 && refreshType == (int)EFormRefresh.tag)
            {
                (this.ActiveItem.Content as ProgrammeSettingView).InitFilter();
            }
            else if (this.pageIndex == 9 && refreshType == (int)EFormRefresh.calendar)
            {
                // A calendar refresh reloads only the list view. The management and form views
                // ignore it.
                if (this.ActiveItem.Content is CalendarManagementListView)
                {
                    (this.ActiveItem.Content as CalendarManagementListView).InitData();
                }
            }
            else if (this.pageIndex == 10)
            {
                (this.ActiveItem.Content as UseTutorialView).RefreshData(refreshType);
            }
        }
    }
}
