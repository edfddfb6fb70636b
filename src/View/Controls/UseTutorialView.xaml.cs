/*
 * Drives a seven-page tutorial wizard in which the page index useStep (0 to 6) decides which
 * SpStep panel is visible, which of the Prev, Next and Done buttons show, and what the step bar
 * highlights. Next and Prev move the index by one, call DisplayButton, then run the matching
 * InitStep method, which reloads that page's data from CState.appData before its panel is
 * revealed. The first three pages add boards, notes and tags: each is written to the shared app
 * data and appended to the local list the view is bound to, and RefreshData lets outside code
 * rebuild those lists while the wizard is still on one of them. Later pages toggle the pinned
 * calendar and weather windows and the wallpaper setting, with isInit masking switch events for
 * calendar and weather while the code itself sets them. The last page shows the login providers
 * and binds or unbinds them through apiV5. Google is bound from a background thread that a
 * one-second timer polls until a user object appears.
 */
using LorroRix.Api;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Local;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using LorroRix.Model;
using static LorroRix.Common.CEnum;
using Panuon.WPF.UI;
using LorroRix.Login;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows.Data;
using LorroRix.Module;
using System.Threading;
using LorroRix.Utils;
using LorroRix.ViewCtrl;

namespace LorroRix.View.Controls
{
    /// <summary>
    /// 使用教程
    /// </summary>
    public partial class UseTutorialView : BaseControl
    {
        /// <summary>
        /// 当前是第几步骤
        /// </summary>
        private int useStep = 0;

        /// <summary>
        /// 标记TextChanged，是否应该忽略数据修改
        /// </summary>
        private bool ignoreTextChanged = false;

        /// <summary>
        /// 标记开关是否正在初始化
        /// </summary>
        private bool isInit = false;

        /// <summary>
        /// 谷歌登录线程
        /// </summary>
        private Thread oThread;

        /// <summary>
        /// 已绑定的登录方式数量
        /// </summary>
        private int bindCount = 0;

        /// <summary>
        /// Local database handle, used only to persist the default board setting created alongside
        /// each new board or note.
        /// </summary>
        private LocalDb localDb = new LocalDb();
        /// <summary>
        /// API client for the last page: it lists, binds and unbinds login providers, and every
        /// call is made directly from UI event handlers.
        /// </summary>
        private ApiV5 apiV5 = new ApiV5();

        /// <summary>
        /// Backing lists for the three list views. Each is cleared and refilled from the matching
        /// CState.appData collection, and the same instance is assigned as ItemsSource, so later
        /// Add calls go into the list the view is bound to.
        /// </summary>
        private SortableObservableCollection<ModelBoard> boardList = new SortableObservableCollection<ModelBoard>();
        private SortableObservableCollection<ModelNote> NoteList = new SortableObservableCollection<ModelNote>();
        private SortableObservableCollection<ModelTag> TagList = new SortableObservableCollection<ModelTag>();

        /// <summary>
        /// Runs only while a Google sign-in is pending. It is started after the Google thread is
        /// launched, and stopped by a tick that finds a user, by a click on any other provider
        /// tile, and on unload.
        /// </summary>
        private DispatcherTimer timerOther = new DispatcherTimer();
        /// <summary>
        /// Shared by the UI thread and the Google thread: GetInfo runs on oThread while
        /// TimerOther_Tick reads the user field. A non-null user is treated as the finished result.
        /// </summary>
        private CLoginGoogle cLoginGoogle = new CLoginGoogle();

