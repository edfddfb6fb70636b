/*
 * Implements a drop-down list menu that lets the user switch the current view between boards,
 * notes, a programme view and a countdown view. The current selection is held in the BoardId and
 * BoardType dependency properties. UpdateChooseData sets those properties, and the lists are
 * rebuilt from the shared CState.appData collections when the control's size changes to a positive
 * height. Clicking an item updates the properties, rebuilds both lists so only items matching the
 * new selection show as checked, adjusts the two check boxes and raises the bubbling
 * ChooseListMenu event. The add buttons and the retract area raise CloseListMenu instead.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.EventArg;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using ModuleID = LorroRix.EnumClass.BoardTypeEnum;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uListMenu.xaml 的交互逻辑
    /// </summary>
    public partial class uListMenu : UserControl
    {
        public static readonly DependencyProperty PluginIdProperty = DependencyProperty.Register("PluginId", typeof(string), typeof(uListMenu), new PropertyMetadata());
        /// <summary>
        /// BoardId and BoardType together identify the current selection. The lists compare an
        /// item's board_id with BoardId only when BoardType equals that list's module kind.
        /// </summary>
        public static readonly DependencyProperty BoardIdProperty = DependencyProperty.Register("BoardId", typeof(string), typeof(uListMenu), new PropertyMetadata());
        public static readonly DependencyProperty BoardTypeProperty = DependencyProperty.Register("BoardType", typeof(int), typeof(uListMenu), new PropertyMetadata());
        /// <summary>
        /// Set to true only while DisplayData rebuilds the lists and pre-checks the boxes, and
        /// reset to false when it finishes.
        /// </summary>
        private bool isInit = false;

        public string PluginId
        {
            get { return (string)GetValue(PluginIdProperty); }
            set { SetValue(PluginIdProperty, value); }
        }

        public string BoardId
        {
            get { return (string)GetValue(BoardIdProperty); }
            set { SetValue(BoardIdProperty, value); }
        }

        public int BoardType
        {
            get { return (int)GetValue(BoardTypeProperty); }
            set { SetValue(BoardTypeProperty, value); }
        }

        /// <summary>
        /// Bubbling event raised when the menu should close: from the retract area, and after
        /// either add button opens its window.
        /// </summary>
        public static readonly RoutedEvent CloseListMenuEvent = EventManager.RegisterRoutedEvent("CloseListMenu", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        public event RoutedEventHandler CloseListMenu
        {
            add { AddHandler(CloseListMenuEvent, value); }
            remove { RemoveHandler(CloseListMenuEvent, value); }
        }

        /// <summary>
        /// Bubbling event carrying the chosen boardId and boardType in a ListMenuRoutedEventArgs.
        /// The programme and countdown choices set only boardType.
        /// </summary>
        public static readonly RoutedEvent ChooseListMenuEvent = EventManager.RegisterRoutedEvent("ChooseListMenu", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<ListMenuRoutedEventArgs>), typeof(int));
        public event RoutedEventHandler ChooseListMenu
        {
            add { AddHandler(ChooseListMenuEvent, value); }
            remove { RemoveHandler(ChooseListMenuEvent, value); }
        }

        /// <summary>
        /// Working copies rebuilt on each refresh. After the first refresh the list views keep
        /// their original collection, which is cleared and refilled from these copies rather than
        /// replaced.
        /// </summary>
        SortableObservableCollection<ModelBoard> listBingObsBoard = new SortableObservableCollection<ModelBoard>();
        SortableObservableCollection<ModelNote> listBingObsNote = new SortableObservableCollection<ModelNote>();

        public uListMenu()
        {
            InitializeComponent();

            // Icons and texts are set in code. Brushes come from the shared resource cache, and
            // the texts are bound to dynamic resource keys so they follow a resource switch at run
            // time.
            TbRetract.Background = GlobalGdiResources.GetBrush("NRetract");
            GdAddBoard.Background = GlobalGdiResources.GetBrush("NAddWhite");
            GdAddNote.Background = GlobalGdiResources.GetBrush("NAddWhite");

            ResourceUtils.SetDynamicResourceKey(TbSetting, TextBlock.TextProperty, "SwitchListText");
            ResourceUtils.SetDynamicResourceKey(TbBoard, TextBlock.TextProperty, "TodoBoard");
            ResourceUtils.SetDynamicResourceKey(TbNote, TextBlock.TextProperty, "EssaySetting");
            ResourceUtils.SetDynamicResourceKey(TbProgramme, TextBlock.TextProperty, "ProgrammeSetting");
            ResourceUtils.SetDynamicResourceKey(TbCountDown, TextBlock.TextProperty, "CountDownListText");
        }

        /// <summary>
        /// Sets the height of the scroll area; a caller that passes no value gets 336.
        /// </summary>
        public void UpdateScrollHeight(double height=336)
        {
            SvMenu.Height = height;
        }

        /// <summary>
        /// Only stores the selection. The lists are not rebuilt until the next size change calls
        /// DisplayData.
        /// </summary>
        public void UpdateChooseData(string boardId, int boardType)
        {
            BoardId = boardId;
            BoardType = boardType;
        }

        /// <summary>
        /// Refreshes both lists from the current selection. A BoardType of 4 also checks the
        /// programme box, and a BoardType of 5 also checks the countdown box.
        /// </summary>
        private void DisplayData()
        {
            isInit = true;
            DisplayBoardList();
            DisaplyNoteList();

            if (BoardType == 4)
            {
                ProgrammeChk.IsChecked = true;
            }
            else if (BoardType == 5)
            {
                CountDownChk.IsChecked = true;
            }
            isInit = false;
        }

        private void DisplayBoardList()
        {
            // Takes the values of the shared board collection, drops those whose state is 2 and
            // orders the rest by create_timeEx ascending. For example, boards A, B and C created
            // in that order, with C in state 2, yield A, B.
            listBingObsBoard = new SortableObservableCollection<ModelBoard>(CState.appData.listBingObsBoard.Where(item => item.Value.state != 2)
                .OrderBy(item => item.Value.create_timeEx)
                .Select(item => item.Value));
            // The checked flag is written on the shared model objects themselves. A board is
            // checked only when its board_id equals BoardId and BoardType is the board kind, so a
            // note, programme or countdown selection unchecks every board.
            foreach (ModelBoard vboard in listBingObsBoard)
            {
                if (BoardType == (int)ModuleID.Board && vboard.board_id == BoardId)
                {
                    vboard.IsMenuChecked = true;
                }
                else
                {
                    vboard.IsMenuChecked = false;
                }
            }

            // Refilling the existing bound collection keeps the ListView bound to one instance. On
            // the first call, when ItemsSource is not yet such a collection, the new collection is
            // bound directly.
            if (listViewBoard.ItemsSource is SortableObservableCollection<ModelBoard> boards)
            {
                boards.Clear();
                foreach (ModelBoard board in listBingObsBoard)
                {
                    boards.Add(board);
                }
            }
            else
            {
                listViewBoard.ItemsSource = listBingObsBoard;
            }
        }

        private void DisaplyNoteList()
        {
            // Same filter, order and check rule as the board list, applied to notes and compared
            // against the note kind.
            listBingObsNote = new SortableObservableCollection<ModelNote>(CState.appData.listBingObsNote.Where(item => item.Value.state != 2)
                .OrderBy(item => item.Value.create_timeEx)
                .Select(item => item.Value));
            foreach (ModelNote vnote in listBingObsNote)
            {
                if (BoardType == (int)ModuleID.Note && vnote.board_id == BoardId)
                {
                    vnote.IsMenuChecked = true;
                }
                else
                {
                    vnote.IsMenuChecked = false;
                }
            }

            if (listViewNote.ItemsSource is SortableObservableCollection<ModelNote> notes)
            {
                notes.Clear();
                foreach (ModelNote note in listBingObsNote)
                {
                    notes.Add(note);
                }
            }
            else
            {
                listViewNote.ItemsSource = listBingObsNote;
            }
        }

        #region 尺寸变化时刷新
        /// <summary>
        /// Runs whenever the height becomes positive, so the lists are re-read from the shared data
        /// each time the menu gains size. A zero height skips the refresh.
        /// </summary>
        private void uListMenu_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Height > 0)
            {
                DisplayData();
            }
        }
        #endregion

        #region 文字样式及滚动条问题
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).Foreground = ColorHelper.GetBrush("#FF8808");
        }

        private void TextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).Foreground = Brushes.White;
        }

        /// <summary>
        /// Swallows the wheel event in the inner list and re-raises it as a MouseWheel event on the
        /// list's logical parent. This lets an enclosing scroll area scroll instead of the list
        /// consuming the wheel.
        /// </summary>
        private void listView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                (((Control)sender).Parent as UIElement).RaiseEvent(eventArg);
            }
        }
        #endregion

        #region 控制收起与展开
        /// <summary>
        /// The click is marked handled after CloseListMenu is raised, so it does not bubble further
        /// as a mouse click.
        /// </summary>
        private void CloseListMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RoutedEventArgs eventArg = new RoutedEventArgs(CloseListMenuEvent, this);
            this.RaiseEvent(eventArg);
            e.Handled = true;
        }
        #endregion

        #region 快捷菜单
        /// <summary>
        /// Opens the management window with an empty argument, then asks the host to close this
        /// menu.
        /// </summary>
        private void GdAddBoard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CState.windowControl.ShowBoardManagement("");
            RoutedEventArgs eventArg = new RoutedEventArgs(CloseListMenuEvent, this);
            this.RaiseEvent(eventArg);
            e.Handled = true;
        }

        private void GdAddNote_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CState.windowControl.ShowEaasySetting("");
            RoutedEventArgs eventArg = new RoutedEventArgs(CloseListMenuEvent, this);
            this.RaiseEvent(eventArg);
            e.Handled = true;
        }
        #endregion

        #region 数据切换
        /// <summary>
        /// Walks from the clicked element up the visual tree, and any ListBoxItem ancestor whose
        /// content is a ModelBoard becomes the selection. Exceptions from the walk or from handlers
        /// of the raised event are swallowed, so the click is marked handled in every case.
        /// </summary>
        private void BoardCheck_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem listBox = null;
            try
            {
                for (DependencyObject obj = sender as DependencyObject; obj != null; obj = VisualTreeHelper.GetParent(obj))
                {
                    listBox = obj as ListBoxItem;
                    if (listBox != null)
                    {
                        ModelBoard selected = listBox.Content as ModelBoard;
                        if (selected != null)
                        {
                            BoardId = selected.board_id;
                            BoardType = (int)ModuleID.Board;
                            // Both lists are rebuilt before the event is raised, so the check
                            // marks already reflect the new board when listeners react.
                            DisplayBoardList();
                            DisaplyNoteList();
                            ProgrammeChk.IsChecked = false;
                            CountDownChk.IsChecked = false;
                            ListMenuRoutedEventArgs eventArg = new ListMenuRoutedEventArgs(ChooseListMenuEvent, this);
                            eventArg.boardId = selected.board_id;
                            eventArg.boardType = (int)ModuleID.Board;
                            this.RaiseEvent(eventArg);
                        }
                    }
                }
            }
            catch
            {
            }
            e.Handled = true;
        }

        /// <summary>
        /// Mirrors the board handler for notes. The ListBoxItem found above the clicked element
        /// must hold a ModelNote, and the note kind is raised.
        /// </summary>
        private void NoteCheck_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem listBox = null;
            try
            {
                for (DependencyObject obj = sender as DependencyObject; obj != null; obj = VisualTreeHelper.GetParent(obj))
                {
                    listBox = obj as ListBoxItem;
                    if (listBox != null)
                    {
                        ModelNote selected = listBox.Content as ModelNote;
                        if (selected != null)
                        {
                            BoardId = selected.board_id;
                            BoardType = (int)ModuleID.Note;
                            DisplayBoardList();
                            DisaplyNoteList();
                            ProgrammeChk.IsChecked = false;
                            CountDownChk.IsChecked = false;
                            ListMenuRoutedEventArgs eventArg = new ListMenuRoutedEventArgs(ChooseListMenuEvent, this);
                            eventArg.boardId = selected.board_id;
                            eventArg.boardType = (int)ModuleID.Note;
                            this.RaiseEvent(eventArg);
                        }
                    }
                }
            }
            catch
            {
            }
            e.Handled = true;
        }

        /// <summary>
        /// BoardId is left unchanged and not sent. Because BoardType no longer matches the board or
        /// note kind, rebuilding the lists unchecks every item, and only the programme box stays
        /// checked.
        /// </summary>
        private void ProgrammeChk_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BoardType = (int)ModuleID.Programme;
            DisplayBoardList();
            DisaplyNoteList();
            ProgrammeChk.IsChecked = true;
            CountDownChk.IsChecked = false;
            ListMenuRoutedEventArgs eventArg = new ListMenuRoutedEventArgs(ChooseListMenuEvent, this);
            eventArg.boardType = (int)ModuleID.Programme;
            this.RaiseEvent(eventArg);
            e.Handled = true;
        }

        /// <summary>
        /// Same as the programme choice, using the countdown kind and the countdown box.
        /// </summary>
        private void CountDownChk_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BoardType = (int)ModuleID.Countdown;
            DisplayBoardList();
            DisaplyNoteList();
            ProgrammeChk.IsChecked = false;
            CountDownChk.IsChecked = true;
            ListMenuRoutedEventArgs eventArg = new ListMenuRoutedEventArgs(ChooseListMenuEvent, this);
            eventArg.boardType = (int)ModuleID.Countdown;
            this.RaiseEvent(eventArg);
            e.Handled = true;
        }
        #endregion
    }
}
