/*
 * Keeps references to the app's windows and routes calls to them: the shared display window
 * `winView`, the desktop plugin boards in `dicPlugin`, and the weather and calendar boards. Most
 * methods return early when the target field is null, and otherwise forward to that window. The
 * Show methods first take `WinView.Instance` if `winView` is unset. They then set page fields on
 * it (board, plan, calendar page, scan mode) before `InitTreeItem` picks the page, so those fields
 * must be assigned before that call. Layer modes 0, 1 and 2 map to embed, normal and topmost
 * through `CMethodWin.SetFormStyle`. Plugin settings are saved through
 * `CState.appData.appPluginData.UpdatePlugin`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.View;
using LorroRix.View.Controls;

namespace LorroRix.Common
{
    //窗口控制
    public class CWindow
    {
        public MainWindow mainWindow = null; //主窗口
        public WinView winView = null;  //展示窗口
        /// <summary>
        /// Keyed by plugin id; the same key is used to look up the saved `ModelPlugin` in
        /// `CState.appData.listPlugin`. Batch setters only touch ids present in both collections.
        /// </summary>
        public Dictionary<string, WinPlugin> dicPlugin = new Dictionary<string, WinPlugin>(); //桌面插件
        /// <summary>
        /// Stays null until `ShowWinWeather` builds the board, and goes back to null in
        /// `CloseWinWeather`. That makes null the "no weather board" state checked by every weather
        /// method.
        /// </summary>
        public WinWeather winWeather = null;     //天气看板
        /// <summary>
        /// Stays null until `ShowWinCalenderBoard` builds the board, and goes back to null in
        /// `CloseWinCalenderBoard`. Every calendar method treats null as "no board".
        /// </summary>
        public WinCalendar winCanlendar = null;   //日历看板

        /// <summary>
        /// Lock flags kept here beside the boards. Showing or closing a board resets its flag to
        /// false. The getters report true when the board does not exist.
        /// </summary>
        public bool IsLockWinWeather = false;
        public bool IsLockWinCanlendar = false;

        #region 教程引导

        /// <summary>
        /// Opens the display window on tree index 10 through the same path as every other page.
        /// </summary>
        public void ShowWinUseTutorial()
        {
            ShowWinView(10);
        }

        #endregion

        #region 展示窗体

        /// <summary>
        /// 设置窗体
        /// </summary>
        /// <param name="index">索引，0：登录页，1：应用设置</param>
        public void ShowWinView(int index, bool isAccount = false)
        {
            // Shared open path. It takes the singleton when `winView` is unset, raises it to
            // Topmost, and picks the page with `InitTreeItem` before `Show` and `Activate`. This
            // makes the window appear already on that page. Any exception is logged under
            // "CWindow" and swallowed, so callers get no signal that the window failed to open.
            // For example, `ShowWinView(0, true)` opens the login page in account mode.
            try
            {
                if (winView == null)
                {
                    winView = WinView.Instance;
                }

                // Set on every call, not only at creation, so a reused window is raised again even
                // if something lowered it since.
                winView.Topmost = true;

                winView.InitTreeItem(index, isAccount);
                winView.Show();
                winView.Activate();
            }
            catch (Exception ex)
            {
                WriteLog.Write("CWindow", ex);
            }
        }

        /// <summary>
        /// 激活窗体
        /// </summary>
        public void ActivateWinView()
        {
            // Does nothing when the window was never opened; it never creates the window.
            if (winView != null)
            {
                winView.Activate();
            }
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        public void CloseWinView()
        {
            if (winView != null)
            {
                // The field keeps its reference after `Close`. `IsShowWinView` and the null checks
                // in this class still see a window after this call.
                winView.Close();
            }
        }

        /// <summary>
        /// 刷新节点数据
        /// </summary>
        /// <param name="refreshType"></param>
        public void RefreshWinView(int refreshType)
        {
            if (winView != null)
            {
                // Passes the refresh type through unchanged; what each value means is up to
                // `WinView.RefreshData`.
                winView.RefreshData(refreshType);
            }
        }

        public void RefreshNewVersion()
        {
            if (winView != null)
            {
                winView.RefreshNewVersion();
            }
        }

        public void UpdateLoginStatus()
        {
            if (winView != null)
            {
                winView.InitLoginStatus();
            }
        }

        /// <summary>
        /// Refreshes the VIP icon, then also refreshes the login page, but only when that page is
        /// the active one.
        /// </summary>
        public void UpdateVipStatus()
        {
            if (winView != null)
            {
                winView.UpdateVipIcon();
                // Goes through `UpdateLoginPageStatus`, which checks `pageIndex` 0 itself.
                UpdateLoginPageStatus();
            }
        }

        /// <summary>
        /// Only re-asserts Topmost on an existing window; nothing is shown or activated.
        /// </summary>
        public void UpdateWinviewTopmost()
        {
            if (winView != null)
            {
                winView.Topmost = true;
            }
        }

        /// <summary>
        /// 移除树节点预警
        /// </summary>
        public void RemoveWinViewNoticeAlert()
        {
            if (winView != null)
            {
                // Passes alert tree index 10 to `WinView`, which removes that item from its tree.
                winView.RemoveTreeViewItemByAlert(10);
            }
        }

        #endregion

        #region 客服服务

        /// <summary>
        /// 激活客服窗体
        /// </summary>
        public void ShowCustomerServiceView()
        {
            // Unlike `ShowWinView`, this does not call `InitTreeItem`. It switches straight to
            // page 12 with `UpdateActivePage` and keeps the current tree. Errors are logged and
            // swallowed the same way.
            try
            {
                if (winView == null)
                {
                    winView = WinView.Instance;
                }

                winView.Topmost = true;

                // 直接激活客服页面; pageIndex follows, so UpdateLoginPageStatus and RefreshData
                // do not cast this page as the one shown before.
                winView.pageIndex = 12;
                winView.UpdateActivePage(12);
                winView.Show();
                winView.Activate();
            }
            catch (Exception ex)
            {
                WriteLog.Write("CWindow", ex);
            }
        }

        #endregion

        #region 登录

        /// <summary>
        /// 展示登录页
        /// </summary>
        public void ShowLogin()
        {
            // `isAccount` is true here and false on every other page opened in this class.
            ShowWinView(0, true);
        }

        /// <summary>
        /// 更新登录页
        /// </summary>
        public void UpdateLoginPageStatus()
        {
            if (winView != null)
            {
                // `pageIndex` 0 is taken to mean the active item's content is a `LoginView`. The
                // `as`-cast result is used without a null check, so that pairing must hold.
                if (winView.pageIndex == 0)
                {
                    (winView.ActiveItem.Content as LoginView).InitLoginStatus();
                }
            }
        }
        #endregion

        #region 配置

        /// <summary>
        /// 是否存在展示窗体
        /// </summary>
        /// <returns></returns>
        public bool IsShowWinView()
        {
            // Reports only whether the field is set, not whether the window is currently visible.
            return winView != null;
        }

        /// <summary>
        /// 是否展示设置窗体
        /// </summary>
        /// <returns></returns>
        public bool IsShowAppSetting()
        {
            // True only when the window exists and `pageIndex` is 1; a null window or any other
            // page gives false.
            if (winView == null)
            {
                return false;
            }
            else
            {
                if (winView.pageIndex == 1)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 展示应用设置
        /// </summary>
        public void ShowAppSetting()
        {
            // If settings is already the active page, it returns before `ShowWinView(1)`. This
            // leaves the page as it is instead of running `InitTreeItem` again, and the window is
            // not brought forward either.
            if (winView != null)
            {
                if (winView.pageIndex == 1)
                {
                    return;
                }
            }

            ShowWinView(1);
        }

        /// <summary>
        /// Safe against other content: the `as`-cast plus null check skip the refresh when page 1
        /// does not hold an `AppSettingView`.
        /// </summary>
        public void RefreshAppSetting()
        {
            if (winView != null)
            {
                if (winView.pageIndex == 1)
                {
                    AppSettingView viw = winView.ActiveItem.Content as AppSettingView;
                    if (viw != null)
                    {
                        viw.RefreshWidgetControl();
                    }
                }
            }
        }

        #endregion

        #region 会员权限

        /// <summary>
        /// Clears scan mode before opening page 2, so the benefits page shows instead of the
        /// payment scan. If `winView` is still null, the flag is left at the value on the fresh
        /// instance.
        /// </summary>
        public void ShowMemberBenefits()
        {
            if (winView != null)
            {
                winView.isScanPage = false;
            }
            ShowWinView(2);
        }

        /// <summary>
        /// Reloads the product list only when page 2 is active and its content is a
        /// `MemberBenefitsView`. Any other state is a no-op.
        /// </summary>
        public void UpdateMemberBenefits()
        {
            if (winView != null)
            {
                if (winView.pageIndex == 2)
                {
                    MemberBenefitsView member = winView.ActiveItem.Content as MemberBenefitsView;
                    if (member != null)
                    {
                        member.InitProductList();
                    }
                }
            }
        }

        /// <summary>
        /// Sets `isScanPage` and `payUrl` before `ShowWinView(2)`, so both are in place when
        /// `InitTreeItem(2)` runs. They are set only on an existing `winView`.
        /// </summary>
        public void ShowMemberScanPage(string payUrl)
        {
            if (winView != null)
            {
                winView.isScanPage = true;
                winView.payUrl = payUrl;
            }
            ShowWinView(2);
        }

        #endregion

        #region 标签管理

        /// <summary>
        /// 展示标签管理窗体
        /// </summary>
        public void ShowTagManagement()
        {
            // Tag management is tree index 3 and needs no page fields.
            ShowWinView(3);
        }
        #endregion

        #region 天气窗体

        /// <summary>
        /// 展示天气窗体
        /// </summary>
        public void ShowDesktopWeather()
        {
            // Index 13 opens with no extra fields set.
            ShowWinView(13);
        }
        #endregion

        #region 公告窗体

        /// <summary>
        /// 展示公告窗体
        /// </summary>
        public void ShowAppNotice()
        {
            // Index 11 opens with no extra fields set.
            ShowWinView(11);
        }
        #endregion

        #region 看板管理

        /// <summary>
        /// 展示看板列表
        /// </summary>
        public void ShowBoardManagementList()
        {
            // Clears `isAddBoard` and `boardId`, the fields `ShowBoardManagement` sets, so index 4
            // opens without a leftover add or edit target. `boardId` is shared with
            // `ShowEaasySetting`.
            if (winView != null)
            {
                winView.isAddBoard = false;
                winView.boardId = string.Empty;
            }

            ShowWinView(4);
        }

        /// <summary>
        /// 展示看板管理窗体（添加or编辑）
        /// </summary>
        public void ShowBoardManagement(string boardId = "")
        {
            // One entry point for both add and edit. An empty or null `boardId` sets `isAddBoard`
            // to true; any other value edits that board. For example, `ShowBoardManagement()`
            // gives `boardId` "" and `isAddBoard` true, while `ShowBoardManagement("b1")` gives
            // `isAddBoard` false. The fields are set before `InitTreeItem(4, false)` reads the
            // page.
            try
            {
                if (winView == null)
                {
                    winView = WinView.Instance;
                }

                winView.boardId = boardId;
                if (!string.IsNullOrEmpty(boardId))
                {
                    winView.isAddBoard = false;
                }
                else
                {
                    winView.isAddBoard = true;
                }

                winView.InitTreeItem(4, false);
                winView.Show();
                winView.Activate();
            }
            catch (Exception ex)
            {
                WriteLog.Write("CWindow", ex);
            }
        }

        #endregion

        #region 循环计划

        /// <summary>
        /// 展示循环计划列表
        /// </summary>
        public void ShowRepeatSettingList()
        {
            // Resets all four plan fields, including the OCR conversation, so index 8 opens
            // without add, edit or OCR state from an earlier call.
            if (winView != null)
            {
                winView.isAddPlan = false;
                winView.isOcrPlan = false;
                winView.conversation = null;
                winView.planId = string.Empty;
            }

            ShowWinView(8);
        }

        /// <summary>
        /// 展示循环计划窗体（添加or编辑）
        /// </summary>
        public void ShowRepeatSetting(string planId = "")
        {
            // Same add-or-edit split as board management. An empty `planId` means add, anything
            // else edits that plan. `isOcrPlan` and `conversation` are not reset here, so a
            // previous OCR call's values remain unless `ShowRepeatSettingList` or
            // `UpdateRepeatSettingList` cleared them.
            try
            {
                if (winView == null)
                {
                    winView = WinView.Instance;
                }

                winView.planId = planId;
                if (!string.IsNullOrEmpty(planId))
                {
                    winView.isAddPlan = false;
                }
                else
                {
                    winView.isAddPlan = true;
                }

                winView.InitTreeItem(8, false);
                winView.Show();
                winView.Activate();
            }
            catch (Exception ex)
            {
                WriteLog.Write("CWindow", ex);
            }
        }

        /// <summary>
        /// 展示循环计划窗体截图识别
        /// </summary>
        public void ShowRepeatSetting(ModelConversation model)
        {
            // OCR overload: it only sets `isOcrPlan` and the conversation model. `planId` and
            // `isAddPlan` keep whatever earlier calls left.
            try
            {
                if (winView == null)
                {
                    winView = WinView.Instance;
                }

                winView.isOcrPlan = true;
                winView.conversation = model;
                winView.InitTreeItem(8, false);
                winView.Show();
                winView.Activate();
            }
            catch (Exception ex)
            {
                WriteLog.Write("CWindow", ex);
            }
        }

        /// <summary>
        /// 刷新循环计划
        /// </summary>
        public void UpdateRepeatSettingList()
        {
            // Acts only when plans (index 8) is the active page. It clears the same four fields as
            // `ShowRepeatSettingList` and re-runs `InitTreeItem`, but does not call `Show` or
            // `Activate`, so a background window stays where it is.
            if (winView != null)
            {
                if (winView.pageIndex == 8)
                {
                    winView.isAddPlan = false;
                    winView.isOcrPlan = false;
                    winView.conversation = null;
                    winView.planId = string.Empty;
                    winView.InitTreeItem(8, false);
                }
            }
        }

        #endregion

        #region 日历配置

        /// <summary>
        /// 展示日历配置
        /// </summary>
        public void ShowCanlendarSetting()
        {
            // Index 6 opens with no extra fields set.
            ShowWinView(6);
        }

        /// <summary>
        /// 刷新日历配置
        /// </summary>
        public void UpdateCanlendarSetting()
        {
            // Acts only when `pageIndex` is 6. It relies on that page holding a
            // `CalendarSettingView`, because the cast result is used without a null check.
            if (winView != null)
            {
                if (winView.pageIndex == 6)
                {
                    CalendarSettingView viw = winView.ActiveItem.Content as CalendarSettingView;
                    viw.InitFilter();
                }
            }
        }

        #endregion

        #region 便携看板管理

        /// <summary>
        /// 展示便携看板管理列表
        /// </summary>
        public void ShowEaasyManagementList()
        {
            // List mode for this board type uses `isAddNote`, not `isAddBoard`, but clears the
            // same shared `boardId` field.
            if (winView != null)
            {
                winView.isAddNote = false;
                winView.boardId = string.Empty;
            }

            ShowWinView(5);
        }

        /// <summary>
        /// 展示便携看板管理窗体（添加or编辑）
        /// </summary>
        public void ShowEaasySetting(string boardId = "")
        {
            // Mirrors `ShowBoardManagement` on index 5 with `isAddNote`. An empty or null
            // `boardId` means add, any other id edits that board.
            try
            {
                if (winView == null)
                {
                    winView = WinView.Instance;
                }

                winView.boardId = boardId;
                if (!string.IsNullOrEmpty(boardId))
                {
                    winView.isAddNote = false;
                }
                else
                {
                    winView.isAddNote = true;
                }

                winView.InitTreeItem(5, false);
                winView.Show();
                winView.Activate();
            }
            catch (Exception ex)
            {
                WriteLog.Write("CWindow", ex);
            }
        }
        #endregion

        #region 安排配置

        /// <summary>
        /// 展示安排配置
        /// </summary>
        public void ShowProgrammeSetting()
        {
            // Index 7 opens with no extra fields set.
            ShowWinView(7);
        }

        /// <summary>
        /// 刷新安排配置
        /// </summary>
        public void UpdateProgrammeSetting()
        {
            // Same pattern as the calendar settings refresh: it needs `pageIndex` 7 and relies on
            // a `ProgrammeSettingView` as the active content.
            if (winView != null)
            {
                if (winView.pageIndex == 7)
                {
                    ProgrammeSettingView viw = winView.ActiveItem.Content as ProgrammeSettingView;
                    viw.InitFilter();
                }
            }
        }

        #endregion

        #region 日历管理

        /// <summary>
        /// 展示日历管理
        /// </summary>
        public void ShowCalendarManagementList()
        {
            // Opens index 9 without setting `calendarPage`, so the calendar section shows
            // whichever sub-page the last calendar call left.
            ShowWinView(9);
        }

        /// <summary>
        /// 展示日历管理
        /// </summary>
        public void ShowCalendarManagementListPage()
        {
            // The calendar methods share index 9 and pick a sub-page with `calendarPage`: 1 here,
            // 2 for the view, 3 for the form, 4 for the add form. This one also clears
            // `calendarInfo` so no earlier model is carried in.
            try
            {
                if (winView == null)
                {
                    winView = WinView.Instance;
                }

                winView.calendarPage = 1;
                winView.calendarInfo = null;

                winView.InitTreeItem(9, false);
                winView.Show();
                winView.Activate();
            }
            catch (Exception ex)
            {
                WriteLog.Write("CWindow", ex);
            }
        }

        /// <summary>
        /// 展示日历管理
        /// </summary>
        public void ShowCalendarManagementView()
        {
            // Sub-page 2, with `calendarInfo` cleared like sub-page 1; `calendarType` is left
            // unchanged.
            try
            {
                if (winView == null)
                {
                    winView = WinView.Instance;
                }

                winView.calendarPage = 2;
                winView.calendarInfo = null;

                winView.InitTreeItem(9, false);
                winView.Show();
                winView.Activate();
            }
            catch (Exception ex)
            {
                WriteLog.Write("CWindow", ex);
            }
        }

        /// <summary>
        /// 展示日历管理
        /// </summary>
        public void ShowCalendarFormView(int type = 1, ModelCalendar model = null)
        {
            // Sub-page 3 takes both a type and a model. The defaults give type 1 and a null model.
            // `calendarDiv` keeps its last value.
            try
            {
                if (winView == null)
                {
                    winView = WinView.Instance;
                }

                winView.calendarPage = 3;
                winView.calendarType = type;
                winView.calendarInfo = model;

                winView.InitTreeItem(9, false);
                winView.Show();
                winView.Activate();
            }
            catch (Exception ex)
            {
                WriteLog.Write("CWindow", ex);
            }
        }

        /// <summary>
        /// 展示日历管理
        /// </summary>
        public void ShowCalendarAddFormView(int type = 1, int div = 1)
        {
            // Sub-page 4 sets type and div but leaves `calendarInfo` as the last call set it,
            // unlike sub-pages 1 to 3.
            try
            {
                if (winView == null)
                {
                    winView = WinView.Instance;
                }

                winView.calendarPage = 4;
                winView.calendarType = type;
                winView.calendarDiv = div;

                winView.InitTreeItem(9, false);
                winView.Show();
                winView.Activate();
            }
            catch (Exception ex)
            {
                WriteLog.Write("CWindow", ex);
            }
        }

        #endregion

        #region 桌面看板

        /// <summary>
        /// Applies one plugin's saved `WinMode` to its window. An id missing from `listPlugin` does
        /// nothing. The window is then indexed straight from `dicPlugin`, so the id must also be
        /// open there. Values other than 0, 1 and 2 keep the normal layer. For example, `WinMode` 2
        /// gives topmost.
        /// </summary>
        public void ChangePluginWinMode(string pluginId)
        {
            if (CState.appData.listPlugin.ContainsKey(pluginId))
            {
                ModelPlugin model = CState.appData.listPlugin[pluginId];
                ETypeLayer typeLayer = ETypeLayer.normal;
                switch (model.WinMode)
                {
                    case 0:
                        typeLayer = ETypeLayer.embed;
                        break;
                    case 1:
                        typeLayer = ETypeLayer.normal;
                        break;
                    case 2:
                        typeLayer = ETypeLayer.topmost;
                        break;
                }
                CMethodWin.SetFormStyle(dicPlugin[pluginId], typeLayer);
            }
        }

        /// <summary>
        /// Sets one mode on every open plugin window. The mode is saved to each model, then the
        /// style is applied. Open windows with no saved model are skipped. The weather and calendar
        /// boards are not touched; they have their own `ByValue` methods. The loop runs over a
        /// `ToList` copy, so changes to `dicPlugin` during the loop cannot break the enumeration.
        /// </summary>
        public void ChangePluginWinModeByValue(int winMode)
        {
            ETypeLayer typeLayer = ETypeLayer.normal;
            switch (winMode)
            {
                case 0:
                    typeLayer = ETypeLayer.embed;
                    break;
                case 1:
                    typeLayer = ETypeLayer.normal;
                    break;
                case 2:
                    typeLayer = ETypeLayer.topmost;
                    break;
            }

            foreach (var item in dicPlugin.ToList())
            {
                if (CState.appData.listPlugin.ContainsKey(item.Key))
                {
                    ModelPlugin model = CState.appData.listPlugin[item.Key];
                    model.WinMode = winMode;
                    //修改数据
                    CState.appData.appPluginData.UpdatePlugin(model);
                    CMethodWin.SetFormStyle(item.Value, typeLayer);
                }
            }
        }

        /// <summary>
        /// Only stores the new opacity on the models of open plugins and saves them. The windows
        /// are redrawn by `UpdateTransparency`, not here.
        /// </summary>
        public void ChangePluginTransparency(double opacity)
        {
            foreach (var item in dicPlugin.ToList())
            {
                if (CState.appData.listPlugin.ContainsKey(item.Key))
                {
                    ModelPlugin model = CState.appData.listPlugin[item.Key];
                    model.Opacity = opacity;
                    //修改数据
                    CState.appData.appPluginData.UpdatePlugin(model);
                }
            }
        }

        /// <summary>
        /// Only saves the layout for open plugins. Windows pick it up when something calls
        /// `InitPageSetting`, as `ChangeAllLayout` does.
        /// </summary>
        public void ChangePluginLayout(int layout)
        {
            foreach (var item in dicPlugin.ToList())
            {
                if (CState.appData.listPlugin.ContainsKey(item.Key))
                {
                    ModelPlugin model = CState.appData.listPlugin[item.Key];
                    model.Layout = layout;
                    CState.appData.appPluginData.UpdatePlugin(model);
                }
            }
        }

        /// <summary>
        /// Unlike `ChangePluginWinModeByValue`, this saves the mode on every model in `listPlugin`,
        /// including plugins with no open window. It then styles every open plugin window plus the
        /// weather and calendar boards. For example, `winMode` 0 saves 0 everywhere and embeds
        /// every open board.
        /// </summary>
        public void ChangeAllWinMode(int winMode)
        {
            //更新全部插件
            foreach (var item in CState.appData.listPlugin.Values.ToList())
            {
                item.WinMode = winMode;
                CState.appData.appPluginData.UpdatePlugin(item);
            }

            ETypeLayer typeLayer = ETypeLayer.normal;
            switch (winMode)
            {
                case 0:
                    typeLayer = ETypeLayer.embed;
                    break;
                case 1:
                    typeLayer = ETypeLayer.normal;
                    break;
                case 2:
                    typeLayer = ETypeLayer.topmost;
                    break;
            }
            foreach (var item in dicPlugin.ToList())
            {
                CMethodWin.SetFormStyle(item.Value, typeLayer);
            }

            //更改天气
            if (winWeather != null)
            {
                CMethodWin.SetFormStyle(winWeather, typeLayer);
            }

            //更改Calendar
            if (winCanlendar != null)
            {
                CMethodWin.SetFormStyle(winCanlendar, typeLayer);
            }

        }

        /// <summary>
        /// Saves the layout on every model first, then re-initializes each open plugin, the weather
        /// board and the calendar board. Order matters: the models are updated before the boards
        /// re-initialize.
        /// </summary>
        public void ChangeAllLayout(int layout)
        {
            //更新全部插件
            foreach (var item in CState.appData.listPlugin.Values.ToList())
            {
                item.Layout = layout;
                CState.appData.appPluginData.UpdatePlugin(item);
            }
            foreach (var item in dicPlugin.ToList())
            {
                item.Value.InitPageSetting();
            }
            //更改天气
            if (winWeather != null)
            {
                winWeather.InitPageSetting();
            }

            //更改Calendar
            if (winCanlendar != null)
            {
                winCanlendar.InitPageSetting();
            }
        }
        /// <summary>
        /// 重新配置插件
        /// </summary>
        public void ChangePluginPageSetting(string pluginId)
        {
            // Re-initializes one plugin window; an id with no open window is ignored.
            if (dicPlugin.ContainsKey(pluginId))
            {
                dicPlugin[pluginId].InitPageSetting();
            }
        }

        /// <summary>
        /// 锁定插件
        /// </summary>
        public void ChangePluginLock(string pluginId)
        {
            // Forwards to the window's own `LockBoard`; unlike the weather and calendar boards, no
            // lock flag is kept here for plugins.
            if (dicPlugin.ContainsKey(pluginId))
            {
                dicPlugin[pluginId].LockBoard();
            }
        }

        /// <summary>
        /// 刷新Todo
        /// </summary>
        public void RefreshPluginTodoList()
        {
            // The Refresh methods below each broadcast one call to every open plugin window. They
            // iterate `dicPlugin` directly, not a copy. Weather and calendar are not included.
            foreach (var item in dicPlugin)
            {
                item.Value.RefreshTodoList();
            }
        }
        /// <summary>
        /// 刷新便签
        /// </summary>
        public void RefreshPluginNoteList()
        {
            foreach (var item in dicPlugin)
            {
                item.Value.RefreshNoteList();
            }
        }

        /// <summary>
        /// Broadcasts archive refresh to every open plugin window.
        /// </summary>
        public void RefreshPluginArchiveData()
        {
            foreach (var item in dicPlugin)
            {
                item.Value.RefreshArchiveData();
            }
        }

        /// <summary>
        /// Broadcasts list-data refresh to every open plugin window.
        /// </summary>
        public void RefreshPluginListData()
        {
            foreach (var item in dicPlugin)
            {
                item.Value.RefreshListData();
            }
        }

        /// <summary>
        /// Broadcasts memo refresh to every open plugin window.
        /// </summary>
        public void RefreshPluginMemoData()
        {
            foreach (var item in dicPlugin)
            {
                item.Value.RefreshMemoData();
            }
        }

        /// <summary>
        /// Broadcasts schedule refresh to every open plugin window.
        /// </summary>
        public void RefreshPluginScheduleData()
        {
            foreach (var item in dicPlugin)
            {
                item.Value.RefreshScheduleData();
            }
        }

        /// <summary>
        /// Broadcasts countdown refresh to every open plugin window.
        /// </summary>
        public void RefreshPluginCountDownData()
        {
            foreach (var item in dicPlugin)
            {
                item.Value.RefreshCountDownData();
            }
        }
        #endregion

        #region 桌面插件

        /// <summary>
        /// True if at least one plugin window is `Visible`. An empty dictionary gives false, and
        /// `Hidden` or `Collapsed` both count as not visible.
        /// </summary>
        public bool IsPluginVisibility()
        {
            bool result = false;
            foreach (var item in dicPlugin)
            {
                result = result || item.Value.Visibility == Visibility.Visible;
            }
            return result;
        }

        /// <summary>
        /// 设置看板是否可见
        /// </summary>
        public void SetPluginVisibility(Visibility visibility)
        {
            // Applies one visibility to all plugin windows. Making them visible also calls `Show`
            // and re-applies the member mask. Any other value removes the mask instead.
            foreach (var item in dicPlugin)
            {
                item.Value.Visibility = visibility;
                if (visibility == Visibility.Visible)
                {
                    item.Value.Show();
                    item.Value.ShowUnMemberMask();
                }
                else
                {
                    item.Value.RemoveMask();
                }
            }
        }
        #endregion

        #region 天气看板

        /// <summary>
        /// 展示天气面板
        /// </summary>
        /// <returns></returns>
        public void ShowWinWeather(double left = -1, double top = -1)
        {
            // Returns at once if the board is already visible. A hidden board is reused. Only when
            // none exists is a new one built at `left`/`top`, which default to -1. After showing,
            // it applies the saved layer, clears the lock flag and re-applies the member mask. Any
            // error is swallowed without a log entry, unlike the calendar version.
            try
            {
                if (winWeather != null)
                {
                    if (winWeather.IsVisible)
                    {
                        return;
                    }
                }
                if (winWeather == null)
                {
                    WinWeather win = new WinWeather(left, top);
                    winWeather = win;
                }

                winWeather.Show();
                winWeather.Activate();
                ChangeWeatherWinMode();
                IsLockWinWeather = false;
                winWeather.ShowUnMemberMask();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Reads the layer from the fixed weather plugin model found through
        /// `CState.FixBoard[CString.weather]`, not from `dicPlugin`.
        /// </summary>
        public void ChangeWeatherWinMode()
        {
            if (winWeather != null)
            {
                ModelPlugin model = CState.appData.appPluginData.GetFixPluginByBoardId(CState.FixBoard[CString.weather]);
                ETypeLayer typeLayer = ETypeLayer.normal;
                switch (model.WinMode)
                {
                    case 0:
                        typeLayer = ETypeLayer.embed;
                        break;
                    case 1:
                        typeLayer = ETypeLayer.normal;
                        break;
                    case 2:
                        typeLayer = ETypeLayer.topmost;
                        break;
                }
                CMethodWin.SetFormStyle(winWeather, typeLayer);
            }
        }

        /// <summary>
        /// Uses any plugin's saved mode for the weather board. `listPlugin` is indexed directly, so
        /// the id must exist there.
        /// </summary>
        public void ChangeWeatherWinModeByPluginId(string pluginId)
        {
            if (winWeather != null)
            {
                ModelPlugin model = CState.appData.listPlugin[pluginId];
                ETypeLayer typeLayer = ETypeLayer.normal;
                switch (model.WinMode)
                {
                    case 0:
                        typeLayer = ETypeLayer.embed;
                        break;
                    case 1:
                        typeLayer = ETypeLayer.normal;
                        break;
                    case 2:
                        typeLayer = ETypeLayer.topmost;
                        break;
                }
                CMethodWin.SetFormStyle(winWeather, typeLayer);
            }
        }

        /// <summary>
        /// Direct value version: 0, 1 and 2 map as above, and anything else stays normal. Nothing
        /// is saved.
        /// </summary>
        public void ChangeWeatherWinModeByValue(int winMode)
        {
            if (winWeather != null)
            {
                ETypeLayer typeLayer = ETypeLayer.normal;
                switch (winMode)
                {
                    case 0:
                        typeLayer = ETypeLayer.embed;
                        break;
                    case 1:
                        typeLayer = ETypeLayer.normal;
                        break;
                    case 2:
                        typeLayer = ETypeLayer.topmost;
                        break;
                }
                CMethodWin.SetFormStyle(winWeather, typeLayer);
            }
        }

        /// <summary>
        /// 重置天气桌面看板的位置
        /// </summary>
        public void ResetLoacationWinWeather()
        {
            // Moves the board to 10,10 in WPF device-independent units, near the top-left of the
            // primary screen. Size and layer are unchanged.
            try
            {
                if (winWeather != null)
                {
                    winWeather.Left = 10;
                    winWeather.Top = 10;
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("CWindow", ex);
            }
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        public void CloseWinWeather()
        {
            // Both branches close the board, clear the lock flag and null the field, so the next
            // `ShowWinWeather` builds a new window.
            if (winWeather != null)
            {
                if (winWeather.IsVisible)
                {
                    IsLockWinWeather = false;
                    winWeather.Close();
                    winWeather = null;
                }
                else
                {
                    IsLockWinWeather = false;
                    winWeather.Close();
                    winWeather = null;
                }
            }
        }

        /// <summary>
        /// 刷新设置
        /// </summary>
        public void UpdateWinWeatherSetting()
        {
            if (winWeather != null)
            {
                winWeather.InitPageSetting();
            }
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void UpdateWinWeatherData()
        {
            // With no weather board open, it still asks for fresh weather through a new
            // `CMethod`'s `RefreshWeather`.
            if (winWeather != null)
            {
                winWeather.InitPageData(false);
            }
            else
            {
                // A fresh `CMethod` instance is created for each call.
                CMethod method = new CMethod();
                method.RefreshWeather();
            }
        }

        /// <summary>
        /// 更新背景透明度
        /// </summary>
        /// <param name="transparency"></param>
        public void UpdateWinWeatherBackground(double transparency)
        {
            if (winWeather != null)
            {
                winWeather.UpdateBackground(transparency);
            }
        }

        /// <summary>
        /// 更新列表
        /// </summary>
        public void UpdateWinWeatherFilter()
        {
            if (winWeather != null)
            {
                winWeather.InitData(false);
            }
        }

        /// <summary>
        /// 锁定窗体
        /// </summary>
        public void LockWinWeather()
        {
            // Lock and unlock both call `LockBoard`; the only difference here is whether
            // `IsLockWinWeather` is set to true or false just before.
            if (winWeather != null)
            {
                IsLockWinWeather = true;
                winWeather.LockBoard();
            }
        }

        /// <summary>
        /// 解锁窗体
        /// </summary>
        public void UnLockWinWeather()
        {
            if (winWeather != null)
            {
                IsLockWinWeather = false;
                winWeather.LockBoard();
            }
        }

        /// <summary>
        /// 获取窗体锁定状态
        /// </summary>
        /// <returns></returns>
        public bool GetWinWeatherLockStatus()
        {
            // With no board, it reports locked (true), not unlocked.
            if (winWeather == null)
            {
                return true;
            }
            else
            {
                return IsLockWinWeather;
            }
        }

        /// <summary>
        /// 设置窗体是否可见
        /// </summary>
        public void SetWinWeatherVisibility(Visibility visibility)
        {
            // Unlike `SetPluginVisibility`, making it visible calls `Activate` rather than `Show`.
            if (winWeather != null)
            {
                winWeather.Visibility = visibility;
                if (visibility == Visibility.Visible)
                {
                    winWeather.Activate();
                    winWeather.ShowUnMemberMask();
                }
                else
                {
                    winWeather.RemoveMask();
                }
            }
        }

        /// <summary>
        /// 获取窗体可见状态
        /// </summary>
        /// <returns></returns>
        public bool GetWinWeatherVisibility()
        {
            // Despite its name, this returns true when the board is absent or `Hidden`. For
            // example, `Visible` gives false and `Collapsed` also gives false.
            if (winWeather == null)
            {
                return true;
            }
            else
            {
                return winWeather.Visibility == Visibility.Hidden;
            }
        }
        #endregion

        #region 日历看板

        /// <summary>
        /// Returns whenever a calendar board exists, even a hidden one. Unlike the weather board, a
        /// hidden calendar is not re-shown here. Otherwise it builds, shows and activates the
        /// board, applies its saved layer, clears the lock and applies the member mask.
        /// </summary>
        public void ShowWinCalenderBoard(double left = -1, double top = -1)
        {
            try
            {
                if (winCanlendar != null)
                {
                    return;
                }

                WinCalendar win = new WinCalendar(left, top);
                winCanlendar = win;

                winCanlendar.Show();
                winCanlendar.Activate();
                ChangeWinCalendarWinMode();
                IsLockWinCanlendar = false;
                winCanlendar.ShowUnMemberMask();
            }
            catch (Exception ex)
            {
                WriteLog.Write("CWindow", ex);
            }
        }

        /// <summary>
        /// Reads the layer from the fixed calendar plugin model found through
        /// `CState.FixBoard[CString.calender]`.
        /// </summary>
        public void ChangeWinCalendarWinMode()
        {
            if (winCanlendar != null)
            {
                ModelPlugin model = CState.appData.appPluginData.GetFixPluginByBoardId(CState.FixBoard[CString.calender]);
                ETypeLayer typeLayer = ETypeLayer.normal;
                switch (model.WinMode)
                {
                    case 0:
                        typeLayer = ETypeLayer.embed;
                        break;
                    case 1:
                        typeLayer = ETypeLayer.normal;
                        break;
                    case 2:
                        typeLayer = ETypeLayer.topmost;
                        break;
                }
                CMethodWin.SetFormStyle(winCanlendar, typeLayer);
            }
        }

        /// <summary>
        /// Indexes `listPlugin` directly, so the plugin id must exist there.
        /// </summary>
        public void ChangeWinCalendarWinModeByPluginId(string pluginId)
        {
            if (winCanlendar != null)
            {
                ModelPlugin model = CState.appData.listPlugin[pluginId];
                ETypeLayer typeLayer = ETypeLayer.normal;
                switch (model.WinMode)
                {
                    case 0:
                        typeLayer = ETypeLayer.embed;
                        break;
                    case 1:
                        typeLayer = ETypeLayer.normal;
                        break;
                    case 2:
                        typeLayer = ETypeLayer.topmost;
                        break;
                }
                CMethodWin.SetFormStyle(winCanlendar, typeLayer);
            }
        }

        /// <summary>
        /// Direct value version with the same 0, 1, 2 mapping; nothing is saved.
        /// </summary>
        public void ChangeWinCalendarWinModeByValue(int winMode)
        {
            if (winCanlendar != null)
            {
                ETypeLayer typeLayer = ETypeLayer.normal;
                switch (winMode)
                {
                    case 0:
                        typeLayer = ETypeLayer.embed;
                        break;
                    case 1:
                        typeLayer = ETypeLayer.normal;
                        break;
                    case 2:
                        typeLayer = ETypeLayer.topmost;
                        break;
                }
                CMethodWin.SetFormStyle(winCanlendar, typeLayer);
            }
        }

        /// <summary>
        /// 重置日历桌面看板的位置
        /// </summary>
        public void ResetLoacationWinCalenderBoard()
        {
            // Moves the calendar board to 10,10, matching the weather reset.
            try
            {
                if (winCanlendar != null)
                {
                    winCanlendar.Left = 10;
                    winCanlendar.Top = 10;
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("CWindow", ex);
            }
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        public void CloseWinCalenderBoard()
        {
            // Only the hidden-board branch closes `winSorption` first. The visible branch closes
            // the board alone. Both clear the lock flag and null the field.
            if (winCanlendar != null)
            {
                if (winCanlendar.IsVisible)
                {
                    IsLockWinCanlendar = false;
                    winCanlendar.Close();
                    winCanlendar = null;
                }
                else
                {
                    if (winCanlendar.winSorption != null)
                    {
                        winCanlendar.winSorption.Close();
                    }
                    IsLockWinCanlendar = false;
                    winCanlendar.Close();
                    winCanlendar = null;
                }
            }
        }

        /// <summary>
        /// 刷新设置
        /// </summary>
        public void UpdateWinCalenderBoardSetting()
        {
            if (winCanlendar != null)
            {
                winCanlendar.InitPageSetting();
            }
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void UpdateWinCalenderBoardData()
        {
            if (winCanlendar != null)
            {
                // Applies a changed week start and timeline to the open board.
                winCanlendar.InitPageData();
                winCanlendar.InitData();
            }
        }

        /// <summary>
        /// 更新背景透明度
        /// </summary>
        /// <param name="transparency"></param>
        public void UpdateWinCalenderBackground(double transparency)
        {
            // Changes only the board's background; nothing is saved.
            if (winCanlendar != null)
            {
                winCanlendar.UpdateBackground(transparency);
            }
        }

        /// <summary>
        /// Reloads just the to-do list on the open calendar board.
        /// </summary>
        public void UpdateWinCalendarTodoList()
        {
            if (winCanlendar != null)
            {
                winCanlendar.InitTodoList();
            }
        }

        public void UpdateWinCalenderFilter(bool isThird = false)
        {
            // Reloads scheduler data on the open board.
            if (winCanlendar != null)
            {
                winCanlendar.InitSchedulerData();
            }
        }

        /// <summary>
        /// Removes one entry from the open board's schedule without reloading the rest.
        /// </summary>
        public void RemoveWinCalenderData(SchedulerModel schedulerModel)
        {
            if (winCanlendar != null)
            {
                winCanlendar.RemoveSchedulerData(schedulerModel);
            }
        }

        /// <summary>
        /// 锁定窗体
        /// </summary>
        public void LockWinCanlendar()
        {
            // Same pattern as the weather lock: the flag is set before `LockBoard`.
            if (winCanlendar != null)
            {
                IsLockWinCanlendar = true;
                winCanlendar.LockBoard();
            }
        }

        /// <summary>
        /// 解锁窗体
        /// </summary>
        public void UnLockWinCanlendar()
        {
            // Clears the flag, then calls the same `LockBoard` as locking does.
            if (winCanlendar != null)
            {
                IsLockWinCanlendar = false;
                winCanlendar.LockBoard();
            }
        }

        /// <summary>
        /// 获取窗体锁定状态
        /// </summary>
        /// <returns></returns>
        public bool GetWinCanlendarLockStatus()
        {
            // Reports locked (true) when no calendar board exists.
            if (winCanlendar == null)
            {
                return true;
            }
            else
            {
                return IsLockWinCanlendar;
            }
        }

        /// <summary>
        /// 设置窗体是否可见
        /// </summary>
        public void SetWinCanlendarVisibility(Visibility visibility)
        {
            // Same rules as the weather version: visible activates and re-masks, anything else
            // removes the mask.
            if (winCanlendar != null)
            {
                winCanlendar.Visibility = visibility;
                if (visibility == Visibility.Visible)
                {
                    winCanlendar.Activate();
                    winCanlendar.ShowUnMemberMask();
                }
                else
                {
                    winCanlendar.RemoveMask();
                }
            }
        }

        /// <summary>
        /// 获取窗体可见状态
        /// </summary>
        /// <returns></returns>
        public bool GetWinCanlendarVisibility()
        {
            // True when the board is absent or `Hidden`; `Visible` and `Collapsed` give false.
            if (winCanlendar == null)
            {
                return true;
            }
            else
            {
                return winCanlendar.Visibility == Visibility.Hidden;
            }
        }
        #endregion

        #region 全局操作

        /// <summary>
        /// 更新透明度
        /// </summary>
        public void UpdateTransparency(double transparency)
        {
            // Visual update only, for the calendar board, weather board and each open plugin.
            // Saving plugin opacity is done by `ChangePluginTransparency`.
            UpdateWinCalenderBackground(transparency);
            UpdateWinWeatherBackground(transparency);
            foreach (var item in dicPlugin)
            {
                item.Value.UpdateBackground(transparency);
            }
        }

        /// <summary>
        /// 更新布局
        /// </summary>
        /// <param name="layout"></param>
        public void UpdateLayout(int layout)
        {
            // Forwards the layout number to each board's `UpdateLayout(int)` overload. This is not
            // the parameterless WPF layout pass.
            if (winCanlendar != null)
            {
                winCanlendar.UpdateLayout(layout);
            }

            if (winWeather != null)
            {
                winWeather.UpdateLayout(layout);
            }

            foreach (var item in dicPlugin)
            {
                item.Value.UpdateLayout(layout);
            }
        }

        /// <summary>
        /// 更新会员蒙层状态
        /// </summary>
        public void UpdateMemberMask()
        {
            // One try block covers every board. An exception from one board stops the rest from
            // updating and is logged under "CWindow.ShowUnMemberMask".
            try
            {
                if (winCanlendar != null)
                {
                    winCanlendar.ShowUnMemberMask();
                }

                if (winWeather != null)
                {
                    winWeather.ShowUnMemberMask();
                }

                foreach (var item in dicPlugin)
                {
                    item.Value.ShowUnMemberMask();
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("CWindow.ShowUnMemberMask", ex);
            }
        }

        public void UpdateTag()
        {
            // Walks every open application window instead of the board fields, since these editing
            // windows are not tracked in this class.
            if (Application.Current.Windows != null)
            {
                foreach (Window item in Application.Current.Windows)
                {
                    // Matches only the exact type WinMainItem, so subclasses are skipped. Every
                    // open instance reloads its tags; one editing an item keeps that item's tags
                    // checked, since its save reads the checked chips.
                    if (item.GetType() == typeof(WinMainItem))
                    {
                        WinMainItem winMainItem = item as WinMainItem;
                        if (winMainItem.modelList != null)
                        {
                            // Passes the item's own `tag_list` so its selected tags are restored
                            // after the reload.
                            winMainItem.InitEditTag(winMainItem.modelList.tag_list);
                        }
                        else
                        {
                            // With no item loaded, the window just reloads the tag list.
                            winMainItem.InitTag();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Covers the calendar board and each open plugin window, iterating a `ToList` copy of
        /// `dicPlugin`.
        /// </summary>
        public void UpdateNetworkStatus()
        {
            if (winCanlendar != null)
            {
                winCanlendar.SetNetworkAlert();
            }

            foreach (var item in dicPlugin.ToList())
            {
                item.Value.SetNetworkVisiable();
            }
        }

        #endregion

        #region 多语言

        /// <summary>
        /// 刷新多语言
        /// </summary>
        public void RefreshLanguage()
        {
            // Refreshes text on each plugin and the calendar board. The weather board reloads its
            // data with `InitData(false)` instead. The display window only re-runs its title bar's
            // `InitNotice`.
            foreach (var item in dicPlugin)
            {
                item.Value.RefreshLanguage();
            }

            if (winCanlendar != null)
            {
                winCanlendar.RefreshLanguage();
            }

            if (winWeather != null)
            {
                winWeather.InitData(false);
            }

            if (winView != null)
            {
                winView.titleBar.InitNotice();
            }
        }
        #endregion
    }
}