        /// <summary>
        /// Sets up only static content: brushes, watermarks, resource-key bindings for every
        /// caption, and the timer's tick handler. No data is loaded until Window_Loaded.
        /// </summary>
        public UseTutorialView()
        {
            // Must come first, because the named elements used below are only created by
            // InitializeComponent.
            InitializeComponent();

            GdVideoPlay.Background = GlobalGdiResources.GetBrush("video_play");

            // Polls once a second for the Google result, as LoginView does.
            timerOther.Interval = new TimeSpan(0, 0, 1);
            // The Tick handler is attached once here. Starting and stopping the timer later never
            // attaches it again, so each tick runs TimerOther_Tick exactly once.
            timerOther.Tick += TimerOther_Tick;

            //标题链接
            ResourceUtils.SetDynamicResourceKey(TbAppSetting, TextBlock.TextProperty, "TrayUseTutorialText");


            //按钮
            ResourceUtils.SetDynamicResourceKey(TbPrev, uBorderTextBlock.TextProperty, "ButtonPrevText");
            ResourceUtils.SetDynamicResourceKey(TbNext, uBorderTextBlock.TextProperty, "ButtonNextText");
            ResourceUtils.SetDynamicResourceKey(TbDone, uBorderTextBlock.TextProperty, "ButtonCompleteText");



            #region 第一步

            //标题
            ResourceUtils.SetDynamicResourceKey(TbStep1Note1, TextBlock.TextProperty, "Step1Note1Text");
            ResourceUtils.SetDynamicResourceKey(TbStep1Note2, TextBlock.TextProperty, "Step1Note2Text");
            ResourceUtils.SetDynamicResourceKey(TbStep1Note3, TextBlock.TextProperty, "Step1Note3Text");
            ResourceUtils.SetDynamicResourceKey(TbStep1Note4, TextBlock.TextProperty, "Step1Note4Text");
            ResourceUtils.SetDynamicResourceKey(TbStep1Note5, TextBlock.TextProperty, "Step1Note5Text");
            ResourceUtils.SetDynamicResourceKey(TbStep1Note6, TextBlock.TextProperty, "Step1Note6Text");

            //看板
            ListIcon.Background = GlobalGdiResources.GetBrush("NList");
            // The watermark receives the value GetResource returns at construction, whereas the
            // captions above are tied to a resource key through SetDynamicResourceKey.
            TextBoxHelper.SetWatermark(TbBoardName, ResourceUtils.GetResource("BoardWatermarkText"));
            // The add icons on pages one, two and three all use the same "NAddCalendar" brush.
            AddIcon.Background = GlobalGdiResources.GetBrush("NAddCalendar");

            #endregion

            #region 第２步

            //标题
            ResourceUtils.SetDynamicResourceKey(TbStep2Note1, TextBlock.TextProperty, "Step2Note1Text");
            ResourceUtils.SetDynamicResourceKey(TbStep2Note2, TextBlock.TextProperty, "Step2Note2Text");
            ResourceUtils.SetDynamicResourceKey(TbStep2Note3, TextBlock.TextProperty, "Step2Note3Text");
            ResourceUtils.SetDynamicResourceKey(TbStep2Note4, TextBlock.TextProperty, "Step2Note4Text");
            ResourceUtils.SetDynamicResourceKey(TbStep2Note5, TextBlock.TextProperty, "Step2Note5Text");

            //笔记
            ListNoteIcon.Background = GlobalGdiResources.GetBrush("NList");
            TextBoxHelper.SetWatermark(TbNoteName, ResourceUtils.GetResource("NoteWatermarkText"));
            AddNoteIcon.Background = GlobalGdiResources.GetBrush("NAddCalendar");

            #endregion

            #region 第３步
            //标题
            ResourceUtils.SetDynamicResourceKey(TbStep3Note1, TextBlock.TextProperty, "Step3Note1Text");
            ResourceUtils.SetDynamicResourceKey(TbStep3Note2, TextBlock.TextProperty, "Step3Note2Text");
            ResourceUtils.SetDynamicResourceKey(TbStep3Note3, TextBlock.TextProperty, "Step3Note3Text");
            ResourceUtils.SetDynamicResourceKey(TbStep3Note4, TextBlock.TextProperty, "Step3Note4Text");
            ResourceUtils.SetDynamicResourceKey(TbStep3Note5, TextBlock.TextProperty, "Step3Note5Text");

            //标签
            TextBoxHelper.SetWatermark(TbTagName, ResourceUtils.GetResource("TagWatermarkText"));
            AddTagIcon.Background = GlobalGdiResources.GetBrush("NAddCalendar");

            #endregion

            #region 第４步

            //标题
            ResourceUtils.SetDynamicResourceKey(TbStep4Note1, TextBlock.TextProperty, "Step4Note1Text");
            ResourceUtils.SetDynamicResourceKey(TbStep4Note2, TextBlock.TextProperty, "Step4Note2Text");
            ResourceUtils.SetDynamicResourceKey(TbStep4Note3, TextBlock.TextProperty, "Step4Note3Text");
            ResourceUtils.SetDynamicResourceKey(TbStep4Note4, TextBlock.TextProperty, "Step4Note4Text");

            // Label beside the calendar switch on page four. Its width is chosen in Window_Loaded
            // from CState.sysLanguage.
            ResourceUtils.SetDynamicResourceKey(TbCalendarOpen, TextBlock.TextProperty, "OpenDesktopCalendar");

            ResourceUtils.SetDynamicResourceKey(TbStep4Note5, TextBlock.TextProperty, "Step4Note5Text");

            #endregion

            #region 第５步
            ResourceUtils.SetDynamicResourceKey(TbStep5Note1, TextBlock.TextProperty, "Step5Note1Text");
            ResourceUtils.SetDynamicResourceKey(TbStep5NoteSub2, TextBlock.TextProperty, "Step5Note1Sub2Text");
            ResourceUtils.SetDynamicResourceKey(TbStep5NoteSub3, TextBlock.TextProperty, "Step5Note1Sub3Text");
            ResourceUtils.SetDynamicResourceKey(TbStep5NoteSub4, TextBlock.TextProperty, "Step5Note1Sub4Text");
            ResourceUtils.SetDynamicResourceKey(TbStep5NoteSub5, TextBlock.TextProperty, "Step5Note1Sub5Text");

            ResourceUtils.SetDynamicResourceKey(TbStep5Note2, TextBlock.TextProperty, "Step5Note2Text");

            #endregion

            #region 第６步
            // Label beside the weather-and-time switch on page six.
            ResourceUtils.SetDynamicResourceKey(TbWeatherTimeOpen, TextBlock.TextProperty, "OpenWeatherAndTime");

            ResourceUtils.SetDynamicResourceKey(TbStep6Note1, TextBlock.TextProperty, "Step6Note1Text");
            ResourceUtils.SetDynamicResourceKey(TbStep6Note2, TextBlock.TextProperty, "Step6Note2Text");

            #endregion


            #region 第７步
            ResourceUtils.SetDynamicResourceKey(TbStep7Note1, TextBlock.TextProperty, "Step7Note1Text");

            // Label beside the wallpaper switch on page seven. Its width is set in InitStep6, one
            // page earlier, rather than in InitStep7.
            ResourceUtils.SetDynamicResourceKey(TbWallpaper, TextBlock.TextProperty, "StepWallpaperText");
            ResourceUtils.SetDynamicResourceKey(TbStep7Note2, TextBlock.TextProperty, "Step7Note2Text");

            #endregion
        }

        /// <summary>
        /// Each load starts the wizard at index 0: useStep is reset, the first panel is shown, the
        /// buttons are set for index 0, and the board list and name box are reloaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            useStep = 0;
            SpStep1.Visibility = Visibility.Visible;
            DisplayButton();
            InitStep1();

            // The calendar label width depends only on the CState.sysLanguage flag: 300 when it is
            // set, 400 otherwise.
            if (CState.sysLanguage)
            {
                TbCalendarOpen.Width = 300;
            }
            else
            {
                TbCalendarOpen.Width = 400;
            }
        }

        /// <summary>
        /// Detaches every binding on this control, stops the Google poll timer through
        /// ReleaseResources, and removes both lifecycle handlers. After this, a later Loaded event
        /// on the same instance no longer reaches Window_Loaded.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            //解除绑定
            BindingOperations.ClearAllBindings(this);
            //释放其他资源
            ReleaseResources();
            // 移除事件处理程序
            this.Loaded -= Window_Loaded;
            this.Unloaded -= Window_Unloaded;

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops the timer and clears the video brush and the Prev, Next and Done fields.
        /// DisplayButton and both navigation handlers dereference those fields, so this is called
        /// only from Window_Unloaded.
        /// </summary>
        private void ReleaseResources()
        {
            // Once the timer is stopped, a Google thread that finishes later can no longer trigger
            // a bind on this control.
            timerOther.Stop();
            // 释放图片资源
            GdVideoPlay.Background = null;
            TbPrev = null;
            TbNext = null;
            TbDone = null;
        }

        /// <summary>
        /// Opens the tutorial web page with the shell's default handler.
        /// </summary>
        private void GdVideoPlay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ProcessStartInfo sInfo = new ProcessStartInfo("https://www.tutorial.example/%e4%bd%bf%e7%94%a8%e8%af%b4%e6%98%8e/");
            // UseShellExecute = true makes Process.Start pass the address to the shell instead of
            // trying to run it as an executable file.
            sInfo.UseShellExecute = true;
            Process.Start(sInfo);
        }

        /// <summary>
        /// Maps useStep to button visibility. Index 0 hides Prev; indexes 1 to 5 show Prev and
        /// Next; index 6 shows Prev and Done and hides Next. Done is collapsed first, so only case
        /// 6 turns it back on. Any index outside 0 to 6 leaves Prev and Next unchanged and Done
        /// hidden.
        /// </summary>
        private void DisplayButton()
        {
            TbDone.Visibility = Visibility.Collapsed;
            switch (useStep)
            {
                case 0:
                    TbPrev.Visibility = Visibility.Collapsed;
                    TbNext.Visibility = Visibility.Visible;
                    break;
                case 1:
                    TbPrev.Visibility = Visibility.Visible;
                    TbNext.Visibility = Visibility.Visible;
                    break;
                case 2:
                    TbPrev.Visibility = Visibility.Visible;
                    TbNext.Visibility = Visibility.Visible;
                    break;
                case 3:
                    TbPrev.Visibility = Visibility.Visible;
                    TbNext.Visibility = Visibility.Visible;
                    break;
                case 4:
                    TbPrev.Visibility = Visibility.Visible;
                    TbNext.Visibility = Visibility.Visible;
                    break;
                case 5:
                    TbPrev.Visibility = Visibility.Visible;
                    TbNext.Visibility = Visibility.Visible;
                    break;
                case 6:
                    TbPrev.Visibility = Visibility.Visible;
                    TbNext.Visibility = Visibility.Collapsed;
                    TbDone.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Moves back one page. Each case sets useStep to the previous index, updates the step bar
        /// and buttons, reinitializes that page, then shows only its panel. At index 0 the default
        /// branch does nothing, and Prev is hidden there by DisplayButton.
        /// </summary>
        private void TbPrev_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            switch (useStep)
            {
                case 1:
                    useStep = 0;
                    // useStep is assigned before DisplayButton runs, because DisplayButton reads
                    // the field rather than taking a parameter.
                    StepBar.DisplayStep(useStep);
                    DisplayButton();
                    // InitStep1 reloads the boards and empties the name box, so text the user
                    // typed but never added is discarded on every return to this page.
                    InitStep1();

                    SpStep1.Visibility = Visibility.Visible;
                    SpStep2.Visibility = Visibility.Collapsed;
                    SpStep3.Visibility = Visibility.Collapsed;
                    SpStep4.Visibility = Visibility.Collapsed;
                    SpStep5.Visibility = Visibility.Collapsed;
                    SpStep6.Visibility = Visibility.Collapsed;
                    SpStep7.Visibility = Visibility.Collapsed;
                    break;
                case 2:
                    useStep = 1;
                    StepBar.DisplayStep(useStep);
                    DisplayButton();
                    InitStep2();

                    SpStep1.Visibility = Visibility.Collapsed;
                    SpStep2.Visibility = Visibility.Visible;
                    SpStep3.Visibility = Visibility.Collapsed;
                    SpStep4.Visibility = Visibility.Collapsed;
                    SpStep5.Visibility = Visibility.Collapsed;
                    SpStep6.Visibility = Visibility.Collapsed;
                    SpStep7.Visibility = Visibility.Collapsed;
                    break;
                case 3:
                    useStep = 2;
                    StepBar.DisplayStep(useStep);
                    DisplayButton();
                    InitStep3();

                    SpStep1.Visibility = Visibility.Collapsed;
                    SpStep2.Visibility = Visibility.Collapsed;
                    SpStep3.Visibility = Visibility.Visible;
                    SpStep4.Visibility = Visibility.Collapsed;
                    SpStep5.Visibility = Visibility.Collapsed;
                    SpStep6.Visibility = Visibility.Collapsed;
                    SpStep7.Visibility = Visibility.Collapsed;
                    break;
                case 4:
                    useStep = 3;
                    StepBar.DisplayStep(useStep);
                    DisplayButton();
                    InitStep4();

                    SpStep1.Visibility = Visibility.Collapsed;
                    SpStep2.Visibility = Visibility.Collapsed;
                    SpStep3.Visibility = Visibility.Collapsed;
                    SpStep4.Visibility = Visibility.Visible;
                    SpStep5.Visibility = Visibility.Collapsed;
                    SpStep6.Visibility = Visibility.Collapsed;
                    SpStep7.Visibility = Visibility.Collapsed;
                    break;
                // Index 4 (page five) has no InitStep method, so going back to it only switches
                // panels and buttons.
                case 5:
                    useStep = 4;
                    StepBar.DisplayStep(useStep);
                    DisplayButton();

                    SpStep1.Visibility = Visibility.Collapsed;
                    SpStep2.Visibility = Visibility.Collapsed;
                    SpStep3.Visibility = Visibility.Collapsed;
                    SpStep4.Visibility = Visibility.Collapsed;
                    SpStep5.Visibility = Visibility.Visible;
                    SpStep6.Visibility = Visibility.Collapsed;
                    SpStep7.Visibility = Visibility.Collapsed;
                    break;
                case 6:
                    useStep = 5;
                    StepBar.DisplayStep(useStep);
                    DisplayButton();
                    // InitStep6 reads the stored weather state under isInit, so setting the switch
                    // here does not show or close the weather window.
                    InitStep6();

                    SpStep1.Visibility = Visibility.Collapsed;
                    SpStep2.Visibility = Visibility.Collapsed;
                    SpStep3.Visibility = Visibility.Collapsed;
                    SpStep4.Visibility = Visibility.Collapsed;
                    SpStep5.Visibility = Visibility.Collapsed;
                    SpStep6.Visibility = Visibility.Visible;
                    SpStep7.Visibility = Visibility.Collapsed;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Moves forward one page, mirroring the Prev handler. At index 6 the default branch does
        /// nothing, and Next is hidden there.
        /// </summary>
        private void TbNext_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            switch (useStep)
            {
                case 0:
                    useStep = 1;
                    StepBar.DisplayStep(useStep);
                    DisplayButton();
                    // Entering page two reloads the notes and empties the note name box.
                    InitStep2();

                    SpStep1.Visibility = Visibility.Collapsed;
                    SpStep2.Visibility = Visibility.Visible;
                    SpStep3.Visibility = Visibility.Collapsed;
                    SpStep4.Visibility = Visibility.Collapsed;
                    SpStep5.Visibility = Visibility.Collapsed;
                    SpStep6.Visibility = Visibility.Collapsed;
                    SpStep7.Visibility = Visibility.Collapsed;
                    break;
                case 1:
                    useStep = 2;
                    StepBar.DisplayStep(useStep);
                    DisplayButton();
                    InitStep3();

                    SpStep1.Visibility = Visibility.Collapsed;
                    SpStep2.Visibility = Visibility.Collapsed;
                    SpStep3.Visibility = Visibility.Visible;
                    SpStep4.Visibility = Visibility.Collapsed;
                    SpStep5.Visibility = Visibility.Collapsed;
                    SpStep6.Visibility = Visibility.Collapsed;
                    SpStep7.Visibility = Visibility.Collapsed;
                    break;
                case 2:
                    useStep = 3;
                    StepBar.DisplayStep(useStep);
                    DisplayButton();
                    // Entering page four sets the calendar switch from the stored pinned state,
                    // under isInit.
                    InitStep4();

                    SpStep1.Visibility = Visibility.Collapsed;
                    SpStep2.Visibility = Visibility.Collapsed;
                    SpStep3.Visibility = Visibility.Collapsed;
                    SpStep4.Visibility = Visibility.Visible;
                    SpStep5.Visibility = Visibility.Collapsed;
                    SpStep6.Visibility = Visibility.Collapsed;
                    SpStep7.Visibility = Visibility.Collapsed;
                    break;
                case 3:
                    useStep = 4;
                    StepBar.DisplayStep(useStep);
                    // Moving to index 4 runs no initialization, the same as moving back to it.
                    DisplayButton();

                    SpStep1.Visibility = Visibility.Collapsed;
                    SpStep2.Visibility = Visibility.Collapsed;
                    SpStep3.Visibility = Visibility.Collapsed;
                    SpStep4.Visibility = Visibility.Collapsed;
                    SpStep5.Visibility = Visibility.Visible;
                    SpStep6.Visibility = Visibility.Collapsed;
                    SpStep7.Visibility = Visibility.Collapsed;
                    break;
                case 4:
                    useStep = 5;
                    StepBar.DisplayStep(useStep);
                    DisplayButton();
                    InitStep6();

                    SpStep1.Visibility = Visibility.Collapsed;
                    SpStep2.Visibility = Visibility.Collapsed;
                    SpStep3.Visibility = Visibility.Collapsed;
                    SpStep4.Visibility = Visibility.Collapsed;
                    SpStep5.Visibility = Visibility.Collapsed;
                    SpStep6.Visibility = Visibility.Visible;
                    SpStep7.Visibility = Visibility.Collapsed;
                    break;
                case 5:
                    useStep = 6;
                    StepBar.DisplayStep(useStep);
                    DisplayButton();
                    // Entering the last page runs InitStep7, the only page setup that calls apiV5.
                    // It also rebuilds the provider tiles and bindCount.
                    InitStep7();

                    SpStep1.Visibility = Visibility.Collapsed;
                    SpStep2.Visibility = Visibility.Collapsed;
                    SpStep3.Visibility = Visibility.Collapsed;
                    SpStep4.Visibility = Visibility.Collapsed;
                    SpStep5.Visibility = Visibility.Collapsed;
                    SpStep6.Visibility = Visibility.Collapsed;
                    SpStep7.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Hands over to the application settings through CState.windowControl. useStep is not
        /// reset here; Window_Loaded resets it on the next load.
        /// </summary>
        private void TbDone_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CState.windowControl.ShowAppSetting();
        }



        /// <summary>
        /// 刷新数据
        /// </summary>
        /// <param name="refreshType"></param>
        public void RefreshData(int refreshType)
        {
            // Only the three list pages can be refreshed. Once useStep passes 2, every call is
            // ignored; the lists are rebuilt by InitStep anyway when the user goes back. The type
            // does not have to match the visible page: with useStep = 1 and refreshType = 1, the
            // hidden board list is still rebuilt. Values other than 1, 2 and 3 do nothing.
            if (useStep > 2)
            {
                return;
            }

            if (refreshType == 1)
            {
                // CheckAccess is true on the UI thread, so the rebuild runs directly. Otherwise
                // Invoke runs it on the dispatcher and blocks the caller until it finishes, since
                // the bound list and ItemsSource belong to the UI thread.
                if (this.Dispatcher.CheckAccess())
                {
                    RefreshStep1();
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        RefreshStep1();
                    });
                }
            }
            else if (refreshType == 2)
            {
                if (this.Dispatcher.CheckAccess())
                    RefreshStep2();
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        RefreshStep2();
                    });
                }
            }
            else if (refreshType == 3)
            {
                if (this.Dispatcher.CheckAccess())
                    RefreshStep3();
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        RefreshStep3();
                    });
                }
            }
        }


        #region 刷新

        /// <summary>
        /// Same rebuild as InitStep1 but without clearing TbBoardName, so an outside refresh keeps
        /// whatever the user is typing.
        /// </summary>
        private void RefreshStep1()
        {
            boardList.Clear();
            // Items appear in the enumeration order of listBingObsBoard; nothing here sorts them.
            foreach (KeyValuePair<string, ModelBoard> kvp in CState.appData.listBingObsBoard)
            {
                boardList.Add(kvp.Value);
            }
            listViewBoard.ItemsSource = boardList;
        }

        /// <summary>
        /// Notes counterpart of RefreshStep1; it leaves TbNoteName untouched.
        /// </summary>
        private void RefreshStep2()
        {
            NoteList.Clear();
            foreach (KeyValuePair<string, ModelNote> kvp in CState.appData.listBingObsNote)
            {
                NoteList.Add(kvp.Value);
            }
            listViewNote.ItemsSource = NoteList;
        }

        /// <summary>
        /// Tags counterpart of RefreshStep1; it leaves TbTagName untouched.
        /// </summary>
        private void RefreshStep3()
        {
            TagList.Clear();
            foreach (KeyValuePair<string, ModelTag> kvp in CState.appData.listBingObsTag)
            {
                TagList.Add(kvp.Value);
            }
            listViewTag.ItemsSource = TagList;
        }

        #endregion



        #region 初始化    

        /// <summary>
        /// 初始化-第1步
        /// </summary>
        private void InitStep1()
        {
            ///看板
            boardList.Clear();
            foreach (KeyValuePair<string, ModelBoard> kvp in CState.appData.listBingObsBoard)
            {
                boardList.Add(kvp.Value);
            }
            listViewBoard.ItemsSource = boardList;
            // Clearing the box on initialization is the only difference from RefreshStep1.
            TbBoardName.Text = string.Empty;
        }

        /// <summary>
        /// 初始化-第2步
        /// </summary>
        private void InitStep2()
        {
            ///笔记
            NoteList.Clear();
            foreach (KeyValuePair<string, ModelNote> kvp in CState.appData.listBingObsNote)
            {
                NoteList.Add(kvp.Value);
            }
            listViewNote.ItemsSource = NoteList;
            // Starts the note page with an empty name box.
            TbNoteName.Text = string.Empty;
        }

        /// <summary>
        /// 初始化-第3步
        /// </summary>
        private void InitStep3()
        {
            ///标签
            TagList.Clear();
            foreach (KeyValuePair<string, ModelTag> kvp in CState.appData.listBingObsTag)
            {
                TagList.Add(kvp.Value);
            }
            listViewTag.ItemsSource = TagList;
            // Starts the tag page with an empty name box.
            TbTagName.Text = string.Empty;
        }

        /// <summary>
        /// 初始化-第4步
        /// </summary>
        private void InitStep4()
        {
            // isInit is true only for the length of the assignment, so the calendar branch of
            // Switch_SwitchChecked does not act on a change raised by it. A stored state of 1
            // checks the switch; 0 or any other value unchecks it.
            isInit = true;
            CalendarViewSwitch.IsChecked = CState.appData.appFixBoard.GetFixBoardState(CString.calender) == 1;
            isInit = false;
        }

        /// <summary>
        /// 初始化-第6步
        /// </summary>
        private void InitStep6()
        {
            // Width of the page-seven wallpaper label, chosen by the same CState.sysLanguage flag:
            // 300 when set, 350 otherwise.
            if (CState.sysLanguage)
            {
                TbWallpaper.Width = 300;
            }
            else
            {
                TbWallpaper.Width = 350;
            }

            // Same isInit pattern as InitStep4: the weather state is shown without saving it again
            // or opening or closing the window.
            isInit = true;
            WeatherTimeSwitch.IsChecked = CState.appData.appFixBoard.GetFixBoardState(CString.weather) == 1;
            isInit = false;
        }

        /// <summary>
        /// 初始化-第7步
        /// </summary>
        private void InitStep7()
        {
            // Unlike the calendar and weather switches, this assignment is not wrapped in isInit,
            // and the wallpaper branch of Switch_SwitchChecked does not check it. A change made
            // here is therefore handled exactly like a user toggle.
            WallpaperSwitch.IsChecked = CState.appData.appSystemData.systemSetting.changeWallpaper == 1;

            // All six provider tiles are set up the same way; only the brush and the label
            // resource key differ.
            LoginWx.InitData(GlobalGdiResources.GetBrush("Nweixin"), ResourceUtils.GetResource("WeixinLogin"), string.Empty, 30, 56);
            LoginQQ.InitData(GlobalGdiResources.GetBrush("qq"), ResourceUtils.GetResource("QQLogin"), string.Empty, 30, 56);
            LoginGoogle.InitData(GlobalGdiResources.GetBrush("Ngoogle"), ResourceUtils.GetResource("GoogleLogin"), string.Empty, 30, 56);
            LoginHuawei.InitData(GlobalGdiResources.GetBrush("huawei"), ResourceUtils.GetResource("HuaweiLogin"), string.Empty, 30, 56);
            LoginMicrosoft.InitData(GlobalGdiResources.GetBrush("NMicrosoft"), ResourceUtils.GetResource("MicrosoftLogin"), string.Empty, 30, 56);
            LoginApple.InitData(GlobalGdiResources.GetBrush("NApple"), ResourceUtils.GetResource("AppleLogin"), string.Empty, 30, 56);

            // The QQ tile is shown only when CState.sysArea is set. Its bound state is still
            // computed in BingLoginType either way.
            if (CState.sysArea)
            {
                LoginQQ.Visibility = Visibility.Visible;
            }
            else
            {
                LoginQQ.Visibility = Visibility.Collapsed;
            }

            // If the call returns null or a non-success code, bindCount and the tiles keep the
            // values they already had.
            CommRtnOther rtn = apiV5.ApiUser.LoginAuthList();
            if (rtn != null && rtn.code == (int)ResponseCode.Success)
            {
                // rtn.data is turned back into text with ToString and parsed as a JSON array of
                // strings, one entry per bound provider.
                List<string> loginTypes = JsonConvert.DeserializeObject<List<string>>(rtn.data.ToString());
                // bindCount is the number of entries, duplicates included.
                // UnBind_PreviewMouseLeftButtonDown uses it to refuse removing the only remaining
                // login.
                bindCount = loginTypes.Count;
                BingLoginType(loginTypes);
            }
        }

        /// <summary>
        /// 设置绑定状态
        /// </summary>
        /// <param name="loginTypeList"></param>
        private void BingLoginType(List<string> loginTypeList)
        {
            // Each flag starts false, and once an entry matches it the guard keeps later entries
            // from resetting it. For entries weixin then google: the first sets isWeixin, and on
            // the second isWeixin is skipped and stays true while isGoogle becomes true. A value
            // matching no provider sets nothing.
            bool isWeixin = false, isQQ = false, isGoogle = false, isHuawei = false, isMicrosoft = false, isApple = false;
            foreach (var type in loginTypeList)
            {
                // Each entry must be a numeric string. Convert.ToInt32 throws FormatException for
                // anything else and OverflowException beyond the Int32 range. Each entry is one
                // ETypeLoginNew value.
                int value = Convert.ToInt32(type);

                if (!isWeixin)
                    isWeixin = value == (int)ETypeLoginNew.weixin;
                if (!isGoogle)
                    isGoogle = value == (int)ETypeLoginNew.google;
                if (!isQQ)
                    isQQ = value == (int)ETypeLoginNew.qq;
                if (!isMicrosoft)
                    isMicrosoft = value == (int)ETypeLoginNew.microsoft;
                if (!isHuawei)
                    isHuawei = value == (int)ETypeLoginNew.huawei;
                if (!isApple)
                    isApple = value == (int)ETypeLoginNew.apple;
            }


            // A bound tile shows the bound text and cannot be clicked, so it cannot start a second
            // bind. An unbound tile shows the unbound text and can be clicked.
            LoginWx.ChangeData(isWeixin ? ResourceUtils.GetResource("BingText") : ResourceUtils.GetResource("NoBingText"), isWeixin, true);
            LoginWx.IsCanClick = !isWeixin;

            LoginQQ.ChangeData(isQQ ? ResourceUtils.GetResource("BingText") : ResourceUtils.GetResource("NoBingText"), isQQ, true);
            LoginQQ.IsCanClick = !isQQ;

            LoginGoogle.ChangeData(isGoogle ? ResourceUtils.GetResource("BingText") : ResourceUtils.GetResource("NoBingText"), isGoogle, true);
            LoginGoogle.IsCanClick = !isGoogle;

            LoginHuawei.ChangeData(isHuawei ? ResourceUtils.GetResource("BingText") : ResourceUtils.GetResource("NoBingText"), isHuawei, true);
            LoginHuawei.IsCanClick = !isHuawei;

            LoginMicrosoft.ChangeData(isMicrosoft ? ResourceUtils.GetResource("BingText") : ResourceUtils.GetResource("NoBingText"), isMicrosoft, true);
            LoginMicrosoft.IsCanClick = !isMicrosoft;

            LoginApple.ChangeData(isApple ? ResourceUtils.GetResource("BingText") : ResourceUtils.GetResource("NoBingText"), isApple, true);
            LoginApple.IsCanClick = !isApple;
        }
        #endregion

        #region 看板

        /// <summary>
        /// Marks the wheel event handled and raises a fresh MouseWheel event on the list's parent,
        /// so the surrounding scroll area scrolls instead of the list consuming the wheel. A new
        /// event object is needed because the original one is now marked handled.
        /// </summary>
        private void listView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Skips events already handled further up, so a wheel movement is forwarded at most
            // once.
            if (!e.Handled)
            {
                e.Handled = true;
                var newEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                newEvent.RoutedEvent = MouseWheelEvent;
                newEvent.Source = sender;
                ((sender as System.Windows.Controls.Control).Parent as UIElement).RaiseEvent(newEvent);
            }
        }

        /// <summary>
        /// 添加看板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddBoard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Blank or whitespace-only input clears the box and creates nothing.
            if (string.IsNullOrEmpty(TbBoardName.Text.Trim()))
            {
                TbBoardName.Text = string.Empty;
                return;
            }

            //准备数据
            ModelTag tag = CState.appData.appTagData.CreateTag(TbBoardName.Text.Trim());
            // Each new board first gets a tag with the same trimmed name. Its filter rule lists
            // only that tag's id, combined with CState.contain_listDefault.
            ModelBoard board = new ModelBoard();
            // The id comes from GetTimestampNewGuid with the to-do list prefix. The same key is
            // used for the board, its default setting and dicBoardSetting.
            board.board_id = CMethod.GetTimestampNewGuid(CString.Todolist_Prefix);
            board.board_name = TbBoardName.Text.Trim();
            // create_timeEx is copied from the modify_timeEx the new object already holds, so both
            // carry the same value.
            board.create_timeEx = board.modify_timeEx;
            board.state = 1;
            board.type = (int)EBoardType.todolist;
            board.board_filter_rule_TagList = new Cboard_filter_rule(new List<string>() { tag.tag_id }, CState.contain_listDefault);

            #region 本地添加

            // Order here: the board goes into app data, then its default setting is written to the
            // local database and finally registered in dicBoardSetting under the board's id.
            CState.appData.appBoardData.CreateBoard(board);

            //默认看板设置
            ModelBoardSetting modelBoardSetting = CState.appData.appBoardData.GetDefaultModelBoardSetting(board.board_id);
            localDb.TBoardSet.CreateBoardSet(modelBoardSetting);
            CState.appData.dicBoardSetting.Add(board.board_id, modelBoardSetting);

            #endregion

            // The new board is appended to the bound list directly instead of refilling from app
            // data. The page then scrolls to its end so the new entry comes into view.
            boardList.Add(board);
            TbBoardName.Text = string.Empty;
            // An offset equal to ExtentHeight scrolls as far down as possible.
            SvTutorial.ScrollToVerticalOffset(SvTutorial.ExtentHeight);
        }

        #endregion

        #region 笔记

        /// <summary>
        /// 添加笔记
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddNote_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same blank-input rule as AddBoard_MouseLeftButtonDown.
            if (string.IsNullOrEmpty(TbNoteName.Text.Trim()))
            {
                TbNoteName.Text = string.Empty;
                return;
            }

            //准备数据
            ModelTag tag = CState.appData.appTagData.CreateTag(TbNoteName.Text.Trim());
            // Built like a board but with the note-list prefix and no type field. Its own tag is
            // created first, as for boards.
            ModelNote board = new ModelNote();
            board.board_id = CMethod.GetTimestampNewGuid(CString.Notelist_Prefix);
            board.board_name = TbNoteName.Text.Trim();
            board.create_timeEx = board.modify_timeEx;
            board.state = 1;
            board.board_filter_rule_TagList = new Cboard_filter_rule(new List<string>() { tag.tag_id }, CState.contain_listDefault);


            #region 本地添加
            // The note is registered through appNoteData, while its default setting still comes
            // from appBoardData and is stored in the same dicBoardSetting dictionary as board
            // settings.
            CState.appData.appNoteData.CreateBoard(board);

            //默认看板设置
            ModelBoardSetting modelBoardSetting = CState.appData.appBoardData.GetDefaultModelBoardSetting(board.board_id);
            localDb.TBoardSet.CreateBoardSet(modelBoardSetting);
            CState.appData.dicBoardSetting.Add(board.board_id, modelBoardSetting);

            #endregion
            NoteList.Add(board);

            TbNoteName.Text = string.Empty;
            SvTutorial.ScrollToVerticalOffset(SvTutorial.ExtentHeight);
        }

        #endregion

        #region 标签

        /// <summary>
        /// 创建标签
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddTag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Blank input clears the box and adds nothing.
            if (string.IsNullOrEmpty(TbTagName.Text.Trim()))
            {
                TbTagName.Text = string.Empty;
                return;
            }

            // A name that already exists clears the box and scrolls, but adds nothing. The board
            // and note handlers call CreateTag without this check.
            if (CState.appData.appTagData.IsExistTag(TbTagName.Text.Trim()))
            {
                TbTagName.Text = string.Empty;
                SvTutorial.ScrollToVerticalOffset(SvTutorial.ExtentHeight);
                return;
            }

            // Only tags created here are appended to TagList. Tags created by adding boards or
            // notes appear after the next InitStep3 or RefreshStep3.
            ModelTag modelTag = CState.appData.appTagData.CreateTag(TbTagName.Text.Trim());
            TagList.Add(modelTag);

            TbTagName.Text = string.Empty;
            SvTutorial.ScrollToVerticalOffset(SvTutorial.ExtentHeight);
        }

        #endregion

        #region 固定页面+墙纸切换

        /// <summary>
        /// Shared by all three switches, which are told apart by sender. Without a valid login, a
        /// message is shown and the method returns before any branch, so no state is saved and no
        /// window opens or closes.
        /// </summary>
        private async void Switch_SwitchChecked(object sender, RoutedEventArgs e)
        {
            if (!CState.loginShare.IsValid())
            {
                WinMessage message = new WinMessage();
                message.ShowMessage(ResourceUtils.GetResource("LoginTitleMsg"), ResourceUtils.GetResource("LoginContentMsg"), string.Empty, ResourceUtils.GetResource("ButtonConfirmText"));
                message.ShowDialog();
                return;
            }

            if (sender == CalendarViewSwitch)
            {
                if (!isInit)
                {
                    // A null IsChecked counts as off, so it saves 0 and closes the calendar
                    // window.
                    if (CalendarViewSwitch.IsChecked.HasValue && CalendarViewSwitch.IsChecked.Value)
                    {
                        CState.appData.appFixBoard.UpdateFixBoardState(CString.calender, 1);
                        CState.windowControl.ShowWinCalenderBoard(-1, -1);
                    }
                    else
                    {
                        CState.appData.appFixBoard.UpdateFixBoardState(CString.calender, 0);
                        CState.windowControl.CloseWinCalenderBoard();
                    }
                }
            }
            else if (sender == WeatherTimeSwitch)
            {
                if (!isInit)
                {
                    // Turning weather on first awaits the location permission check. A result of
                    // -1 reverts the switch, and the reverted value raises this handler again with
                    // the switch off, which saves 0 and closes the weather window. Any other
                    // result saves 1 and shows the window.
                    if (WeatherTimeSwitch.IsChecked.HasValue && WeatherTimeSwitch.IsChecked.Value)
                    {
                        DeviceLocation deviceLocation = new DeviceLocation();
                        int rtn = await deviceLocation.CheckAccessPermissionAsync();
                        if (rtn == -1)
                        {
                            // Posted at Background priority so the revert runs after the current
                            // toggle finishes. After the await, execution is back on the UI
                            // thread, so CurrentDispatcher is the UI dispatcher.
                            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                            {
                                ((Panuon.WPF.UI.Switch)sender).IsChecked = false;
                            }), DispatcherPriority.Background);
                            return;
                        }
                        else
                        {
                            CState.appData.appFixBoard.UpdateFixBoardState(CString.weather, 1);
                            CState.windowControl.ShowWinWeather(-1, -1);
                        }
                    }
                    else
                    {
                        CState.appData.appFixBoard.UpdateFixBoardState(CString.weather, 0);
                        CState.windowControl.CloseWinWeather();
                    }
                }
            }
            else if (sender == WallpaperSwitch)
            {
                // Every wallpaper toggle saves 1 or 0. SetBingBk runs only when the switch is
                // turned on; turning it off only saves the setting.
                if (WallpaperSwitch.IsChecked.HasValue)
                {
                    if (WallpaperSwitch.IsChecked.HasValue)
                    {
                        CState.appData.appSystemData.UpdateChangeWallpaper(WallpaperSwitch.IsChecked.Value ? 1 : 0);

                        if (WallpaperSwitch.IsChecked.Value)
                        {
                            CState.syncServerData.SetBingBk();
                        }
                    }
                }
            }
        }

        #endregion

        #region 登录绑定/解绑

        /// <summary>
        /// 登录操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Login_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Every non-Google tile stops the timer first, so a pending Google sign-in cannot bind
            // while another provider's dialog is open.
            if (sender == LoginWx)
            {
                timerOther.Stop();
                BindNavigate(ETypeLoginNew.weixin);
            }
            else if (sender == LoginQQ)
            {
                timerOther.Stop();
                BindNavigate(ETypeLoginNew.qq);
            }
            else if (sender == LoginGoogle)
            {
                // Any earlier Google thread is aborted and joined before a new one starts.
                // Exceptions thrown by either call are swallowed.
                if (oThread != null)
                {
                    try
                    {
                        oThread.Abort();
                        oThread.Join();
                    }
                    catch (Exception) { }
                }
                // Clears the previous result before the new thread starts, so the first tick
                // cannot bind an old account.
                cLoginGoogle.user = null;

                oThread = new Thread(new ThreadStart(cLoginGoogle.GetInfo));
                // As a background thread it does not keep the process alive if the app exits
                // during sign-in.
                oThread.IsBackground = true;
                oThread.Start();
                // The timer starts only after the thread, so polling always has a running attempt
                // to watch.
                timerOther.Start();
            }
            else if (sender == LoginHuawei)
            {
                timerOther.Stop();
                BindNavigate(ETypeLoginNew.huawei);
            }
            else if (sender == LoginMicrosoft)
            {
                timerOther.Stop();
                BindNavigate(ETypeLoginNew.microsoft);
            }
            else if (sender == LoginApple)
            {
                timerOther.Stop();
                BindNavigate(ETypeLoginNew.apple);
            }
        }

        /// <summary>
        /// 显示解绑弹框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void UnBind_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // With exactly one bound provider, unbinding is refused and only an explanation is
            // shown, so the account always keeps at least one login.
            if (bindCount == 1)
            {
                WinMessage message = new WinMessage();
                message.ShowMessage(ResourceUtils.GetResource("UnBindTip"), ResourceUtils.GetResource("UnBindMsg"), ResourceUtils.GetResource("ButtonUnBindText"));
                message.ShowDialog();
                return;
            }

            // Microsoft has its own confirmation text. Only a true dialog result proceeds; cancel
            // or close leaves everything as it is.
            if (sender == LoginMicrosoft)
            {
                WinMessage message = new WinMessage();
                message.ShowMessage(ResourceUtils.GetResource("UnBindMicrosoftTip"), ResourceUtils.GetResource("DeleteBindMicrosoftMsg"), ResourceUtils.GetResource("ButtonAbordText"), ResourceUtils.GetResource("ButtonDelBindText"));
                bool? isDelete = message.ShowDialog();
                if (isDelete.HasValue && isDelete.Value)
                {
                    // The unbind API receives the enum name produced by ToString, whereas
                    // LoginAuthList returns numeric strings.
                    string type = ETypeLoginNew.microsoft.ToString();
                    // Events of the Microsoft type are deleted locally before the server unbind is
                    // requested.
                    CState.appData.appEventsData.DeleteEventsByType(type);
                    apiV5.ApiUser.LoginAuthUnBind(type);
                    // InitStep7 asks the server again, so the tiles and bindCount reflect the
                    // result of the unbind.
                    InitStep7();
                }
            }
            else
            {
                WinMessage message = new WinMessage();
                message.ShowMessage(ResourceUtils.GetResource("UnBindTip"), ResourceUtils.GetResource("DeleteBindMsg"), ResourceUtils.GetResource("ButtonAbordText"), ResourceUtils.GetResource("ButtonDelBindText"));
                bool? isDelete = message.ShowDialog();
                if (isDelete.HasValue && isDelete.Value)
                {
                    string type = string.Empty;
                    if (sender == LoginWx)
                    {
                        type = ETypeLoginNew.weixin.ToString();
                    }
                    else if (sender == LoginQQ)
                    {
                        type = ETypeLoginNew.qq.ToString();
                    }
                    else if (sender == LoginGoogle)
                    {
                        type = ETypeLoginNew.google.ToString();
                    }
                    else if (sender == LoginHuawei)
                    {
                        type = ETypeLoginNew.huawei.ToString();
                    }
                    else if (sender == LoginApple)
                    {
                        type = ETypeLoginNew.apple.ToString();
                    }

                    // The return value of the unbind call is not checked; the tiles show whatever
                    // the following LoginAuthList reports.
                    apiV5.ApiUser.LoginAuthUnBind(type);
                    InitStep7();
                }
            }
        }

        #region 绑定账户
        /// <summary>
        /// Links the Google account once GetInfo on its thread has set user, then stops polling.
        /// </summary>
        private void TimerOther_Tick(object sender, EventArgs e)
        {
            // The field is written by the Google thread. While it is null, the tick returns and
            // polling continues.
            UserOpenWX user = cLoginGoogle.user;
            if (user == null)
            {
                return;
            }
            // The timer is stopped before binding, because the error dialogs in BindAccount are
            // modal and a tick arriving while one is open could otherwise bind again.
            timerOther.Stop();
            // A fresh binding profile is filled from the Google user through GetFromWeiXin. Its
            // ids and nickname are then set again, open_type is set to "google" and the login type
            // is set to Google before BindAccount sends it.
            CState.userShareForBinding = new LoginShare(false);
            CState.userShareForBinding.GetFromWeiXin(user);
            CState.userShareForBinding.openid = user.openid;
            CState.userShareForBinding.unionid = user.unionid;
            CState.userShareForBinding.nickname = user.nickname;
            CState.userShareForBinding.open_type = "google";
            CState.userShareForBinding.mlogin = new DataLogin
            {
                open_id = user.openid,
                open_nick = user.nickname,
                union_id = user.unionid
            };
            CState.userShareForBinding.eTypeLogin = ETypeLoginNew.google;
            BindAccount(ETypeLoginNew.google);
        }

        /// <summary>
        /// 跳转登录
        /// </summary>
        /// <param name="loginType"></param>
        private void BindNavigate(ETypeLoginNew loginType)
        {
            // The binding profile is reset before the dialog, and BindAccount sends whatever
            // CState.userShareForBinding holds once the dialog closes with true.
            CState.userShareForBinding = new LoginShare(false);
            WinLogin winLogin = new WinLogin(loginType, true);
            // Topmost keeps the login window above other windows while it is shown as a modal
            // dialog.
            winLogin.Topmost = true;
            bool? rtn = winLogin.ShowDialog();
            if (rtn.HasValue && rtn.Value)
            {
                BindAccount(loginType);
            }
        }

        /// <summary>
        /// 绑定Token到账号
        /// </summary>
        /// <param name="loginType"></param>
        private void BindAccount(ETypeLoginNew loginType)
        {
            // On success the last page is rebuilt through InitStep7, and for Microsoft the events
            // of that type are synced as well. On failure, QQNotFoundAppId shows a fixed error
            // text and any other failure shows the message returned by LoginAuthBind.
            string message = string.Empty;
            int rtnType = -1;
            if (apiV5.ApiUser.LoginAuthBind(CState.userShareForBinding, out message, out rtnType))
            {
                InitStep7();

                if (loginType == ETypeLoginNew.microsoft)
                {
                    CState.appData.appEventsData.SyncEventsByType(ETypeLoginNew.microsoft.ToString());
                }
            }
            else
            {
                // rtnType starts at -1 and is set only by LoginAuthBind, so a failure without a
                // code takes the generic-message branch.
                if (rtnType == (int)ResponseCode.QQNotFoundAppId)
                {
                    WinMessage winMessage = new WinMessage();
                    winMessage.ShowMessage(ResourceUtils.GetResource("BindAccountErrorTip"), ResourceUtils.GetResource("BindAccountErrorMsg"));
                    winMessage.ShowDialog();
                }
                else
                {
                    WinMessage winMessage = new WinMessage();
                    winMessage.ShowMessage(message);
                    winMessage.ShowDialog();
                }
            }
        }
        #endregion
        #endregion
    }
}
